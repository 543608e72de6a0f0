using UnityEngine;

/// <summary>
/// An object that a pool hands out; being inactive marks it as free again.
/// </summary>
public class PoolObject : MonoBehaviour
{
    public void ReturnToPool()
    {
        gameObject.SetActive(false);
    }
}
