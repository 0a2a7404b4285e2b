using UnityEngine;

public class WaveMesh : MonoBehaviour
{
    public MeshFilter mf;
    Mesh m;
    // Start is called before the first frame update
    void Start()
    {

        // mf.mesh gives this renderer its own mesh instance, so the shared asset is left
        // unchanged.
        m = mf.mesh;
        Vector3[] vertices = m.vertices;

        for (int i = 0; i < 2; i++)
        {
            // Adding each vertex to itself doubles the positions of the first two. The mesh must
            // have at least two vertices.
            vertices[i] += vertices[i];
        }

        m.vertices = vertices;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
