/*
 * Calls Init on the assigned GameStateManager when this component wakes.
 */
using UnityEngine;

public class SingletonReference : MonoBehaviour
{
	public GameStateManager GameStateManager;

	private void Awake()
	{
		GameStateManager.Init();
	}

	private void SetTestDefaultValues()
	{
	}
}
