/*
 * Builds a filled disc mesh as a triangle fan around a centre vertex and assigns it, with a fresh
 * Standard-shader material in the background colour, to this object's MeshFilter and MeshRenderer.
 * Rebuild clamps the segment count and radius and then calls UpdateMesh. UpdateMesh first replaces
 * the previous mesh and material, then fills vertices, UVs and triangle indices. The last rim
 * vertex stops one step short of a full turn, so an extra closing triangle completes the disc.
 */
#region

using UnityEngine;

#endregion

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(MeshRenderer))]
public class CircleMesh : MonoBehaviour
{
    private const int DEFAULT_RADIAL_SEGMENTS = 80;
    private const int MIN_RADIAL_SEGMENTS = 80;
    private const int ADDITIONAL_SEGMENTS_FROM_PARENT = 50;
    private const float DEFAULT_RADIUS = 0f;
    private const float MIN_RADIUS = 0f;
    private const float DEFAULT_RADIUS_APART = 3f;
    private const float Z_DEPTH_APART = 0.01f;
    /// <summary>
    /// Total vertex count including the centre, not only rim points; Rebuild raises it to at least
    /// 80.
    /// </summary>
    public int radialSegments = DEFAULT_RADIAL_SEGMENTS;
    public float radius;
    public Color backgroundColor = new Color(0f, 0f, 0f, 1f);
    public Color silhouetteColor = new Color(0f, 0f, 0f, 1f);
    [HideInInspector] public float radiusDifferenceFromParent = DEFAULT_RADIUS_APART;
    private Mesh m_Mesh;
    private MeshFilter m_MeshFilter;
    private MeshRenderer m_MeshRenderer;


    /// <summary>
    /// Clamping happens only here; calling UpdateMesh directly uses radialSegments and radius as
    /// they are.
    /// </summary>
    public void Rebuild()
    {
        _PerformSanityChecks();
        UpdateMesh();
    }

    public void UpdateMesh()
    {
        this._SetupMeshAndComponents();

        // One centre vertex plus radialSegments - 1 rim vertices; the index array has room for n -
        // 2 fan triangles, one unused triangle slot, a closing triangle and a repeat of the first
        // triangle.
        var verts = new Vector3[radialSegments];
        var uvs = new Vector2[radialSegments];
        var tris = new int[radialSegments * 3 + 3];

        // Setup inner circle
        // Origin vert
        verts[0] = Vector3.zero;
        uvs[0] = new Vector2(0.5f, 0.5f);

        // Exterior verts
        var degreeDif = 360f / (radialSegments - 1);
        // Rim vertex i lies at degreeDif * (i - 1) degrees about Vector3.back, starting from up;
        // with 80 segments the 79 rim points are 360/79 ≈ 4.56 degrees apart, and the last one
        // lies one step short of 360.
        for (var i = 1; i < this.radialSegments; i++)
        {
            verts[i] = Quaternion.AngleAxis(degreeDif * (i - 1), Vector3.back) * Vector3.up;
            verts[i] *= this.radius;

            // The UV is derived from the already scaled vertex, so it spans 0 to 1 only when
            // radius is 1; with radius 2 the top vertex gets v = 1.5.
            var x = (verts[i].x + 1f) * 0.5f;
            var y = (verts[i].y + 1f) * 0.5f;
            uvs[i] = new Vector2(x, y);
        }

        // circle tris
        for (var i = 0; i + 2 < this.radialSegments; i++)
        {
            // Fan triangle i joins the centre with rim vertices i + 1 and i + 2; n segments give n
            // - 2 triangles filling indices 0 to 3n - 7.
            var index = i * 3;
            tris[index] = 0;
            tris[index + 1] = i + 1;
            tris[index + 2] = i + 2;
        }

        var endOfArrayTris = 0;
        // The last six slots hold the closing triangle (centre, last rim vertex, vertex 1) and a
        // repeat of the first fan triangle; with n = 80 these are 237 to 242, and slots 234 to 236
        // keep their default 0.
        var end = tris.Length - 6;
        tris[end] = 0;
        tris[end + 1] = this.radialSegments - 1;
        tris[end + 2] = 1;
        endOfArrayTris = end + 3;
        tris[endOfArrayTris] = 0;
        tris[endOfArrayTris + 1] = 1;
        tris[endOfArrayTris + 2] = 2;

        this.m_Mesh.vertices = verts;
        this.m_Mesh.triangles = tris;
        this.m_Mesh.uv = uvs;
        this.m_Mesh.RecalculateNormals();
        this.m_Mesh.RecalculateBounds();
    }

    private void _SetupMeshAndComponents()
    {
        // A new Mesh and Material are created on every rebuild; the earlier ones are destroyed.
        if (this.m_Mesh != null)
        {
            Destroy(this.m_Mesh);
            // m_MeshRenderer was stored by the call that created the previous mesh, so it is set
            // whenever m_Mesh is non-null.
            Destroy(this.m_MeshRenderer.sharedMaterial);
        }
        this.m_Mesh = new Mesh();
        this.m_Mesh.name = "CircleMesh";

        this.m_MeshFilter = this.gameObject.GetComponent<MeshFilter>();
        this.m_MeshFilter.mesh = this.m_Mesh;

        var mat = new Material(Shader.Find("Standard"));
        mat.color = this.backgroundColor;

        this.m_MeshRenderer = this.gameObject.GetComponent<MeshRenderer>();
        this.m_MeshRenderer.sharedMaterial = mat;
    }

    private void _PerformSanityChecks()
    {
        // Segment counts below 80 are raised to 80 and a negative radius becomes 0; larger values
        // are kept.
        if (this.radialSegments < MIN_RADIAL_SEGMENTS) this.radialSegments = MIN_RADIAL_SEGMENTS;
        if (this.radius < MIN_RADIUS) this.radius = MIN_RADIUS;
    }
}
