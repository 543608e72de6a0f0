/*
 * Picks spawn positions just above the top edge and takes the object from the pool. Asteroids are
 * always aimed at the rocket's x; other objects are aimed at it about half the time and otherwise
 * placed at a random x.
 */
using UnityEngine;

public static class Generator
{
    private static float random;
    
    private static Vector3 RandomPosition(Vector2 size)
    {
        // Retries recursively until the object's full width fits between the edges; y puts it half
        // its height above the top.
        Vector3 result = new Vector3(Random.Range(WorldPoint.Left, WorldPoint.Right), WorldPoint.Top + size.y / 2, 0);

        if (result.x - size.x / 2 < WorldPoint.Left || result.x + size.x / 2 > WorldPoint.Right)
            return RandomPosition(size);

        return result;
    }

    private static Vector3 CheckBound(float pos, Vector2 size)
    {
        // Clamps x so the object stays inside; with Left at −3 and a width of 1, an x of −2.8
        // becomes −2.5.
        if (pos - size.x / 2 < WorldPoint.Left)
            return new Vector3(WorldPoint.Left + size.x / 2, WorldPoint.Top + size.y / 2, 0);

        if (pos + size.x / 2 > WorldPoint.Right)
            return new Vector3(WorldPoint.Right - size.x / 2, WorldPoint.Top + size.y / 2, 0);

        return new Vector3(pos, WorldPoint.Top + size.y / 2, 0);
    }

    public static GameObject Generate(string name)
    {
        Vector2 resultPos = Vector2.zero;

        random = Random.Range(0f, 0.99f);


        if (name.Contains("Asteroid_1"))
        {
                resultPos = CheckBound(RocketControle.Instance.transform.position.x, new Vector2(1, 1.6f));
            
            return PoolManager.GetObjectByName(name, resultPos, Quaternion.identity);
        }

        if (random > 0.5f)
        {
            resultPos = CheckBound(RocketControle.Instance.transform.position.x, new Vector2(1,1));
        }
        else
        {
            resultPos = RandomPosition(new Vector2(1, 1));
        }

        return PoolManager.GetObjectByName(name, resultPos, Quaternion.identity);
    }
}
