/*
 * Reads meshes out of a COLLADA (.dae) XML file at run time and hands the built object to the
 * world controller. A path comes from FileChooser through FindColladaFile (CreateCollada, which
 * uses the currently selected world's name) or straight from a caller (CreateObjectFromDAE, which
 * gets a fresh name from GetParentWorldName). LoadCollada makes one child per geometry element,
 * and ReadMesh turns each geometry's positions and triangle or polylist indices into a Mesh. The
 * world-naming methods read worldController, so it must be set in the inspector or by Start first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

/// <summary>
/// Loads models from COLLADA (.dae) files at run time and hands them to the WorlController as
/// world components.
/// </summary>
public class RuntimeObjectManager : MonoBehaviour
{
    public WorlController worldController;

    void Start()
    {
        if (worldController == null)
        {
            // GameObject.Find sees only active objects and returns null when none is named
            // TheWorld, in which case this line throws.
            worldController = GameObject.Find("TheWorld").GetComponent<WorlController>();
        }
    }

    public void FindColladaFile(System.Action<string> onFileChosen)
    {
        FileChooser.ChooseFile("dae", onFileChosen);
    }

    /// <summary>
    /// The file's name up to any '(' (WorlController cuts names there); where a world of that name
    /// exists, the lowest free number from 1 is added, as Earth1.
    /// </summary>
    public string GetParentWorldName(string fileName)
    {
        // "Earth(2)" gives "Earth", a name with no '(' stays whole, and one starting with '('
        // gives an empty base.
        string baseName = fileName.Split('(')[0];
        List<string> worldNames = new List<string>(worldController.GetWorldNames());
        string worldName = baseName;
        // i grows only after a clash, so a free base name comes back unchanged; with Earth and
        // Earth1 taken, the loop tries Earth and Earth1, then returns Earth2.
        for (int i = 1; worldNames.Contains(worldName); i++)
        {
            worldName = baseName + i;
        }
        return worldName;
    }

    public void CreateObjectFromDAE(string path)
    {
        GameObject model = LoadCollada(path);
        // The world is named after the file, so models/Earth.dae becomes Earth, or Earth1 when
        // Earth is taken.
        worldController.AddNewWorldComponent(model, GetParentWorldName(Path.GetFileNameWithoutExtension(path)));
    }

    // the "world component does not exist" notification's Load: the model joins the current world
    public void CreateCollada()
    {
        // The callback runs only when the chooser hands a path on; the name is the entry at
        // worldIndex, so the model takes the selected world's existing name rather than a fresh
        // one.
        FindColladaFile(path =>
            worldController.AddNewWorldComponent(LoadCollada(path), worldController.GetWorldNames()[worldController.worldIndex]));
    }

    /// <summary>
    /// One object named after the file, with a child per geometry that holds its mesh.
    /// </summary>
    private GameObject LoadCollada(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);

        GameObject model = new GameObject(Path.GetFileNameWithoutExtension(path));
        // Matches geometry elements at any depth, in document order; a file with none yields an
        // empty parent.
        foreach (XmlElement geometry in doc.GetElementsByTagName("geometry"))
        {
            string partName = geometry.GetAttribute("name");
            // GetAttribute returns "" for a missing attribute, hence the test before falling back
            // to the id.
            GameObject part = new GameObject(partName != "" ? partName : geometry.GetAttribute("id"));
            part.transform.SetParent(model.transform, false);
            part.AddComponent<MeshFilter>().sharedMesh = ReadMesh(geometry);
            part.AddComponent<MeshRenderer>();
        }
        return model;
    }

    // positions from the source that <vertices> names; triangles from <triangles> and <polylist>,
    // each polygon fanned from its first corner
    private Mesh ReadMesh(XmlElement geometry)
    {
        // Keys carry a leading '#' so they equal input source attributes, which refer to sources
        // as "#id"; only each source's first float_array is read.
        Dictionary<string, float[]> sources = new Dictionary<string, float[]>();
        foreach (XmlElement source in geometry.GetElementsByTagName("source"))
        {
            sources["#" + source.GetAttribute("id")] = ParseNumbers(source.GetElementsByTagName("float_array")[0].InnerText);
        }

        XmlElement vertices = (XmlElement)geometry.GetElementsByTagName("vertices")[0];
        // First throws if <vertices> has no POSITION input, and the lookup throws if that input
        // names no source of this geometry.
        float[] positions = sources[Inputs(vertices).First(i => i.GetAttribute("semantic") == "POSITION").GetAttribute("source")];
        // Positions are read as x,y,z triples; a count not divisible by 3 drops the remainder, so
        // 10 floats give 3 vertices.
        Vector3[] verts = new Vector3[positions.Length / 3];
        for (int i = 0; i < verts.Length; i++)
        {
            verts[i] = new Vector3(positions[3 * i], positions[3 * i + 1], positions[3 * i + 2]);
        }

        List<int> triangles = new List<int>();
        // Only direct children of the first mesh element are scanned, and any primitive but
        // triangles or polylist is skipped.
        foreach (XmlElement prims in geometry.GetElementsByTagName("mesh")[0].ChildNodes.OfType<XmlElement>())
        {
            if (prims.LocalName != "triangles" && prims.LocalName != "polylist")
            {
                continue;
            }
            List<XmlElement> inputs = Inputs(prims);
            // Each corner holds one index per distinct offset: VERTEX 0, NORMAL 1 and TEXCOORD 2
            // give stride 3, while inputs sharing an offset count once.
            int stride = inputs.Max(i => int.Parse(i.GetAttribute("offset"))) + 1;
            // Only each corner's VERTEX index is used, so normal and texture indices are stepped
            // over and the mesh gets no normals or UVs from the file.
            int vertexOffset = int.Parse(inputs.First(i => i.GetAttribute("semantic") == "VERTEX").GetAttribute("offset"));
            int[] p = ParseNumbers(prims["p"].InnerText).Select(f => (int)f).ToArray();
            // For triangles every polygon has 3 corners: 18 indices at stride 2 are 9 corners, so
            // 3 triangles; polylist reads each polygon's count from vcount.
            IEnumerable<int> counts = prims.LocalName == "polylist"
                ? ParseNumbers(prims["vcount"].InnerText).Select(f => (int)f)
                : Enumerable.Repeat(3, p.Length / stride / 3);

            int corner = 0;
            foreach (int n in counts)
            {
                // Fans from the polygon's first corner: a quad c0..c3 gives (c0,c1,c2) and
                // (c0,c2,c3); n below 3 adds nothing but still advances corner.
                for (int k = 1; k < n - 1; k++)
                {
                    // With stride 3, vertexOffset 0 and corner 2, the index read is p[6].
                    triangles.Add(p[corner * stride + vertexOffset]);
                    triangles.Add(p[(corner + k) * stride + vertexOffset]);
                    triangles.Add(p[(corner + k + 1) * stride + vertexOffset]);
                }
                corner += n;
            }
        }

        Mesh mesh = new Mesh();
        // Vertices go in before triangles because Unity checks triangle indices against the
        // current vertex array when they are assigned.
        mesh.vertices = verts;
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateBounds();
        return mesh;
    }

    private static List<XmlElement> Inputs(XmlElement parent)
    {
        return parent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "input").ToList();
    }

    private static float[] ParseNumbers(string text)
    {
        // A null separator splits on any whitespace and RemoveEmptyEntries drops empty pieces
        // between runs; the invariant culture makes '.' the decimal point whatever the locale, and
        // empty text gives an empty array.
        return text.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries)
            .Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
    }
}
