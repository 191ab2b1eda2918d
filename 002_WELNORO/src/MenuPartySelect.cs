/*
 * Builds the party submenu and routes its button presses. On the first Update after Start,
 * InitPartySelect loads one button prefab per menu entry into the scroll table, wires the scene's
 * back button and lays the table out. The goddess entry is skipped when the save data holds no
 * goddesses. Seq then moves to 1 so setup runs only once. Each button stores its enum value as a
 * callback parameter, and SelectCallback uses it to play a sound and switch submenus.
 */
using UnityEngine;

public class MenuPartySelect : MonoBehaviour
{
	private enum ButtonENUM
	{
		menu_party_formation = 0,
		menu_party_powerup,
		menu_party_param_powerup,
		menu_party_evolve,
		menu_party_megami,
		menu_party_diverlist,
		back,
	};

	// 位置関係
	private readonly float TABLE_PADDING_X			= -10F;
	/// <summary>
	/// Used only when the goddess button is shown. In that case the loop creates six buttons
	/// instead of five.
	/// </summary>
	private readonly float TABLE_PADDING_Y_6		= -18F - 25F;


	// 初期化シーケンス
	private int Seq;
	

	[SerializeField]
	private UITable				table;
	

	void Awake ()
	{
	}
	
	
	void Start ()
	{
		Seq = 0;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM( 1, SoundManager.DEFAULT_FADE_TIME );
	}


	void Update ()
	{
		// Seq 0 runs the one-time setup on the first frame; InitPartySelect sets Seq to 1, and
		// case 1 does nothing.
		switch( Seq )
		{
		case 0:
			InitPartySelect();
			break;
		case 1:
			break;
		}
	}
	

	// パーティ編成メニューを初期化
	private void InitPartySelect()
	{
		GameObject	obj		= transform.Find( "scroll_offset/scroll" ).gameObject;

		MenuValueDisp.InitHaveCard( gameObject );
		MenuUtil.LabelMoney( gameObject, "have_diver/money/money_value" );

		bool		goddess	= ( 0 < SaveData.Data.goddessList.Count );

		if( goddess ){
			table.padding = new Vector2( TABLE_PADDING_X, TABLE_PADDING_Y_6 );
		}
		
		int Button_idx = 0;
		
		// Runs cnt 0 to 5, because back (6) is excluded. The back entry is wired to the existing
		// btn_back object below, not loaded as a prefab.
		for( int cnt = 0; cnt < (int)ButtonENUM.back; cnt++ )
		{
			// Index 4 is menu_party_megami; without any goddess in the save data it gets no
			// button.
			if( cnt == 4 && goddess == false )
			{
				continue;
			}
			else
			{
				// The Resources prefab name is the enum member's own name, so renaming a member
				// changes which asset is loaded.
				string ButtonName = ((ButtonENUM)cnt).ToString();
				GameObject button = NGUITools.AddChild( obj , Resources.Load( ButtonName ) as GameObject );
				if( button != null )
				{
					ButtonObject bobj			= button.transform.FindChild( "pos" ).GetComponent<ButtonObject>();
					
					if( bobj != null )
					{
						// The parameter is the enum value, not the position in the table. Skipping
						// index 4 therefore does not shift the meaning of the later buttons in
						// SelectCallback.
						bobj.callBackParam		= cnt;
						bobj.callBack			= SelectCallback;
					}
					Button_idx++;
				}
			}

		}


		// バック
		{
			GameObject button = transform.Find( "btn_back" ).gameObject;
			if( button != null )
			{
				ButtonObject bobj				= button.GetComponent<ButtonObject>();
				
				if( bobj != null )
				{
					bobj.callBackParam			= (int)ButtonENUM.back;
					bobj.callBack				= SelectCallback;
					bobj.enableBack();
				}
			}
		}


		// 位置合わせ
		table.Reposition();
		
		
		// Moves Seq to 1 so that Update does not rebuild the buttons every frame.
		Seq++;
	}


	public void SelectCallback( int idx, int param )
	{
		// Presses during a submenu transition are dropped before any sound or menu change happens.
		if( Menu.MenuSubRoot.IsMoveMenu() ) {
			return;
		}

		SingletonMonoBehaviour<EventManager>.Instance.Touch( idx );
		
		switch( (ButtonENUM)param ) {
		case ButtonENUM.back:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.SE_Result.CANCEL );
			break;
		default:
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "Result", (int)SoundManager.SE_Result.COMMON_OK );
			break;
		}
		
		switch( (ButtonENUM)param ) {
		default:
			break;
		case ButtonENUM.menu_party_formation:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.FORMATION_ROOT );
			break;

		case ButtonENUM.menu_party_powerup:
			// ダイバーリミットを開く
			SaveData.Data.bSwitchPramTab = false;
			// Both power-up buttons open the same POWERUP_ROOT submenu and differ only in the
			// save-data flag set just before the change.
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.POWERUP_ROOT );
			break;

		case ButtonENUM.menu_party_param_powerup:
			// スキルパラメータを開く
			SaveData.Data.bSwitchPramTab = true;
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.POWERUP_ROOT );
			break;

		case ButtonENUM.menu_party_evolve:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.EVOLVE_ROOT );
			break;
		
		case ButtonENUM.menu_party_megami:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.GODDESS_ROOT );
			break;
		
		case ButtonENUM.menu_party_diverlist:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.DIVERSVIEW_ROOT );
			break;
		
		case ButtonENUM.back:
			// Only the back route passes the extra true argument to ChangeMenu.
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.HOME_ROOT , true );
			break;
		}
	}
}
