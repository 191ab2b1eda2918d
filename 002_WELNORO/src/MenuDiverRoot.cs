/*
 * Builds the diver menu. On its first Update it creates one button prefab per menu entry inside a
 * UITable, sets each button's background, title sprite and badges, wires the back button, and then
 * lays out the table. Seq moves from 0 to 1 after that pass, so the buttons are built once. Every
 * button calls SelectCallback with its ButtonENUM value as param. The callback plays a sound and
 * asks Menu.MenuSubRoot to switch submenu, except while that menu is moving. Start begins the menu
 * BGM and places the item resource panel.
 */
using UnityEngine;


/// <summary>
/// ルートメニュークラス
/// </summary>
public class MenuDiverRoot : MonoBehaviour
{
    [SerializeField]
    private UITable table = null;		// ボタンテーブル

    /// <summary>
    /// 0 means the buttons are not yet built; 1 means idle.
    /// </summary>
    private int Seq;

    /// <summary>
    /// Each entry's Alias is the sprite name for its button title. The order sets both the button
    /// order and the param sent to SelectCallback. back must stay last, because the build loop
    /// stops before it.
    /// </summary>
    private enum ButtonENUM
    {
        [Alias("menu_diver_btntxt_team")]
        menu_party_formation,		// パーティの編集
        [Alias("menu_diver_btntxt_leader")]
        menu_element_leader,		// リーダースキル一覧
        [Alias("menu_diver_btntxt_powerup")]
        menu_party_powerup,			// ダイバーを更に探す
        [Alias("menu_diver_btntxt_parameter")]
        menu_party_param_powerup,	// ダイバーパラメータ強化
        [Alias("menu_diver_btntxt_evolve")]
        menu_party_evolve,			// 進化図鑑
        [Alias("menu_diver_btntxt_diverlist")]
        menu_party_diverlist,       // ダイバー図鑑
        [Alias("menu_diver_btntxt_goddess")]
        menu_party_megami,			// 女神図鑑
        [Alias("menu_diver_btntxt_exshop")]
        menu_exchange_items, // 交換所

        back,
    }

    private readonly float TABLE_PADDING_X = -10.0f;
    private readonly float TABLE_PADDING_Y_6 = -43.0f;

    // Use this for initialization
    void Awake()
    {

    }

    void Start()
    {
        Seq = 0;

        // メニューBGM
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM((int)CRIWAREWork.BGM_ID.BGM, 30);

        // Shows the shared money and points panel at Y -420.
        Menu.MenuSubRoot.showItemResources(-420.0f);

    }

    void OnDestroy()
    {
    }

    // Update is called once per frame
    void Update()
    {
        switch (Seq)
        {
            case 0:
                {
                    // InitPartySelect raises Seq itself, so this case runs only once.
                    InitPartySelect();
                    break;
                }
            case 1:
                {
                    break;
                }
            default:
                {
                    break;
                }
        }

    }

