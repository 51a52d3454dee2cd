using UnityEngine;
using UnityEngine.UI;

public class ToggleTopPanel : MonoBehaviour
{
	public GameObject topPanel;

	public Text m_text;

	Toggle m_toggle;

	// Use this for initialization
	void Start ()
	{ 
		m_toggle = GetComponent<Toggle>();

		// The text starts hidden, and m_text must be assigned or this throws.
		m_text.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		
	}

	public void OnTogglePressed()
	{
		if (topPanel == null || m_toggle == null)
		{
			return;
		}

		topPanel.SetActive(m_toggle.isOn);

		// The text shows only while the top panel is hidden.
		m_text.gameObject.SetActive(!m_toggle.isOn);

	}
}
