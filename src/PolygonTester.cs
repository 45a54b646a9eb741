/*
 * Builds a flat mesh on this object from a 2D outline. Triangulator supplies the triangle indices,
 * each point (x, y) becomes a vertex (x, 0, y), and a MeshRenderer and a MeshFilter are added to
 * display it. dellComponent destroys those two components again, and Start sets the static
 * instance.
 */
using UnityEngine;

public class PolygonTester : MonoBehaviour
{
    public static PolygonTester instance;

    public void Start()
    {
        instance = this;
    }
    public void creatSurface(Vector2[] vertices2D, float y)
    {
        for (int i = 1; i < vertices2D.Length; ++i)
        {
            if ((vertices2D[i - 1].x) < (vertices2D[i].x))
            {
                break;
            }
        }
        // Use the triangulator to get indices for creating triangles
        Triangulator tr = new Triangulator(vertices2D);
        // The indices refer to positions in vertices2D, which is why vertices keeps the same
        // length and order.
        int[] indices = tr.Triangulate();
        // Create the Vector3 vertices
        Vector3[] vertices = new Vector3[vertices2D.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3(vertices2D[i].x, 0, vertices2D[i].y);
        }
        // Create the mesh
        Mesh msh = new Mesh();
        msh.vertices = vertices;
        msh.triangles = indices;
        msh.RecalculateNormals();
        msh.RecalculateBounds();
        // Set up game object with mesh;
        gameObject.AddComponent(typeof(MeshRenderer));
        MeshFilter filter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = msh;
    }
    public void dellComponent()
    {
        Destroy(gameObject.GetComponent<MeshRenderer>());
        Destroy(gameObject.GetComponent<MeshFilter>());
    }
}