    /// <summary>
    /// パーティセレクトの初期化
    /// </summary>
    private void InitPartySelect()
    {
        GameObject parent = table.gameObject;
        int button_num = 0;
        
        // 1:黄色 0:桃色
        int[] btntype = { 0, 1, 1, 0, 0, 1, 1, 0 };
        
        // ボタンを全て作成
        for (int i = 0; i < (int)ButtonENUM.back; ++i)
        {
            // Index 6 is menu_party_megami. The goddess button is left out while the player has no
            // goddesses, and the later buttons keep their own indexes.
            if (i == 6 && SaveData.Data.goddessList.Count <= 0) continue;
        
            string asset = "menu_diver_item";
            // The prefab is loaded from Resources and parented under the table so Reposition can
            // lay it out.
            GameObject item = NGUITools.AddChild(parent, Resources.Load(asset) as GameObject);
            if (null != item)
            {
                // For example, index 0 is named "menu_party_formation(Clone)".
                item.name = string.Format("{0}(Clone)", (ButtonENUM)i);
        
                // タグ書きかえ
                {
                    ButtonObject obj = item.transform.FindChild("pos").GetComponent<ButtonObject>();
                    if (null != obj)
                    {
                        // The param handed back to SelectCallback is the enum index, which the
                        // callback switches on.
                        obj.callBackParam = i;
                        obj.callBack = new ButtonObject.callbackButton(SelectCallback);
                    }
                }
                // 背景書き替え
                {
                    UISprite sp = item.transform.FindChild("pos/bg").GetComponent<UISprite>();
                    if (null != sp)
                    {
                        sp.spriteName = btntype[i] > 0 ? "menu_diver_btnbox_pink" : "menu_diver_btnbox_purple";
                        sp.MakePixelPerfect();
                    }
                }
                // タイトル画像書き替え
                {
                    UISprite sp = item.transform.FindChild("pos/title").GetComponent<UISprite>();
                    if (null != sp)
                    {
                        sp.spriteName = ((ButtonENUM)i).GetAlias();
                        sp.MakePixelPerfect();
                        sp.transform.localPosition = new Vector3(15.0f, 0.0f, 0.0f);
                    }
                }

                // 「ダイバーをさらに探す」処理

                // 新ダイバー発見フラグを確認
                if (i == (int)ButtonENUM.menu_party_diverlist && SaveData.CheckNewDiver())
                {
                    // あり新ダイバー登場
                    item.SendMessage("setNew", true);
                }

                // 経験値交換所セールフラグを確認
                if (i == (int)ButtonENUM.menu_exchange_items)
                {
                    // セール中
                    if (SCAPI_SummaryInfomation.Data.EXCHANGE_POINT_SALE_FLAG == 1)
                    {
                        // The flag comes from the summary info the server last returned, and any
                        // value other than 1 clears the badge.
                        item.SendMessage("setSale", true);
                    }
                    // セールではない
                    else
                    {
                        item.SendMessage("setSale", false);
                    }
                }

                ++button_num;
            }
        }

        // 「戻る」ボタン
        {
            // Find looks only for a direct child named btn_back of this object.
            GameObject back = base.gameObject.transform.Find("btn_back").gameObject;
            if (null != back)
            {
                ButtonObject obj = back.GetComponent<ButtonObject>();
                if (null != obj)
                {
                    obj.callBackParam = (int)ButtonENUM.back;
                    obj.callBack = new ButtonObject.callbackButton(SelectCallback);
                    obj.enableBack();
                }
            }
        }

        // Runs after all children are added, so the table lays out the final set of buttons,
        // whether or not the goddess button was skipped.
        table.Reposition();

        ++Seq;
    }

    /// <summary>
    /// ボタンのコールバック
    /// </summary>
    /// <param name="idx"></param>
    public void SelectCallback(int idx, int param)
    {
        // サブキャラ移動中は入力無効
        if (Menu.MenuSubRoot.IsMoveMenu())
        {
            // Taps are ignored while the sub menu is moving, so neither sound nor transition
            // fires.
            return;
        }

        // タッチした
        SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
        // 音
        switch (param)
        {
            // Back plays the cancel sound, and every other param plays the OK sound.
            case (int)ButtonENUM.back:
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.CANCEL);
                    break;
                }
            default:
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", (int)SoundManager.SE_Result.COMMON_OK);
                    break;
                }
        }

        // 遷移
        switch (param)
        {
            case (int)ButtonENUM.menu_party_formation:		// パーティの編集メニュー
                {
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.FORMATION_ROOT, false);
                    break;
                }
            case (int)ButtonENUM.menu_element_leader:		// リーダースキル一覧
                {
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.NONE, false);
                    // The leader list opens with no sub menu and records its tab in prevTab.
                    Menu.MenuSubRoot.prevTab = (int)ButtonENUM.menu_element_leader;
                    break;
                }
            case (int)ButtonENUM.menu_party_powerup:		// ダイバーを鍛える
                {
                    // bSwitchPramTab tells the shared POWERUP_ROOT screen which tab to open: false
                    // here, true for the parameter entry.
                    SaveData.Data.bSwitchPramTab = false;
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_ROOT, false);
                    break;
                }
            case (int)ButtonENUM.menu_party_param_powerup:	// ダイバー強化パラメータ選択
                {
                    SaveData.Data.bSwitchPramTab = true;
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_ROOT, false);
                    break;
                }
            case (int)ButtonENUM.menu_party_evolve:		// ダイバー進化
                {
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EVOLVE_ROOT, false);
                    break;
                }
            case (int)ButtonENUM.menu_party_diverlist:      // ダイバー図鑑
                {
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.DIVERSVIEW_ROOT, false);
                    break;
                }
            case (int)ButtonENUM.menu_party_megami:       // 女神図鑑
                {
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.GODDESS_ROOT, false);
                    break;
                }
            case (int)ButtonENUM.menu_exchange_items: // 交換所
                {
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EXCHANGE_CARDS_SELECT, false);
                    break;
                }
            case (int)ButtonENUM.back:
                {
                    // Only the back transition passes true as the second ChangeMenu argument.
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, true);
                        
                    break;
                }
        }
    }
}
