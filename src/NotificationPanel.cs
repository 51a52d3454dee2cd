using UnityEngine;
using UnityEngine.UI;
public class NotificationPanel : MonoBehaviour
{
    public Text titleText;
    public Text descriptionText;//this element contains the body of message, scrollable
    public Button closeButton;

    public Button actionButton;

    private NotificationManager notificationManager;

    // Use this for initialization
    void Start ()
    {
        closeButton.onClick.AddListener(ClosePanel);
        notificationManager = GetComponentInParent<NotificationManager>();

    }

    // Update is called once per frame
    void Update () {


    }

    void ClosePanel()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Reporting from OnDestroy covers every way the panel is removed, not only the close button; a
    /// panel with no manager among its parents reports nothing.
    /// </summary>
    void OnDestroy()
    {
        if (notificationManager != null)
        {
            notificationManager.OnActivePanelQuit();
        }
    }
}
