/*
 * Keeps one Item instance at this transform, spawning a new one four seconds after the last is
 * gone.
 */
using UnityEngine;

public class SpawnItem : MonoBehaviour
{
    public GameObject Item;
    GameObject _currentItem;
    float _spawnTime = 4;
    private void FixedUpdate()
    {
        // A destroyed item reads as false, so the countdown runs only while none exists.
        if(!_currentItem)
        {
            _spawnTime -= Time.deltaTime;
            if (_spawnTime <= 0)
            {
                _spawnTime = 4;
                SpawnTheItem();
            }
        }
    }
    public void SpawnTheItem()
    {
        if (_currentItem)
        {
            Destroy(_currentItem);
        }
        _currentItem = Instantiate(Item,this.transform.position,this.transform.rotation);
    }

}
