/*
 * Keeps a list of copies of one sample under a shared parent and hands out inactive ones for
 * reuse. Initialize must run first because it creates the list and count inactive copies.
 * GetObject returns the first entry that is inactive in the hierarchy. When all entries are in
 * use, it clones the first entry and returns that new copy, so the pool grows on demand.
 * ReturnToPoolAll deactivates every active entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooling
{
    private List<PoolObject> objects;
    private Transform objectsParent;

    public ObjectPooling()
    {

    }

    public void Initialize( int count, PoolObject sample,  Transform objects_parent)
    {
        objects = new List<PoolObject>();
        objectsParent = objects_parent;
        for(int i = 0;i<count;i++)
        {
            AddObject(sample, objects_parent); 
             }
    }

    private void AddObject( PoolObject sample, Transform objects_parent)
    {
        GameObject newObj = GameObject.Instantiate(sample.gameObject);
        // Copies keep the sample's name instead of Unity's "(Clone)" suffix.
        newObj.name = sample.name;
        newObj.transform.SetParent(objects_parent); 
        objects.Add(newObj.GetComponent<PoolObject>());
        if(newObj.GetComponent<Animator>())
        newObj.GetComponent<Animator>().StartPlayback();
        newObj.SetActive(false); 
     }

    public PoolObject GetObject()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if(!objects[i].gameObject.activeInHierarchy)
            {
                return objects[i];
            }
        }
        AddObject(objects[0], objectsParent);
        return objects[objects.Count - 1];
    }

    public void ReturnToPoolAll()
    {
        for(int i = 0;i<objects.Count;i++)
        {
            if (objects[i].gameObject.activeInHierarchy)
                objects[i].gameObject.SetActive(false);
        }
    }
}
