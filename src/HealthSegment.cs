/*
 * Builds a flat four-vertex slanted segment from width and height and assigns it to this object's
 * MeshFilter, once in Awake and again whenever RebuildMesh is called. Each rebuild destroys the
 * previous mesh before making a new one. HealthBar reads width to space the segments it places.
 */
#region

using UnityEngine;
using UnityEngine.Rendering;

#endregion

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class HealthSegment : MonoBehaviour
{
    // Public fields
    public float width;

    /// <summary>
    /// width and height must be set before Awake, which builds the mesh from them; later changes
    /// need RebuildMesh.
    /// </summary>
    public float height;

    // Non public fields
    private Mesh _mesh;
    private MeshRenderer _meshRenderer;

    // Unity calls

    private void Awake()
    {
        this._meshRenderer = GetComponent<MeshRenderer>();
        // The segment receives shadows but casts none.
        this._meshRenderer.receiveShadows = true;
        this._meshRenderer.shadowCastingMode = ShadowCastingMode.Off;

        this.RebuildMesh();
    }

    // Init

    public void RebuildMesh()
    {
        // The old mesh is destroyed first so repeated rebuilds do not leave unused meshes behind.
        if (this._mesh != null) Destroy(this._mesh);
        this._mesh = this._CreateMesh();
        GetComponent<MeshFilter>().mesh = this._mesh;
    }

    private Mesh _CreateMesh()
    {
        var mesh = new Mesh();
        mesh.name = "HealthSegment";

        var verts = new Vector3[4];
        var uvs = new Vector2[4];
        var tris = new int[6];

        verts[0] = new Vector3(0f, 0f, 0f);
        uvs[0] = new Vector2(0, 0);

        // The shape is a parallelogram leaning right: the bottom edge runs from 0 to 0.75 width
        // and the top from 0.25 width to width; with width 1 the top spans 0.25 to 1.
        verts[1] = new Vector3(this.width * 0.25f, this.height, 0f);
        uvs[1] = new Vector2(0.5f, 0.5f);

        verts[2] = new Vector3(this.width, this.height, 0f);
        uvs[2] = new Vector2(1, 1);

        verts[3] = new Vector3(this.width * 0.25f * 3, 0f, 0f);
        // Vertex 3 reuses the middle UV (0.5, 0.5), the same as vertex 1.
        uvs[3] = uvs[1];

        // The two triangles 0-1-2 and 0-2-3 split the shape along the diagonal from the
        // bottom-left to the top-right corner.
        tris[0] = 0;
        tris[1] = 1;
        tris[2] = 2;

        tris[3] = 0;
        tris[4] = 2;
        tris[5] = 3;

        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        return mesh;
    }
}
