using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Shows at most one notification panel at a time and configures its title, text and optional
/// action button.
/// </summary>
public class NotificationManager : MonoBehaviour
{
    public GameObject panelPrefab;

    private GameObject activeNotificationPanel;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetInfo(string info)
    {
        // Setters do nothing until DisplayNotification has created a panel, so call it first.
        if (activeNotificationPanel == null)
        {
            return;
        }

        var panel = activeNotificationPanel.GetComponent<NotificationPanel>();

        panel.descriptionText.text = info;
    }

    public void SetTitle(string title)
    {
        if (activeNotificationPanel == null)
        {
            return;
        }
        var panel = activeNotificationPanel.GetComponent<NotificationPanel>();

        panel.titleText.text = title;
    }

    /// <summary>
    /// Info is written before the title; each setter checks for an active panel separately.
    /// </summary>
    public void SetTitleAndInfo(string title, string info)
    {
        SetInfo(info);
        SetTitle(title);
        // combine because usually only called on creation of the panel
    }

    /// <summary>
    /// Adds the custom action button to the panel
    /// </summary>
    /// <param name="actionButtonText">the text the custom button contains</param>
    /// <param name="popupResponse">a unityaction containing the action which should happen on pressing the button</param>
    public void SetNotificationAction(string actionButtonText, UnityAction popupResponse)
    {
        if (activeNotificationPanel == null)
        {
            return;
        }
        var panel = activeNotificationPanel.GetComponent<NotificationPanel>();
        panel.actionButton.gameObject.SetActive(true);

        // Listeners accumulate, so calling this twice on one panel makes a click run both actions.
        panel.actionButton.onClick.AddListener(popupResponse);
        panel.actionButton.GetComponentInChildren<Text>().text = actionButtonText;
    }

    /// <summary>
    /// Must be called when the panel closes itself; otherwise the stale reference blocks every
    /// later notification.
    /// </summary>
    public void OnActivePanelQuit()
    {
        activeNotificationPanel = null;
    }

    private void OnCustomActionButtonClicked()
    {
        // needed for the listener setup
        if (activeNotificationPanel == null)
        {
            return;
        }
    }

    public void DisposeNotificationPanel()
    {
        if (activeNotificationPanel == null)
        {
            return;
        }
        // The reference is not cleared here; a destroyed object compares equal to null in Unity,
        // so a new panel can be shown after the frame ends.
        Destroy(activeNotificationPanel);
    }

    // instantiates a notification panel (which can be configured)
    public void DisplayNotification()
    {
        if (panelPrefab == null)
        {
            Debug.Log("panel prefab is null");
            return;
        }
        // Later requests are dropped while a panel is shown, not queued.
        if (activeNotificationPanel != null)
        {
            // only one notification at a time
            return;
        }

        activeNotificationPanel = Instantiate(panelPrefab, transform);
        var notificationPanel = activeNotificationPanel.GetComponent<NotificationPanel>();



        notificationPanel.actionButton.onClick.AddListener(OnCustomActionButtonClicked);
        // innactive as default
        notificationPanel.actionButton.gameObject.SetActive(false);
    }
}
