using UnityEngine;

/// <summary>
/// Debug event screen. Only the back button has any effect.
/// </summary>
public class MenuOptionDebugEventTest : MonoBehaviour
{
	[SerializeField]
	UILabel eventTriggerLabel;
	[SerializeField]
	UILabel eventParam1Label;
	[SerializeField]
	UILabel eventParam2Label;
	[SerializeField]
	UILabel eventParam3Label;
	

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnOkButton()
	{
	}

	public void OnBackButton()
	{
		// Returns to the same menu, with the same arguments, as the options back button.
		Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SELECT, false, 20 );
	}
}
