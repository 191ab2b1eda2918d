/*
 * Runs the option menu screen. Start builds it once through InitOptionSelect, which wires the back
 * button, lets MenuSystem fill in the sliders and flick control, and shows or hides the recording
 * switch. After that, Update hands those controls to MenuSystem every frame. SubSeq is the only
 * sequencing state: 0 means not yet built and 1 means running.
 */
using UnityEngine;

public class MenuOption : MonoBehaviour {

	// オプションセレクト
	GameObject optionFlickObj = null;
	/// <summary>
	/// MenuSystem.InitOptionButton fills this through a ref argument, together with slider and
	/// optionFlickObj. All three are later passed back to UpdateOptionButton.
	/// </summary>
	FlickButtonObject flick = null;
	UISlider[] slider = new UISlider[3];
	GameObject m_lobiObject = null;

	/// <summary>
	/// Stays 0 until InitOptionSelect has run, then becomes 1. Awake resets it so a new instance
	/// builds once.
	/// </summary>
	int    SubSeq = 0;
	bool   tap = false;

	void Awake () {
		SubSeq = 0;
	}
	
	// Use this for initialization
	void Start () {
		this.InitOptionSelect();
	}
	
	// Update is called once per frame
	void Update () {
		this.UpdateOptionSelect();
	}

	/*******************************************************************************/
	// オプションセレクト
	private void InitOptionSelect()
	{
		Transform root = this.gameObject.transform;

		ButtonObject button = root.Find("btn_back").GetComponent<ButtonObject>();
		{
			if (button != null)
			{
				// selectCallback acts only on param -1, so this value is what makes the button
				// return to the menu select screen.
				button.callBackParam = -1;
				button.callBack = new ButtonObject.callbackButton(this.selectCallback);
				button.enableBack();
			}
		}
		
		SingletonMonoBehaviour<MenuSystem>.Instance.InitOptionButton(ref this.slider, ref this.optionFlickObj, ref this.flick, base.gameObject, "pos");
		// A callback already set on the flick object is kept, and selectCallbackFlick is attached
		// only when none exists.
		if (this.flick != null && this.flick.callBack == null) {
			this.flick.callBack = new FlickButtonObject.callbackButton(this.selectCallbackFlick);
		}

		// らび通信
		m_lobiObject = root.Find("pos/Lobi").gameObject;

		// When recording can't be used, the whole switch group is hidden and OnButton also refuses
		// to toggle.
		if(!SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.CanUseRecord())
		{
			m_lobiObject.SetActive(false);
		}
		else
		{
			if(m_lobiObject != null)
			{
				Transform lobiSwitch = m_lobiObject.transform.Find("switch");
				if(lobiSwitch != null)
				{
					FlickButtonObject swButton = lobiSwitch.GetComponent<FlickButtonObject>();
					if( swButton != null )
					{
						swButton.callBackParam = 0;
						// Shows the switch in the saved canLobiRecord state when the screen opens.
						SingletonMonoBehaviour<MenuSystem>.Instance.SwitchOptionButton(SaveData.Data.canLobiRecord, m_lobiObject);
					}
				}
			}
		}
		// Moves SubSeq from 0 to 1, so UpdateOptionSelect runs the controls instead of rebuilding
		// them.
		this.SubSeq++;
	}


	public void OnButtonATB()
	{
		// Calls whatever callback the flick object holds, with dir, param and time all 0. When
		// that is selectCallbackFlick, param 0 reaches MenuSystem.Check.
		flick.callBack(0,0,0);
	}


	public void OnButton()
	{
		if(!SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.CanUseRecord())
		{
			return;
		}

		// Flips the saved preference, then redraws the switch from the new value and plays the
		// confirm sound.
		SaveData.Data.canLobiRecord = !(SaveData.Data.canLobiRecord);
		
		SingletonMonoBehaviour<MenuSystem>.Instance.SwitchOptionButton(SaveData.Data.canLobiRecord, m_lobiObject);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}




	// オプションセレクトを戻る
	void selectCallback(int idx, int param)
	{
		switch (param) {
		case -1:
			// 決定
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SELECT, false, 20 );	// MENU_BACK_MAIN
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			break;
		}
	}

	// オプションセレクトのフリック検知保存
	void selectCallbackFlick(int dir, int param, float time)
	{
		switch (param) {
		case 0:
			SingletonMonoBehaviour<MenuSystem>.Instance.Check(dir,time,this.optionFlickObj);
			break;
		}
	}

	// オプションセレクトの更新
	private void UpdateOptionSelect()
	{
		switch (this.SubSeq)
		{
		case 0:
			this.InitOptionSelect();
			break;
		case 1:
			SingletonMonoBehaviour<MenuSystem>.Instance.UpdateOptionButton(this.slider, this.optionFlickObj, this.flick);
			break;
		}
	}
}
