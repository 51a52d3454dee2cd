using System.Collections.Generic;
using UnityEngine;

//This is attached to the coordinate axis prefab, searchable by tag
public class CoordinateAxisController : MonoBehaviour
{
    public Material coordLineMaterial;

    public List<LineRenderer> coordLines;
    public GameObject[] axisCylinders;
    public GameObject[] axisTexts;
    public GameObject theWorld;

    //default text rotations
    private Quaternion[] axisTextRotations = new Quaternion[3];

    /// <summary>
    /// Colours follow axisCylinders order: index 0 red, 1 yellow, 2 blue.
    /// </summary>
    private Color[] axisColors = new Color[] { Color.red, Color.yellow, Color.blue };

    // Use this for initialization
    private void Start()
    {
        coordLines = new List<LineRenderer>();

        if( theWorld == null )
        {
            theWorld = GameObject.Find( "TheWorld" );
        }

        // Needs at least three cylinders and three texts.
        for( int i = 0; i < 3; i++ )
        {
            GameObject axisCylinder = axisCylinders[i];

            axisCylinder.GetComponent<MeshRenderer>().material.color = axisColors[i];
            axisTextRotations[i] = axisTexts[i].transform.localRotation;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        // Pins the gizmo 150 by 100 pixels from the screen's bottom-left corner, 0.2 units in
        // front of the camera.
        Vector3 currentPos = Camera.main.ScreenToWorldPoint( new Vector3( 150, 100, 0.2f ) );

        transform.position = currentPos;

        //keep the axis orientation with the target
        if( theWorld != null )
        {
            transform.rotation = theWorld.transform.rotation;
        }

        //keep the lines orientation same as the camera, slighth buggy, text direction can be opposite
        if( axisTexts.Length == 3 )
        {
            for( int i = 0; i < 3; i++ )
            {
                // Every label takes the camera's orientation, so the text lies flat on screen
                // whatever the world's rotation.
                axisTexts[i].transform.rotation = Quaternion.LookRotation( Camera.main.transform.forward, Camera.main.transform.up );
            }
        }
    }
}
