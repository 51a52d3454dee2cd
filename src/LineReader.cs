/*
 * Reads a comma-separated streamline table from a text asset at Start and turns it into one vertex
 * list with one color per vertex, which it hands to a LineMesh. The header row maps each column
 * name to its index. Every later row supplies a point from Points:0..2, a SeedIds value and the
 * fields named in colorfieldkey. Each row's scalar is mapped through a colormap texture using the
 * bounds in cBounds. A NaN vertex with a NaN color is placed first and again whenever SeedIds
 * changes.
 */
using System; 
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class LineReader : MonoBehaviour
{
    List<List<Vector3>> streamlines;
    List<List<int>> streamlineIndices;
    public LineMesh lmesh;
    private Dictionary<string, int> mapping;
    public float scale;
    public bool invertColors;
    public string [] colorfieldkey;
    public Material baseSharedMat;
    /// <summary>
    /// Color range as minimum then maximum; exactly two values set before Start are used as given,
    /// and anything else is replaced by bounds measured from the data.
    /// </summary>
    public List<double> cBounds;
    public LineReader()
    { 
        streamlines = new List<List<Vector3>>();
        streamlineIndices = new List<List<int>>();
        mapping = new Dictionary<string, int>();
        scale = 1.0f;
        // With three keys the color scalar is the magnitude of those three columns; with any other
        // count only the first key is read.
        colorfieldkey = new string[] { "cellBAverage:0", "cellBAverage:1", "cellBAverage:2" };
        stride = 1; 
    }

    public int stride;
    public int strideOffset; 
    int nverts;
    public TextAsset linefile;
    public Texture2D colormapTex;
    Color[] cmap;
    GameObject child;

    // Use this for initialization
    void Start()
    {
        if (!baseSharedMat) {
             baseSharedMat = new Material(Shader.Find("Unlit/VertexColor"));
        }

        bool useCmapBoundsFromFile = false;
        if (cBounds.Count == 2){
            useCmapBoundsFromFile = true; 
        } else {
            cBounds = new List<double>();
            // Starting at the extremes lets the first value set both bounds; values 2, 5 and 3
            // leave [2, 5].
            cBounds.Add(Double.MaxValue); 
            cBounds.Add(Double.MinValue);
        }   

        if (!lmesh)
        {
            lmesh = gameObject.GetComponent<LineMesh>();
            if (!lmesh)
            {
                lmesh = gameObject.AddComponent(typeof(LineMesh)) as LineMesh;
                lmesh.setMaterial(baseSharedMat);
            }
        }

       
        char[] whitspaceChars = { '\n', '\r' };
        char[] seperatorChar = { '\t' , ' '};
        char[] dquote = { '"' };
        // Splitting on both CR and LF with empty entries removed handles either line ending and
        // drops blank lines.
        string[] lines = linefile.text.Split(whitspaceChars, StringSplitOptions.RemoveEmptyEntries);

        string[] elems;
        string[] headerkeys = lines[0].TrimEnd(whitspaceChars).Split(new char[] { ',' });
        List<string> keystrings = new List<string>();
        for (int i = 0; i < headerkeys.Length; i++)
        {
            // Quotes are stripped so that lookups such as Points:0 match; Add throws on a repeated
            // header name.
            string cleankey = headerkeys[i].Trim(dquote);
            keystrings.Add(cleankey);
            mapping.Add(cleankey, i);
        }

        List<Vector3> currentLine = new List<Vector3>();
        List<int> indiceLine = new List<int>();
        List<double> colorData = new List<double>();
        List<Vector3> dirVector = new List<Vector3>();
        indiceLine.Add(0);

        List<Vector3> vertList = new List<Vector3>(); 
        Vector3 vert0 = new Vector3(float.NaN, float.NaN, float.NaN);
        Vector3 nanvert = new Vector3(float.NaN, float.NaN, float.NaN);
        colorData.Add(double.NaN);
        vertList.Add(vert0);
        dirVector.Add(vert0);
        // Starts at 0, so a first SeedIds of 0 adds no separator: SeedIds 0, 0, 1 give vertices
        // [NaN, p1, p2, NaN, p3].
        int prevSeedId = 0;
        int indiceCounter = 0;
        int line = 0;
        int lineWithStride = strideOffset; 
        for (int i = 1; i < lines.Length; i++)
        {
            elems = lines[i].Trim(whitspaceChars).Split(new char[] { ',' });

            // The invariant culture makes a dot the decimal mark in any locale; y is negated and
            // all three values are divided by scale.
            float x = (float.Parse(elems[mapping["Points:0"]], CultureInfo.InvariantCulture))/scale;
            float y = -(float.Parse(elems[mapping["Points:1"]], CultureInfo.InvariantCulture))/scale;
            float z = (float.Parse(elems[mapping["Points:2"]], CultureInfo.InvariantCulture))/scale;

            Vector3 currentVert = new Vector3(x, y, z);

            // increase the  indices counter if we are at a new streamline 
            line = int.Parse(elems[mapping["SeedIds" ]]);
            if(line != prevSeedId) {
                lineWithStride++;
                prevSeedId = int.Parse(elems[mapping["SeedIds"]]);
                indiceCounter++;
                indiceLine.Add(indiceCounter);
                // A NaN vertex and a NaN color are added together so that colorData stays
                // index-aligned with vertList.
                vertList.Add(nanvert);
                dirVector.Add(nanvert);
                colorData.Add(double.NaN); // no color here
            }

            indiceCounter++;
            indiceLine.Add(indiceCounter);

            double colornum = double.NaN;
            if(colorfieldkey.Length == 3) {
                double vx = double.Parse(elems[mapping[colorfieldkey[0]]], CultureInfo.InvariantCulture);
                double vy = double.Parse(elems[mapping[colorfieldkey[1]]], CultureInfo.InvariantCulture);
                double vz = double.Parse(elems[mapping[colorfieldkey[2]]], CultureInfo.InvariantCulture);
                colornum = Math.Sqrt(vx*vx + vy*vy + vz*vz);
            } else {
                colornum = double.Parse(elems[mapping[colorfieldkey[0]]], CultureInfo.InvariantCulture);
            }

            // NaN scalars fail both comparisons, so they never move the bounds.
            if(!useCmapBoundsFromFile) {
                if (colornum < cBounds[0]) { cBounds[0] = colornum; } 
                if (colornum > cBounds[1]) { cBounds[1] = colornum; }
            } 

            colorData.Add(colornum);

            dirVector.Add((currentVert - vert0).normalized);
            currentLine.Add(currentVert);
            vertList.Add(currentVert);
            vert0 = currentVert;
        }

        streamlines.Add(currentLine);
        streamlineIndices.Add(indiceLine);

         
        // color mapping
        cmap = new Color[ colormapTex.width];
        for (int i = 0; i < cmap.Length; i++){
            // Only texture row 1 is sampled, one color per column.
            cmap[i] = colormapTex.GetPixel(i, 1);
        }
        Color[] vertexColors = new Color[vertList.Count];
        for (int i = 0; i < vertList.Count; i++){
            // 0 at cBounds[0] and 1 at cBounds[1]; when both bounds and the value are equal, this
            // gives 0/0 = NaN, shown in yellow.
            float dsc = (float)((colorData[i] - cBounds[0]) / (cBounds[1] - cBounds[0]));
            if (!double.IsNaN(dsc) ){
                if(!invertColors ){
                    // With 256 entries, 0.5 picks 128 and 1.0 clamps to 255; values outside the
                    // bounds take the end colors.
                    vertexColors[i] = cmap[Mathf.FloorToInt(Mathf.Clamp((dsc) * (cmap.Length), 0.0f, cmap.Length - 1.0f))];
                }
                else {
                    dsc = 1.0f - dsc;
                    vertexColors[i] = cmap[Mathf.FloorToInt(Mathf.Clamp((dsc) * (cmap.Length), 0.0f, cmap.Length - 1.0f))];
                }
            }
            else {
               // yellow nan values    
                vertexColors[i] = new Color(1.0f, 1.0f, 0.0f);
            }
        } 
        List<Color> streamlineColors = new List<Color>(vertexColors);
        Debug.Log("Number of vertices: " + vertList.Count);
       

        // always run at last (after setting the vertices) since that resets the material on the mesh
        lmesh.setMaterial(baseSharedMat);
        // The two lists have equal length, which the color overload relies on when it cuts them
        // into chunks.
        lmesh.UpdateMesh(vertList, indiceLine, streamlineColors);
        
    
    }
}
