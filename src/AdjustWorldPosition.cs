/*
 * Lets the user move the world by pressing this button and then dragging on screen. A click fades
 * out the parent canvas group. The pointer release then starts a polling coroutine. The coroutine
 * turns off touch rotation and moves the world to the mouse while the left button is held. On the
 * first release after a press, it restores the canvas and touch rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AdjustWorldPosition : EventTrigger
{
    public WorlController worldController;

    private bool coroutineRunning = false;

    //Coordinate axis panel will blink out when dragging
    private CanvasGroup parentCanvas;

    // Use this for initialization
    private void Start()
    {
        if( worldController == null )
        {
            worldController = GameObject.Find( "TheWorld" ).GetComponent<WorlController>();
        }

        parentCanvas = transform.parent.gameObject.GetComponent<CanvasGroup>();

        GetComponent<Button>().onClick.AddListener( StartMoving );
    }

    public override void OnPointerUp( PointerEventData data )
    {
        OnMouseUp();
    }

    public void StartMoving()
    {
        if( parentCanvas == null )
        {
            return;
        }

        parentCanvas.alpha = 0;
    }

    public void OnMouseUp()
    {
        // The flag keeps further releases from starting a second polling loop while one is still
        // running.
        if( !coroutineRunning )
        {
            StartCoroutine( StartRegisteringMousePos() );
            coroutineRunning = true;
        }
    }

    private IEnumerator StartRegisteringMousePos()
    {
        // The button is up on the release that started the loop, so it keeps polling until a new
        // press; only a release after that ends it.
        bool hasBeenDown = false;

        worldController.enableTouchRotate = false;
        while( true )
        {
            if( Input.GetMouseButton( 0 ) )
            {
                if( !hasBeenDown )
                {
                    hasBeenDown = true;
                }
                TouchGoing();
            }
            else if( hasBeenDown )
            {
                //stop registering after first mouse up
                TouchEnd();
                break;
            }

            // The mouse is polled about twenty times per second, not every frame.
            yield return new WaitForSeconds( 0.05f );
        }

        coroutineRunning = false;
    }

    public void TouchGoing()
    {
        worldController.MoveWorldToMouse();
    }

    public void TouchEnd()
    {
        parentCanvas.alpha = 1;
        worldController.enableTouchRotate = true;
    }
}
