using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
    [System.Serializable]
    public class PoolPart
    {
        public string name;
        public PoolObject prefab;
        public int count;
    }

    private static Dictionary<string, ObjectPooling> pools;

    /// <summary>
    /// Makes one pool for each part, all under one parent object.
    /// </summary>
    public static void Initialize(PoolPart[] newPools)
    {
        pools = new Dictionary<string, ObjectPooling>();
        Transform objectsParent = new GameObject("Pools").transform;
        foreach (PoolPart part in newPools)
        {
            pools[part.name] = new ObjectPooling();
            pools[part.name].Initialize(part.count, part.prefab, objectsParent);
        }
    }

    /// <summary>
    /// Takes a free object from the pool of that name, places it and activates it.
    /// </summary>
    public static GameObject GetObjectByName(string name, Vector3 position, Quaternion rotation)
    {
        GameObject result = pools[name].GetObject().gameObject;
        result.transform.position = position;
        result.transform.rotation = rotation;
        result.SetActive(true);
        return result;
    }
}
