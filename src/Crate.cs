/*
 * Runs a crate that hands out pooled objects tagged "Asset" and then moves to a new spot. Start
 * collects the tagged objects, orders them by AssetIndex, hides them, places the crate at its
 * first spawn position and spawns a ring of LogicBomb copies around it. OpenCrate shows the asset
 * at currentAssetIndex and tweens it upward while spinning it. OnAssetUsedAtTower hides that
 * asset, removes it from the pool and calls RelocateCrate. RelocateCrate picks a point at least 50
 * units away, either by area-weighted sampling of the boundary mesh or by a random offset, then
 * spawns another ring, resets the CrateOpener and notifies the navigation system.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Crate : MonoBehaviour
{
    [Header("Spawn Settings")]
    [Tooltip("List of spawn positions where the crate can relocate")]
    public List<Transform> crateSpawnPositions = new List<Transform>();
    [Tooltip("Position where the asset spawns when crate is opened")]
    public Transform assetSpawnPosition;
    
    [Header("Relocation Bounds")]
    [Tooltip("Mesh that defines the boundary for crate relocation")]
    public MeshFilter boundaryMesh;
    /// <summary>
    /// Caps the sampling loop in RelocateCrate; when every try lands closer than 50 units,
    /// RelocateCrateRandomly is used instead.
    /// </summary>
    [Tooltip("Maximum attempts to find a valid position within bounds")]
    public int maxRelocationAttempts = 100;
    [Tooltip("Height offset above mesh surface for spawning")]
    public float spawnHeightOffset = 0.5f;
    
    [Header("References")]
    public AssetNavigationSystem navigationSystem;
    
    /// <summary>
    /// Start appends the tagged objects to whatever this list already holds from the inspector.
    /// </summary>
    public List<Assets> assetPool = new List<Assets>();
    private int currentAssetIndex = 0;
    private GameObject currentActiveAsset;
    private int currentCratePositionIndex = 0;
    /// <summary>
    /// World-space triangles carrying running area totals, which GetRandomPointOnMesh uses for
    /// weighted picking.
    /// </summary>
    private List<Triangle> meshTriangles = new List<Triangle>();
    private float totalMeshArea = 0f;

    public GameObject LogicBomb;

    void Start()
    {
        if (boundaryMesh != null)
        {
            // Vertices are converted to world space only once here, so moving the boundary mesh
            // later does not change where the crate can relocate.
            BuildTriangleList();
        }
        
        // Find all Assets by tag and populate the pool
        GameObject[] assetObjects = GameObject.FindGameObjectsWithTag("Asset");
        foreach (GameObject obj in assetObjects)
        {
            Assets asset = obj.GetComponent<Assets>();
            assetPool.Add(asset);
        }

         // Sort assets by AssetIndex
        assetPool = assetPool.OrderBy(a => a.AssetIndex).ToList();
        
        // Deactivate all assets initially
        foreach (Assets asset in assetPool)
        {
            asset.gameObject.SetActive(false);
        }
        
        Debug.Log($"CrateOpener: Found and deactivated {assetPool.Count} assets");
        
        // Position crate at first spawn position
        if (crateSpawnPositions.Count > 0)
        {
            transform.position = crateSpawnPositions[currentCratePositionIndex].position;
        }

        // Places four copies on a circle of radius 2, 0.6 above the crate, at 0, 90, 180 and 270
        // degrees.
        SpawnObjectsInCircle(LogicBomb, 4,2,0.6f);
    }
    
    void BuildTriangleList()
    {
        if (boundaryMesh == null || boundaryMesh.mesh == null)
        {
            Debug.LogError("Boundary mesh or mesh data is null!");
            return;
        }

        Mesh mesh = boundaryMesh.mesh;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        Transform meshTransform = boundaryMesh.transform;

        meshTriangles.Clear();
        totalMeshArea = 0f;

        // Build list of all triangles in world space
        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector3 v0 = meshTransform.TransformPoint(vertices[triangles[i]]);
            Vector3 v1 = meshTransform.TransformPoint(vertices[triangles[i + 1]]);
            Vector3 v2 = meshTransform.TransformPoint(vertices[triangles[i + 2]]);
            
            Triangle tri = new Triangle(v0, v1, v2);
            totalMeshArea += tri.area;
            tri.cumulativeArea = totalMeshArea;
            meshTriangles.Add(tri);
        }

        Debug.Log($"Built {meshTriangles.Count} triangles with total area: {totalMeshArea:F2}");
    }
    
    /// <summary>
    /// Shows the pooled asset at currentAssetIndex at the spawn point. After a 0.1 second delay it
    /// rises 1 unit over 0.5 seconds while turning to 360 degrees on Y over 1.5 seconds. Does
    /// nothing once the index has reached the pool size.
    /// </summary>
    public void OpenCrate()
    {
        // Check if we have more assets in current batch
        if (currentAssetIndex >= assetPool.Count)
        {
            Debug.Log("All assets have been used!");
            return;
        }
        
        // Spawn new asset at spawn position
        currentActiveAsset = assetPool[currentAssetIndex].gameObject;
        currentActiveAsset.transform.position = assetSpawnPosition.position;
        currentActiveAsset.SetActive(true);


        // Trigger movement with contained rotational tween
        Vector3 targetPos = assetSpawnPosition.position + Vector3.up * 1f;
        LeanTween.move(currentActiveAsset, targetPos, 0.5f)
            .setEase(LeanTweenType.easeOutQuad)
            .setDelay(0.1f);
            
        LeanTween.rotateY(currentActiveAsset, 360f, 1.5f)
            .setEase(LeanTweenType.easeOutQuad)
            .setDelay(0.1f);
    }
    
    public void OnAssetPickedUp()
    {
        // Called when asset is picked up - hide arrow
        if (navigationSystem != null)
        {
            navigationSystem.OnAssetPickedUp();
        }
        
        // The crate's asset is gone after its first pickup (a dropped asset is picked up again).
        if (currentActiveAsset != null) Debug.Log("Asset picked up: " + currentActiveAsset.name);
    }
    
    /// <summary>
    /// Hides the active asset and removes the pool entry at currentAssetIndex. The following asset
    /// then shifts into that index, so the next OpenCrate shows it.
    /// </summary>
    public void OnAssetUsedAtTower()
    {
        // Deactivate current asset if it exists
        if (currentActiveAsset != null)
        {
            currentActiveAsset.SetActive(false);
        }

        // Removing the entry also changes AllAssetsUsed, which compares the same index against the
        // shrinking Count.
        assetPool.RemoveAt(currentAssetIndex);
        
        RelocateCrate();
        
        Debug.Log($"Asset used at tower. Moving to next asset ({currentAssetIndex}/{assetPool.Count})");
    }
    
    /// <summary>
    /// With an empty pool this returns before moving, respawning the ring, resetting the opener or
    /// notifying navigation.
    /// </summary>
    private void RelocateCrate()
    {
        if (assetPool.Count == 0)
        {
            Debug.Log("No more assets left in the pool. Crate will not relocate.");
            return;
        }

        if (meshTriangles.Count > 0)
        {
            // Try to find a valid point on the mesh surface
            Vector3 relocationPosition;
            bool foundValidPosition = false;
            int attempts = 0;
            
            while (!foundValidPosition && attempts < maxRelocationAttempts)
            {
                attempts++;
                relocationPosition = GetRandomPointOnMesh();
                
                // Keep the crate at its current height
                relocationPosition.y = transform.position.y;
                
                // Check if far enough from current position
                float distance = Vector3.Distance(
                    new Vector3(transform.position.x, 0, transform.position.z),
                    new Vector3(relocationPosition.x, 0, relocationPosition.z)
                );
                
                if (distance >= 50f)
                {
                    transform.position = relocationPosition;
                    foundValidPosition = true;
                    Debug.Log($"Crate relocated on mesh surface to {relocationPosition}, distance: {distance:F1}m (attempts: {attempts})");
                }
            }
            
            if (!foundValidPosition)
            {
                Debug.LogWarning($"Could not find valid position on mesh surface after {maxRelocationAttempts} attempts. Using fallback method.");
                RelocateCrateRandomly();
            }
        }
        else
        {
            Debug.LogWarning("No mesh triangles available. Using random relocation.");
            RelocateCrateRandomly();
        }
        
        // Reset crate state for next use
        gameObject.SetActive(true);

        SpawnObjectsInCircle(LogicBomb,4,2,0.6f);
        GetComponent<CrateOpener>().ResetOpener();

        
        if (navigationSystem != null)
        {
            navigationSystem.OnAssetUsedAtTower();
        }
    }
    
    /// <summary>
    /// Picks a triangle with probability proportional to its area. With running totals 2, 5 and 10
    /// and Random.value 0.4, randomArea is 4, and the first total at or above 4 selects index 1.
    /// </summary>
    private Vector3 GetRandomPointOnMesh()
    {
        if (meshTriangles.Count == 0)
        {
            Debug.LogError("No triangles available!");
            return transform.position;
        }
        
        // Pick a random triangle weighted by area
        float randomArea = Random.value * totalMeshArea;
        int selectedTriangleIndex = 0;
        
        // Linear search to find triangle
        for (int i = 0; i < meshTriangles.Count; i++)
        {
            if (randomArea <= meshTriangles[i].cumulativeArea)
            {
                selectedTriangleIndex = i;
                break;
            }
        }
        
        // Get random point on selected triangle
        return meshTriangles[selectedTriangleIndex].GetRandomPointInTriangle();
    }
    
    /// <summary>
    /// Random.insideUnitSphere scaled by 100 gives x and z offsets of up to 100 units. The loop
    /// repeats until the horizontal distance from the current position is at least 50.
    /// </summary>
    private void RelocateCrateRandomly()
    {
        Vector3 relocationPosition;
        
        do
        {
            Vector3 randomCircle = Random.insideUnitSphere * 100f;
            relocationPosition = new Vector3(
                transform.position.x + randomCircle.x,
                transform.position.y,
                transform.position.z + randomCircle.z
            );
        }
        while (Vector3.Distance(
            new Vector3(transform.position.x, 0, transform.position.z),
            new Vector3(relocationPosition.x, 0, relocationPosition.z)
        ) < 50f);
        
        transform.position = relocationPosition;
        Debug.Log($"Crate relocated randomly to {relocationPosition}");
    }
    
    public GameObject GetCurrentAsset()
    {
        return currentActiveAsset;
    }
    
    /// <summary>
    /// True once currentAssetIndex reaches the pool size, which includes the pool becoming empty
    /// after removals.
    /// </summary>
    public bool AllAssetsUsed()
    {
        return currentAssetIndex >= assetPool.Count;
    }
    
    /// <summary>
    /// Hides only the assets still in the pool and returns the crate to the first spawn position;
    /// assets removed in OnAssetUsedAtTower do not return to the pool.
    /// </summary>
    public void Reset()
    {
        // Deactivate all assets in pool
        foreach (Assets asset in assetPool)
        {
            asset.gameObject.SetActive(false);
        }
        
        currentAssetIndex = 0;
        currentActiveAsset = null;
        currentCratePositionIndex = 0;

        if (crateSpawnPositions.Count > 0)
        {
            transform.position = crateSpawnPositions[0].position;
        }
        
        gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Spawns a specified amount of objects in a circle around the crate position
    /// </summary>
    /// <param name="prefab">The GameObject prefab to spawn</param>
    /// <param name="count">Number of objects to spawn</param>
    /// <param name="radius">Radius of the circle where objects are spawned</param>
    /// <param name="heightOffset">Height offset for spawned objects (default: 0)</param>
    /// <returns>List of spawned GameObject instances</returns>
    public List<GameObject> SpawnObjectsInCircle(GameObject prefab, int count, float radius, float heightOffset = 0f)
    {
        if (prefab == null)
        {
            Debug.LogError("[Crate] Cannot spawn objects: prefab is null");
            return new List<GameObject>();
        }
        
        if (count <= 0)
        {
            Debug.LogWarning("[Crate] Cannot spawn objects: count must be greater than 0");
            return new List<GameObject>();
        }
        
        List<GameObject> spawnedObjects = new List<GameObject>();
        // Spreads the copies evenly; a count of 4 gives 90-degree steps.
        float angleStep = 360f / count;
        
        for (int i = 0; i < count; i++)
        {
            // Calculate position in circle
            float angle = angleStep * i * Mathf.Deg2Rad;
            Vector3 offset = new Vector3(
                Mathf.Cos(angle) * radius,
                heightOffset,
                Mathf.Sin(angle) * radius
            );
            
            Vector3 spawnPosition = transform.position + offset;
            
            // Instantiate the object
            GameObject spawnedObject = Instantiate(prefab, spawnPosition, Quaternion.identity);
            spawnedObjects.Add(spawnedObject);
            
            Debug.Log($"[Crate] Spawned object {i + 1}/{count} at {spawnPosition}");
        }
        
        Debug.Log($"[Crate] Successfully spawned {spawnedObjects.Count} objects in circle (radius: {radius})");
        return spawnedObjects;
    }
    
    /// <summary>
    /// A world-space triangle that stores its own area and the running total set by
    /// BuildTriangleList.
    /// </summary>
    class Triangle
    {
        public Vector3 v0, v1, v2;
        public float area;
        public float cumulativeArea;
        
        public Triangle(Vector3 vertex0, Vector3 vertex1, Vector3 vertex2)
        {
            v0 = vertex0;
            v1 = vertex1;
            v2 = vertex2;
            area = CalculateArea();
        }
        
        float CalculateArea()
        {
            Vector3 edge1 = v1 - v0;
            Vector3 edge2 = v2 - v0;
            // Half the length of the edge cross product; legs of 3 and 4 at a right angle give 12
            // * 0.5 = 6.
            return Vector3.Cross(edge1, edge2).magnitude * 0.5f;
        }
        
        public Vector3 GetRandomPointInTriangle()
        {
            // Generate random barycentric coordinates
            float r1 = Random.value;
            float r2 = Random.value;
            
            // Ensure the point is inside the triangle
            if (r1 + r2 > 1f)
            {
                r1 = 1f - r1;
                r2 = 1f - r2;
            }
            
            // Calculate point using barycentric coordinates
            return v0 + r1 * (v1 - v0) + r2 * (v2 - v0);
        }
    }
}
