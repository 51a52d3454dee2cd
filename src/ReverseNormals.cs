/*
 * Negates every vertex normal of this object's mesh once at start, so lighting treats surfaces as
 * facing the other way.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class ReverseNormals : MonoBehaviour
{
	void Start()
	{
		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		if(filter != null)
        {
			Mesh mesh = filter.mesh;
			Vector3[] normals = mesh.normals;
			for(int i = 0; i < normals.Length; i++)
            {
				normals[i] = -normals[i];
            }

			mesh.normals = normals;
        }
	}
}
