/*
 * Networked pointer that follows the owning player's camera and can draw a red laser line from it.
 * On start it parents itself under TheWorld, registers with PlayerManager and starts a coroutine
 * that redraws the laser every 0.05 seconds while it is on. Only the client with authority moves
 * it, and that client also hides the pointer's own first child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Vuforia;
using UnityEngine.Networking;

public class PhonePointerController : NetworkBehaviour
{
    public GameObject theWorld;
    public Material lineMat;
    public bool showLaserPointer = false;


    private LineRenderer line;

    private Camera mainCam;

    // Start is called before the first frame update
    void Start()
    {
        mainCam = Camera.main;

        theWorld = GameObject.Find("TheWorld");
        if (theWorld == null)
        {
            Debug.LogWarning("theWorld object is null");
            // Returning here skips creating the line, so line stays null and ToggleLaser then only
            // flips the flag.
            return;
        }

        line = gameObject.AddComponent<LineRenderer>();
        line.material.color = Color.red;
        line.widthMultiplier = 0.01f;
        line.positionCount = 2;
        line.enabled = false;


        PlayerManager playerManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
        playerManager.SetPointerRef(gameObject);

        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;
        transform.parent = theWorld.transform;

        StartCoroutine(DrawLaserRay());
    }

    // Update is called once per frame
    void Update()
    {
        // Only the owning client copies the camera pose onto the pointer.
        if (hasAuthority)
        {
            transform.position = mainCam.transform.position;
            transform.rotation = mainCam.transform.rotation;
        }
    }

    public override void OnStartAuthority()
    {
        // disable display on local pointer
        transform.GetChild(0).gameObject.SetActive(false);
    }

    public void ChangePointerScale(Vector3 newScale)
    {
        if (transform.childCount > 0)
        {
            transform.GetChild(0).transform.localScale = newScale;
        }
    }

    private void DrawLaser()
    {
        Vector3[] points = new Vector3[2];
        Vector3 beginning = transform.position;
        // The laser length equals the pointer's distance from the world origin: at (0, 0, 3) the
        // ray runs 3 units forward.
        Vector3 end = transform.position + (transform.forward * (transform.position.magnitude));
        // Applies only on the owning client; other clients draw from the exact position.
        if (hasAuthority)
        {
            // stop the laser being on top of the panel 
            beginning -= transform.up * 0.05f;
        }
        points[0] = beginning;
        points[1] = end;
        line.SetPositions(points);
    }

    public void ToggleLaser()
    {
        showLaserPointer = !showLaserPointer;
        if (line != null)
        {
            line.enabled = showLaserPointer;
        }
    }

    private IEnumerator DrawLaserRay()
    {
        while (true)
        {
            if (showLaserPointer)
            {
                DrawLaser();
            }
            // Gives about 20 redraws per second rather than one every frame. The loop never exits
            // on its own.
            yield return new WaitForSeconds(0.05f);
        }
    }
}
