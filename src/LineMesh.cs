/*
 * Draws a list of points as line segments on this object's mesh. When the data has more vertices
 * than one chunk allows, it spreads the data across child objects instead. UpdateMesh is the entry
 * point: it either fills this object's own mesh through SetVertices, SetIndices, SetColors and
 * setMaterial, or it hands each chunk to a child LineMesh, whose own UpdateMesh then takes the
 * single-mesh path. Children are created on first use and reused by position on later calls.
 * SetVertices has to run first, because it creates the shared mesh that the other Set methods
 * write into.
 */
using System.Collections.Generic;
using UnityEngine;

// guarantees that a mesh filter and mesh renderer will be attached to the GameObject
[RequireComponent(typeof(MeshFilter)),RequireComponent(typeof(MeshRenderer))]
public class LineMesh : MonoBehaviour
{
  
    /// <summary>
    /// Material for this mesh, which is also passed on to children; setMaterial stores it, and the
    /// two-argument UpdateMesh fills it with a new unlit material when it is empty.
    /// </summary>
    Material baseSharedMat;
    int nverts;
    MeshFilter mf;
    MeshRenderer mr; 

    private void Awake()
    {
        mf = gameObject.GetComponent<MeshFilter>();
        if (!mf){
            mf = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
        }

        mr = gameObject.GetComponent<MeshRenderer>();
        if (!mr)
        {
            mr = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        }

        // Child LineMesh components run their own Awake, so they get the same shadow setting.
        mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

    }

    /// <summary>
    /// Child objects that hold the chunks of an oversized update, indexed by chunk number; children
    /// beyond the chunk count of a later, smaller update keep their old mesh.
    /// </summary>
    public List<GameObject> children = new List<GameObject>();

    public void SetVertices(List<Vector3> vertices)
    {
        mf = gameObject.GetComponent<MeshFilter>();
        if (!mf)
        {
            mf = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
            mf.sharedMesh = new Mesh();
        }
        // Covers a filter that exists but has no mesh yet, as after Awake.
        if (!mf.sharedMesh)
        {
            mf.sharedMesh = new Mesh();
        }
        mf.sharedMesh.SetVertices(vertices);
        // Bounds are recomputed from the new positions so that culling matches the drawn lines.
        mf.sharedMesh.RecalculateBounds();
    }

    public void setMaterial(Material mat)
    {
        baseSharedMat = mat;

        mr = gameObject.GetComponent<MeshRenderer>();
        if (!mr)
        {
            mr = gameObject.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
        }
        // The renderer uses this material object itself rather than a per-renderer copy.
        mr.sharedMaterial = mat;
    }
    /// <summary>
    /// Relies on the mesh created by SetVertices; the list should have one entry per vertex.
    /// </summary>
    public void SetNormals(List<Vector3> normals)
    {
        mf.sharedMesh.SetNormals(normals);
    }

    public void SetColors(List<Color> colors)
    {
        mf.sharedMesh.SetColors(colors);
    }
    public void SetColor(Color color)
    {
    }

    public void SetIndices(List<int> indices)
    {
        // The "MeshTopology.Lines" topology causes the mesh to be rendered as 
        // a series of line segments. Each indices pair defines the endpoints of a segment. 
        mf.sharedMesh.SetIndices(indices.ToArray(), MeshTopology.Lines, 0);
    }

     
    /// <summary>
    /// In the single-mesh case the indices are rebuilt as 0 to Count-1, so segments join vertices
    /// 0-1, 2-3 and so on in list order.
    /// </summary>
    public void UpdateMesh(List<Vector3> vertices, List<int> indices)
    {
        if (!baseSharedMat) {
             baseSharedMat = new Material(Shader.Find("Unlit/OrbitLine"));
        }

        mr.sharedMaterial = baseSharedMat;
        // Chunk size keeps every index within the default 16-bit index range. For example, 150000
        // vertices give children of 65535, 65535 and 18930.
        int maxVerts = 65535; // 256 * 256 - 1
        if (vertices.Count <= maxVerts)
        {
            indices = new List<int>(); 
            for (int i = 0; i < vertices.Count; i++)
            {
                indices.Add(i);
            }
            SetVertices(vertices);
            SetIndices(indices);
            setMaterial(baseSharedMat);
        }
        else
        {
            // Above the limit, this object's own mesh is left as it was, and vertices are taken
            // from the front in chunks, each going to the child at childId.
            int childId = 0;
            while (vertices.Count > 0)
            {
                LineMesh lm;
                if (children.Count <= childId )
                {
                    GameObject child = new GameObject("LineMesh child " + childId);
                    children.Add(child);
                    child.transform.SetParent(gameObject.transform, false);
                    lm = child.AddComponent<LineMesh>();
                    lm.setMaterial(baseSharedMat);
                }
                else
                {
                    // An existing child is reused, and it gets a LineMesh again if it has none.
                    lm = (children[childId]).GetComponent<LineMesh>();
                    if (!lm)
                    {
                        lm = children[childId].AddComponent<LineMesh>();
                    }
                    lm.setMaterial(baseSharedMat);
                }
                    childId++;  // set now as we may still return in here
                int nVertsToSend = vertices.Count < maxVerts ? vertices.Count : maxVerts;

                lm.setMaterial(baseSharedMat);
                // The chunk has at most maxVerts vertices, so the child's call takes the
                // single-mesh path and does not split again.
                lm.UpdateMesh(
                    vertices.GetRange(0, nVertsToSend), 
                    new List<int>()
                );

               // Removing from the caller's list ends the loop and leaves that list empty when
               // UpdateMesh returns.
               vertices.RemoveRange(0, nVertsToSend);
            }
           
        }
    }

    /// <summary>
    /// Splits the data the same way as the two-argument form, with colors cut into matching chunks;
    /// colors needs at least as many entries as vertices, or GetRange throws.
    /// </summary>
    public void UpdateMesh(List<Vector3> vertices, List<int> indices, List<Color> colors)
    {
        int maxVerts = 65535; // 256 * 256 - 1
        if (vertices.Count <= maxVerts)
        {
            indices = new List<int>();
            for (int i = 0; i < vertices.Count; i++)
            {
                indices.Add(i);
            }
            SetVertices(vertices);
            SetIndices(indices);
            SetColors(colors);
            setMaterial(baseSharedMat);
        }
        else
        {
            int childId = 0;
            while (vertices.Count > 0)
            {
                LineMesh lm;
                if (children.Count <= childId)
                {
                    GameObject child = new GameObject("LineMesh child " + childId);
                    children.Add(child);
                    child.transform.SetParent(gameObject.transform, false);
                    lm = child.AddComponent<LineMesh>();
                    // Only the field is copied here; the child's single-mesh path then puts it on
                    // its renderer through setMaterial.
                    lm.baseSharedMat = baseSharedMat;
                }
                else
                {
                    lm = (children[childId]).GetComponent<LineMesh>();
                    if (!lm)
                    {
                        lm = children[childId].AddComponent<LineMesh>();
                        lm.baseSharedMat = baseSharedMat;
                    }
 
                }
                childId++;  // set now as we may still return in here
                int nVertsToSend = vertices.Count < maxVerts ? vertices.Count : maxVerts;

                  lm.UpdateMesh(
                    vertices.GetRange(0, nVertsToSend),
                    new List<int>(),
                    colors.GetRange(0, nVertsToSend)
                );

                vertices.RemoveRange(0, nVertsToSend);
                // Both lists shrink by the same count, so each vertex stays paired with its color
                // for the next chunk.
                colors.RemoveRange(0, nVertsToSend);
            }

        }
    }
}
