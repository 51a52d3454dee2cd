/*
 * A component that holds only a private static button colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldOptions : MonoBehaviour {

    /// <summary>
    /// Each channel divides by 255 to fit Unity's 0–1 range.
    /// </summary>
    private static Color buttonColor = new Color(255f / 255f, 102f / 255f, 255f / 255f, 255f / 255f);



}
