/*
 * Hands the Inspector-configured pool list to PoolManager.Initialize as an array during Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolSetup : MonoBehaviour
{
    [SerializeField]
    public List<PoolManager.PoolPart> pools = new List<PoolManager.PoolPart>();  
     

    private void Awake()
    {
        PoolManager.Initialize(pools.ToArray());
    }



}
