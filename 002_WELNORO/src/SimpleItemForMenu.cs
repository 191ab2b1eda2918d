/*
 * Draws a generic reward or item cell: background, icon texture, frame, optional diver rarity and
 * attribute sprites, and a "new" badge. Four init methods take different data sources and switch
 * on the category. GEM, COIN and DIVER_POINT go to setItem with the category value as the id.
 * DIVER_CARD goes to setDiver, CUSTOM_SKILL goes to setCSItem, and other categories go to setItem
 * with the item id. NONE leaves the state set in Awake. Sprite and icon names come from the Alias
 * attribute of enum members through GetAlias. Textures load asynchronously and are assigned in the
 * load callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Gallerex.Sdk.Util;

public class SimpleItemForMenu : MonoBehaviour 
{
	/// <summary>
	/// Indexed by a diver's attribution (-1 to 4); BG_GREEN is the fixed background for non-diver
	/// items.
	/// </summary>
	private enum ATTR_BG
	{
		[Alias("white_mat")]					NONE		= -1,
		[Alias("party_faceicon_frame_w")]		WHITE		= 0,
		[Alias("party_faceicon_frame_r")]		RED			= 1,
		[Alias("party_faceicon_frame_b")]		BLUE		= 2,
		[Alias("party_faceicon_frame_g")]		GREEN		= 3,
		[Alias("party_faceicon_frame_p")]		PURPLE		= 4,
		[Alias("icon_bg_00")]					BG_GREEN	= 10,
		[Alias("icon_bg_01")]					BG_BLUE		= 11,
	}
	
	private enum ATTR_ICON
	{
		[Alias("atb_deco")]						NONE		= -1,
		[Alias("atb_icon_128_w")]				WHITE		= 0,
		[Alias("atb_icon_128_r")]				RED			= 1,
		[Alias("atb_icon_128_b")]				BLUE		= 2,
		[Alias("atb_icon_128_g")]				GREEN		= 3,
		[Alias("atb_icon_128_p")]				PURPLE		= 4,
	}
	
	private enum FRAME_ATTR
	{
		[Alias("atb_frame_x")]				NONE		= -1,
		[Alias("atb_frame_w")]				WHITE		= 0,
		[Alias("atb_frame_r")]				RED			= 1,
		[Alias("atb_frame_b")]				BLUE		= 2,
		[Alias("atb_frame_g")]				GREEN		= 3,
		[Alias("atb_frame_p")]				PURPLE		= 4,
		[Alias("party_faceicon_frame_nm")]	NOITEM		= 10,
		[Alias("icon_frame_gold")]			GOLD		= 11,
		[Alias("icon_frame_silver")]		SILVER		= 12,
	}
	
	/// <summary>
	/// Several rarities share one frame sprite, for example RARE and SUPER_RARE.
	/// </summary>
	private enum FRAME_RARE
	{
		[Alias("party_faceicon_frame_nm")]	NONE		= -1,
		[Alias("party_faceicon_frame_nm")]	NORMAL		= 0,
		[Alias("party_faceicon_frame_nm")]	COMMON		= 1,
		[Alias("party_faceicon_frame_re")]	UNCOMMON	= 2,
		[Alias("party_faceicon_frame_sr")]	RARE		= 3,
		[Alias("party_faceicon_frame_sr")]	SUPER_RARE	= 4,
		[Alias("party_faceicon_frame_ur")]	ULTRA_RARE	= 5,
	}
	
	/// <summary>
	/// Maps an item id to the four-digit alias that setItem inserts into the icon name. EXTEND and
	/// EXTEND_100 share an alias.
	/// </summary>
	private enum ITEM_ID
	{
		[Alias("0000")]			NOT_YET			= 0,
		[Alias("0001")]			GEM				= 1,
		[Alias("0002")]			COIN			= 2,
		[Alias("0003")]			DIVER_POINT		= 3,
		[Alias("0004")]			DIVER_CARD		= 4,
		[Alias("0005")]			GACHA_TICKET	= 1002,
		[Alias("0006")]			DRINK_MAX		= 1001,
		[Alias("0007")]			DRINK_HALF		= 1005,
		[Alias("0008")]			EXTEND			= 1003,
		[Alias("0008")]			EXTEND_100		= 1008,
		[Alias("0009")]			TICKET_CONTINUE	= 1004,
		[Alias("0010")]			STAGE_KEY		= 10,
		[Alias("0011")]			SKILL_ONE		= 1006,
		[Alias("0012")]			SKILL_ALL		= 1007,
		[Alias("0013")]			CUSTOM_SKILL	= 6,
		
		[Alias("0100")]			KEY_A			= 2001,
		[Alias("0101")]			KEY_B			= 2002,
		[Alias("0102")]			KEY_C			= 2003,
		[Alias("0103")]			KEY_D			= 2004,
		[Alias("0104")]			KEY_E			= 2005,
		[Alias("0105")]			KEY_F			= 2006,
		[Alias("0106")]			KEY_G			= 2007,
		[Alias("0107")]			KEY_H			= 2008,
		[Alias("0108")]			KEY_I			= 2009,
		[Alias("0109")]			KEY_J			= 2010,
		[Alias("0110")]			KEY_K			= 2011,
		
		[Alias("0200")]			TICKET_A		= 3001,
		[Alias("0201")]			TICKET_B		= 3002,
		[Alias("0202")]			TICKET_C		= 3003,
		[Alias("0203")]			TICKET_D		= 3004,
		[Alias("0204")]			TICKET_E		= 3005,
		[Alias("0205")]			TICKET_F		= 3006,
		[Alias("0206")]			TICKET_G		= 3007,
		
		
	}
	
	/// <summary>
	/// {0:D4} pads an integer, so icon 12 gives "chI_0012". A string argument such as an ITEM_ID
	/// alias is inserted as is, because D4 does not apply to strings.
	/// </summary>
	private const string  _iconItem		= "chI_{0:D4}";
	private const string  _iconDiver	= "chF_{0:D4}";
	
	[SerializeField, Header("[Base] - bg / frame / icon")]	private Transform		_transform;
	[SerializeField]										private UISprite		_background;
	[SerializeField]										private UITexture		_icon;
	[SerializeField]										private UISprite		_frame;
	
	[SerializeField, Header("[Diver] - attr / frame")]		private GameObject		_diverObject;
	[SerializeField]										private UISprite		_frameRare;
	[SerializeField]										private UISprite		_attrMain;
	[SerializeField]										private UISprite		_attrSub;
	
	[SerializeField, Header("[Add on] - new")]				private GameObject		_new;
	
	[Header("[Public]")]public ButtonObject m_button;

	/// <summary>
	/// Item ids that get the gold frame in setItem; every other id gets silver.
	/// </summary>
	private List<int> _gold_frame =  new List<int>( new int[]{1,1001,1005,1006,1007} );


	void Awake()
	{
		// Starts with the diver overlay, sub-attribute and "new" badge hidden. The setters only
		// ever turn the sub-attribute on.
		_diverObject.SetActive( false );
		_attrSub.gameObject.SetActive( false );
		_new.SetActive( false );
		// Empty delegates make taps do nothing until a caller assigns its own callbacks.
		m_button.callBack = delegate( int i, int p ) {};
		m_button.callBackTap = delegate( int i, int p ) {};
	}



	public void initItemWithPresentInfo( SaveData.PresentInfo info )
	{
		// プレゼンシステムのデータ構造と名称の対象表
		// 								OverDiver					マスタ
		// ------------------------------------------------------
		// 0	リストを表示しない		id == 0 空白表示			0 		未定義
		// 1	ゲーム					id == 1 NORMAL_GEM			1		プレミアム(GEM)
		// 2	電子小判				id == 2 NORMAL_COIN			2		電子小判(GOLD)
		// 3	ダイバーポイント		id == 3 DIVER_POINT			3		サルベージポイント(SP)
		//		ダイバーカード			id == 4 DIVER_CARD			4		IVDC
		// 4	アイテム				id == 6 CUSTOM_SKILL		5		ストーンスキル(賀正2014)
		// 		開始地点				id == 10 KEY				6 		深海開放キー開始地点(KEY)
		// 		ゲーム					id == 1002 GACHA_TICKET		7		ガチャ券
		// 21	ダイブ限界突破１回分	id == 1001 DRINK_MAX		8		マキシマイザー(DRINK1)
		// 22	ダイブ限界突破半分回復	id == 1005 DRINK_HALF		9		ファイナルマキシマイザー(DRINK_HALF)
		// 		体力増加				id == 1008 EXTEND_100		10		エナジードリンク(EXTEND_100)
		// 23	コンティニュー回数追加	id == 1004 TICKET_CONTINUE	11		コンティニューチケット(TICKET_CONTINUE)
		// 24	サルベージスキル１回分	id == 1006 SKILL_ONE		12		ライズアップ(SKILL_ONE)
		// 25	サルベージスキル回復	id == 1007 SKILL_ALL		13		エマージェンシー(SKILL_ALL)
		//		ゲーム					id == 2XXX KEY_XXXX			14		深海開放キー(KEY)
		// 		開始地点				id == 5XX TICKET_XXXX		15 		スピードクーポン開始地点(TICKET)
		
		switch( (ITEM_CATRGOTY)info.Category )
		{
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			// The category value itself is passed as the id, and it picks the icon alias and the
			// gold or silver frame when no icon number is given.
			setItem( info.Category, info.ItemIcon );
			break;

		case ITEM_CATRGOTY.DIVER_CARD:
			setDiver( info.ItemID );
			break;

		case ITEM_CATRGOTY.CUSTOM_SKILL:
			setCSItem( info.ItemID );
			break;

		default:
			setItem( info.ItemID,info.ItemIcon );
			break;
		}
	}
	



	public void initItemWithItemID( int itemid )
	{
		// Passes icon 0, so the name always comes from the ITEM_ID alias of itemid.
		setItem( itemid );
	}

	
	public void initItemWithExchangeItemInfo( ExchangeItemInfo info )
	{
		switch( (ITEM_CATRGOTY)info.itemType )
		{
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			setItem( info.itemType, info.itemIcon );
			break;
			
		case ITEM_CATRGOTY.DIVER_CARD:
			setDiver( info.diverID );
			break;
			
		case ITEM_CATRGOTY.CUSTOM_SKILL:
			// For exchange items, the skill id is read from the diverID field.
			setCSItem( info.diverID );
			break;
			
		default:
			setItem( info.itemID,info.itemIcon );
			break;
		}
	}



	// みんなの引力用
	public void initItemWithRewardInfo( MenuInviteCodeInputRoot.RewardItem info )
	{
		switch( (ITEM_CATRGOTY)info.item_category )
		{
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			setItem( info.item_category, info.item_icon );
			break;
			
		case ITEM_CATRGOTY.DIVER_CARD:
			setDiver( info.item_id );
			break;
			
		case ITEM_CATRGOTY.CUSTOM_SKILL:
			setCSItem( info.item_id );
			break;
			
		default:
			setItem( info.item_id,info.item_icon );
			break;
		}
	}

	
	// ランキング報酬用
	public void initItemWithRankingRewardInfo( SCAPI_Login._prizeData info )
	{
		switch( (ITEM_CATRGOTY)info.reward_category )
		{
		case ITEM_CATRGOTY.NONE:
			break;
		case ITEM_CATRGOTY.GEM:
		case ITEM_CATRGOTY.COIN:
		case ITEM_CATRGOTY.DIVER_POINT:
			setItem( info.reward_category, info.reward_item_icon );
			break;
			
		case ITEM_CATRGOTY.DIVER_CARD:
			// Ranking rewards carry the diver id inside diver_info rather than reward_item_id.
			setDiver( info.diver_info.id );
			break;
			
		case ITEM_CATRGOTY.CUSTOM_SKILL:
			setCSItem( info.reward_item_id );
			break;
			
		default:
			setItem( info.reward_item_id,info.reward_item_icon );
			break;
		}
	}

	


	public void setItem( int sid, int icon = 0 )
	{
		// Every non-diver item uses the BG_GREEN background.
		_background.spriteName = ((ATTR_BG)ATTR_BG.BG_GREEN).GetAlias();

		string name = null;
		
		// An explicit icon number takes priority. For example, sid 1006 with icon 0 uses alias
		// "0011" and gives "chI_0011", and sid 0 falls to NOT_YET and gives "chI_0000".
		if ( 0 < icon ) {
			// 現在、アイテム系はカテゴリ＝アイテムＩＤなので、同じ物でいい
			name = string.Format( _iconItem, icon );
		}
		else {
			if ( 0 < sid ) {
				name = string.Format( _iconItem, ((ITEM_ID)sid).GetAlias() );
			}
			else {
				name = string.Format( _iconItem, ((ITEM_ID)ITEM_ID.NOT_YET).GetAlias() );	
			}
		}
		// Renames the icon's GameObject to the id.
		_icon.name = sid.ToString();
		setItemIcon( name );
		
		// For example, sid 1005 gets the gold frame and sid 1008 gets silver.
		_frame.spriteName = _gold_frame.Contains( sid )? 
			((FRAME_ATTR)FRAME_ATTR.GOLD).GetAlias() : ((FRAME_ATTR)FRAME_ATTR.SILVER).GetAlias();
	}
	
	private void setItemIcon( string name )
	{
		// The texture is fetched by name only after the load completes.
		GameResourceManager.Instance.LoadTexture( name,() => { 
			_icon.mainTexture = GameResourceManager.Instance.Texture(name);
		});
	}


	
	
	public void setDiver( int sid )
	{
		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[sid];
		
		// An attribution of -1 selects "white_mat" and also tints the background gray.
		_background.spriteName = ((ATTR_BG)data.attribution).GetAlias();
		if ( data.attribution == -1 ) {
			_background.color = Color.gray;
		}
		
		setDiverIcon( data.image_id );
		// The frame follows the same attribution, so -1 gives "atb_frame_x".
		_frame.spriteName = ((FRAME_ATTR)data.attribution).GetAlias();
		
		_diverObject.SetActive( true );
		_frameRare.spriteName	= ((FRAME_RARE)data.rarity).GetAlias();
		_attrMain.spriteName	= ((ATTR_ICON)data.attribution).GetAlias();
		// With no attribution, the main attribute icon is hidden after its sprite is set.
		if ( data.attribution == -1 ) {
			_attrMain.gameObject.SetActive(false);
		}
		// サブ属性がある場合
		if( 0 <= data.attribution_sub ) {
			_attrSub.gameObject.SetActive(true);
			_attrSub.spriteName	= ((ATTR_ICON)data.attribution_sub).GetAlias();
		}
	}
	
	private void setDiverIcon( int did )
	{
		// An image id of 0 or below loads nothing, and the icon keeps its previous texture.
		if ( 0 < did ) {
			string name = string.Format( _iconDiver, did );
			GameResourceManager.Instance.LoadTexture( name,() => { 
				_icon.mainTexture = GameResourceManager.Instance.Texture(name);
			});
		}
	}

	// カスタムスキル
	public void setCSItem( int sid )
	{
		// 無地は値がないのでそこだけ処理を追加
		_frame.spriteName = ((FRAME_ATTR)FRAME_ATTR.NOITEM).GetAlias();

		// The background sprite is not touched for custom skills, unlike the item and diver paths.
		SetCSIcon( sid );
		_diverObject.SetActive( false );
	}
	
	private void SetCSIcon( int sid )
	{
		Dictionary<int,OverDiveSkillData> dic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		// A skill id missing from the dictionary leaves the icon texture unchanged.
		if ( dic.ContainsKey( sid ) )
		{
			GameResourceManager.Instance.LoadTexture( dic[sid].skill_icon,() => { 
				// The callback reads the dictionary entry again when the load finishes.
				_icon.mainTexture = GameResourceManager.Instance.Texture(dic[sid].skill_icon);
			});
		}
	}



	// New対応
	public void SetNewIcon( bool b )
	{
		_new.SetActive( b );
	}
}
