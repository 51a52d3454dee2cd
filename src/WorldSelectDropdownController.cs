/*
 * Fills a UI Dropdown with the world names from WorlController plus a final add-world row, keeps
 * it on the current world and reacts to picks. Choosing a world asks the controller to switch to
 * it. Choosing the last row opens the add-world panel and snaps the selection back. previousValue
 * holds the last accepted index, so value changes made by code do not cause a second world switch.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldSelectDropdownController : MonoBehaviour
{
    // called in the scene so they are set
    public WorlController worldController;
    public AddWorldPanelController worldPanel;

    private Dropdown dropdown;
    private int previousValue;
    private const string addWorldString = "ADD WORLD";

    // Start is called before the first frame update
    void Start()
    {
        if (worldController == null)
        {
            worldController = GameObject.Find("TheWorld").GetComponent<WorlController>();
        }

        dropdown = GetComponent<Dropdown>();
        if (dropdown == null)
        {
            Debug.LogError("couldnt find dropdown");
            return;
        }
        previousValue = dropdown.value;
        // The listener is registered before the first fill, so the selection made in
        // UpdateWorldDropdown also goes through the handler.
        dropdown.onValueChanged.AddListener(delegate { DropdownValueChanged(); });

        UpdateWorldDropdown();
        Debug.Log("this is dropdown for: " + transform.root.gameObject.name);
    }

    public void SetDropdownActive()
    {
        if (worldController == null)
        {
            return;
        }
        worldController.RegisterActiveWorldDropdown(this);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateWorldDropdown()
    {
        if (dropdown == null)
        {
            return;
        }
        dropdown.ClearOptions();
        AddDropDownWorlds();
        AddNewWorldButton();
        // Must run after the add row is appended, because its bound check counts that row.
        SetCurrentWorldSelected();
    }


    public void SetCurrentWorldSelected()
    {
        int selectedIndex = worldController.worldIndex;
        // With 3 worlds there are 4 options, and an index of 3 or more would land on the add row
        // or past the list, so the selection is left unchanged.
        if (selectedIndex >= dropdown.options.Count - 1)
        {
            // dont select the "+ add world row"
            return;
        }
        // previousValue is set first, so if the value change fires the handler, the equality check
        // there returns without switching worlds again.
        previousValue = selectedIndex;
        dropdown.value = selectedIndex;
    }

    private void AddDropDownWorlds()
    {
        string[] worldNames = worldController.GetWorldNames();
        List<string> worldNamesList = new List<string>(worldNames);
        dropdown.AddOptions(worldNamesList);
        Debug.Log("updating world dropdown with: " + worldNamesList.Count + " worlds");
    }

    private void AddNewWorldButton()
    {
        Dropdown.OptionData addNewWorldOption = new Dropdown.OptionData();
        addNewWorldOption.text = addWorldString;
        dropdown.options.Add(addNewWorldOption);
    }


    // event handler also triggered through code
    private void DropdownValueChanged()
    {
        string selectedValue = dropdown.options[dropdown.value].text;
     
        switch (selectedValue)
        {
            // hardcoded used for adding new world button
            case addWorldString:
                worldPanel.gameObject.SetActive(true);
                // Resetting the value fires the handler again with the previous index, which then
                // returns early in the default branch.
                dropdown.value = previousValue;
                break;
            default:
                if (dropdown.value == previousValue)
                {
                    return;
                }
                worldController.ChangeWorldTo(selectedValue, true);
                previousValue = dropdown.value;
                break;
        }
    }

}
