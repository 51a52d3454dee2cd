/*
 * Turns the world object continuously while a button is held: StartRotation sets a flag, Update
 * then calls Rotate every frame, and EndRotation clears the flag.
 */
using UnityEngine;

public class RotationButtonBehaviour : MonoBehaviour
{

    public GameObject theWorld;
    public string direction;

    private bool butActive;
    private Vector2 dirVector;
    
    void Start()
    {
        //find the world if theres none link up
        if (theWorld == null)
        {
            theWorld = GameObject.Find("TheWorld");
        }

        // Matching ignores case, so "Right" and "RIGHT" both give (1, 0); any other text yields
        // (0, 0).
        switch (direction.ToLower())
        {
            case "right":
                dirVector = new Vector2(1.0f, 0);
                break;
            case "left":
                dirVector = new Vector2(-1.0f, 0);
                break;
            case "up":
                dirVector = new Vector2(0, 1.0f);
                break;
            case "down":
                dirVector = new Vector2(0, -1.0f);
                break;
            default:
                dirVector = new Vector2(0, 0);
                break;
        }
    }

    void Update()
    {
        if (butActive)
        {
            Rotate();
        }
    }

    public void StartRotation()
    {
        butActive = true;
    }

    public void EndRotation()
    {
        butActive = false;
    }

    public void Rotate()
    {
        // The step of 0.05 is applied once per frame, so the turning speed follows the frame rate;
        // the component is looked up again on each call.
        theWorld.GetComponent<WorlController>().RotateWorld(dirVector, 0.05f);
    }
}
