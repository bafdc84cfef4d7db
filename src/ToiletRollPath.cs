/*
 * Rebuilds the trail as a flat strip mesh from the controller's point list, replacing the previous
 * mesh on every call.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToiletRollPath : MonoBehaviour
{
    private Vector3 lastPosition;

    private Mesh path;

    public void GeneratePath(List<PathData> data, float width)
    {
        // The old mesh is destroyed and an empty one assigned first, so with zero or one point the
        // trail simply disappears.
        Destroy(path);
        GetComponent<MeshFilter>().mesh = path = new Mesh();

        if (data.Count <= 1)
            return;

        path.name = "Procedural Grid";

        var vertices = new Vector3[data.Count * 2];

        for (int i = 0; i < data.Count; i++)
        {
            var step = data[i];

            // Each point yields two vertices at distance width on either side of the rolling
            // direction, making the strip twice width across.
            vertices[i * 2] = Vector3.Cross(Vector3.down, step.direction) * width + step.position;
            vertices[i * 2 + 1] = -Vector3.Cross(Vector3.down, step.direction) * width + step.position;
        }

        var triangles = new int[(data.Count - 1) * 6];

        for (int i = 0; i < data.Count - 1; i++)
        {
            // Each segment from point i to i+1 is a quad of two triangles; for i = 0 they are (0,
            // 2, 1) and (2, 3, 1).
            triangles[i * 6] = i * 2;
            triangles[i * 6 + 1] = triangles[i * 6 + 3] = i * 2 + 2;
            triangles[i * 6 + 2] = triangles[i * 6 + 5] = i * 2 + 1;
            triangles[i * 6 + 4] = i * 2 + 3;
        }

        path.vertices = vertices;
        path.triangles = triangles;

        path.RecalculateNormals();
    }
}
