/*
 * Gives the main camera's view edges from its position, orthographic half-height and aspect,
 * looking up Camera.main on each read; size 5 and aspect 0.5625 at x 0 give Left −2.81, Right
 * 2.81.
 */
using UnityEngine;

/// <summary>
/// The main camera's view edges in world units.
/// </summary>
public static class WorldPoint
{
    public static float Left
    {
        get { return Camera.main.transform.position.x - HalfWidth; }
    }

    public static float Right
    {
        get { return Camera.main.transform.position.x + HalfWidth; }
    }

    public static float Top
    {
        get { return Camera.main.transform.position.y + Camera.main.orthographicSize; }
    }

    public static float Bottom
    {
        get { return Camera.main.transform.position.y - Camera.main.orthographicSize; }
    }

    private static float HalfWidth
    {
        get { return Camera.main.orthographicSize * Camera.main.aspect; }
    }
}
