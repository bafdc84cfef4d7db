/*
 * Holds one trail sample: a point and the direction at that point.
 */
using UnityEngine;

public class PathData
{
    public Vector3 position;
    public Vector3 direction;

    public PathData(Vector3 position, Vector3 direction)
    {
        this.position = position;
        this.direction = direction;
    }
}
