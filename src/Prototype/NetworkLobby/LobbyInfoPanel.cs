/*
 * Shows a message panel with one button: Display sets both texts and replaces the button's
 * listeners with the optional callback plus a hide action, then activates the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prototype.NetworkLobby
{
    public class LobbyInfoPanel : MonoBehaviour
    {
        public Text infoText;
        public Text buttonText;
        public Button singleButton;

        public void Display(string info, string buttonInfo, UnityAction buttonClbk)
        {
            infoText.text = info;
            buttonText.text = buttonInfo;

            // Clearing first keeps listeners from earlier calls from firing again.
            singleButton.onClick.RemoveAllListeners();

            if ( buttonClbk != null )
            {
                singleButton.onClick.AddListener( buttonClbk );
            }
            
            singleButton.onClick.AddListener( () =>
            {
                gameObject.SetActive( false );
            } );

            gameObject.SetActive(true);
        }
    }
}
