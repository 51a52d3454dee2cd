/*
 * Sets the transparency of the camera's AR background through a material property. Once Vuforia
 * has started, it searches the child renderers for the material that uses the assigned shader.
 * ChangeBackgroundAlpha writes the new value to that material's "_Transparency" float, and first
 * retries the search if the material has not been found yet.
 */
using UnityEngine;
using Vuforia;

public class ControlBackgroundTransparency : MonoBehaviour
{
    public Shader alphaShader;

    private Material alphaMaterial;
    private float alpha = 0.2f;//init value

    // Use this for initialization
    private void Start()
    {
        VuforiaARController.Instance.RegisterVuforiaStartedCallback( OnVuforiaStarted );
    }

    // some works have to done after Vuforia is fully initialized
    public void OnVuforiaStarted()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
        // find the  material object that has alphashader
        for( int i = 0; i < rendererComponents.Length; i++ )
        {
            // Materials are matched by shader name; if several match, the last renderer in the
            // array wins.
            if( rendererComponents[i].material.shader.name == alphaShader.name )
            {
                alphaMaterial = rendererComponents[i].material;
            }
        }
    }

    public void OnDestroy()
    {
        VuforiaARController.Instance.UnregisterVuforiaStartedCallback( OnVuforiaStarted );
    }

    public void ChangeBackgroundAlpha( float newValue )
    {
        alpha = newValue;
        if( alphaMaterial == null )
        {
            Debug.LogWarning( "alphamaterial is null" );
            OnVuforiaStarted();
            if( alphaMaterial == null )
            {
                return;
            }
        }

        // Values outside 0 to 1 are replaced by 1, so 1.5 and -0.2 both write 1.
        if( newValue < 0f || newValue > 1 )
        {
            alpha = 1;
        }

        alphaMaterial.SetFloat( "_Transparency", alpha );
    }
}
