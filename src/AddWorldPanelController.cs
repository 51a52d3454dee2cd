using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel that lists chosen world files as rows in a vertical container and, when finished, creates
/// one object from each row's path.
/// </summary>
public class AddWorldPanelController : MonoBehaviour
{
    public RuntimeObjectManager objectManager;
    public GameObject worldToBeAddedPrefab;
    public GameObject container;

    /// <summary>
    /// Row count that sets the container height and the next row's offset; only
    /// ClearWorldsToBeAdded resets it.
    /// </summary>
    private int numberOfWorlds = 0;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void AddWorlds()
    {
        foreach( Transform child in container.transform )
        {
            // Get the children and add them to the world
            // We trust that children will always appear correctly and the child at index 1 holds the path
            string worldPath = child.GetChild( 1 ).GetComponent<Text>().text;
            objectManager.CreateObjectFromDAE( worldPath );
        }
    }

    public void AddWorldComponent( string path )
    {
        if( worldToBeAddedPrefab == null )
        {
            Debug.LogError( "On add new worldcompoennt component prefab is zero" );
            return;
        }

        //instantiate children and add to container
        GameObject newWorld = Instantiate( worldToBeAddedPrefab, container.transform );
        //setup the text this component will hold
        newWorld.transform.GetChild( 1 ).GetComponent<Text>().text = path;

        //Determines world name created by path, checks for already existing worlds and gives suffix number.
        newWorld.transform.GetChild( 3 ).GetComponent<Text>().text = objectManager.GetParentWorldName( Path.GetFileNameWithoutExtension( path ) );

        // The count goes up after layout, so the first row sits at y 0; with a height of 40, the
        // third row goes to -80 and the container grows to 120.
        RectTransform rt = newWorld.GetComponent<RectTransform>();
        float height = rt.rect.height;
        RectTransform containerRect = container.GetComponent<RectTransform>();

        //update the size of the vertical container based on number of children
        containerRect.sizeDelta = new Vector2( containerRect.sizeDelta.x, ( numberOfWorlds + 1 ) * height );

        //update the position of the new to be added component based on the container size
        rt.anchoredPosition = new Vector2( 0f, -rt.rect.height * numberOfWorlds );
        numberOfWorlds++;
    }

    public void WorldFileSelectedCallback( string path )
    {
        Debug.Log( "called file selected callback" );
        AddWorldComponent( path );
    }

    public void OnAddWorldComponentButtonPressed()
    {
        objectManager.FindColladaFile( WorldFileSelectedCallback );
    }

    public void OnWorldSelectionFinishedPressed()
    {
        // The rows must be read before ExitAddWorldPanel clears them; reversing these calls would
        // create nothing.
        AddWorlds();
        ExitAddWorldPanel();
    }

    //deleted the toggles from prev state and resets container size
    public void ClearWorldsToBeAdded()
    {
        foreach( Transform child in container.transform )
        {
            // Destroy takes effect at the end of the frame, so the rows can still be enumerated
            // here; resetting the count puts the next row back at the top.
            Destroy( child.gameObject );
        }

        RectTransform conatinerRect = container.GetComponent<RectTransform>();
        conatinerRect.sizeDelta = new Vector2( conatinerRect.sizeDelta.x, 0 );
        numberOfWorlds = 0;
    }

    public void ExitAddWorldPanel()
    {
        ClearWorldsToBeAdded();
        gameObject.SetActive( false );
    }
}
