// ---------------------------------------------------------------------
// ガチャリスト取得
// ---------------------------------------------------------------------

using System.Collections.Generic;
using LitJson;

public class SCAPI_GachaList : SCAPI_Base
{
	// 受け取りデータクラス
	[System.Serializable]
	public class _GACHA_DATA {
		public int 	id;
		/// <summary>
		/// Only the number matters here: type 1 selects the entry GetNormalGachaPlayCount uses, and
		/// types 2 and 5 select the entries SetFirstPlayOnce and SetFirstPlayMultiple change.
		/// </summary>
		public int 	gacha_type;
		public int 	gacha_payment_method;
		public string 	gacha_name;
		public int 	gacha_play_limit_count;
		public int 	gacha_play_count_multiple;
		public int 	gacha_first_play_once_sale_flag;
		public int 	gacha_first_play_multiple_sale_flag;
		public int 	gacha_play_price_once;
		public int 	gacha_play_price_multiple;
		public int 	gacha_play_price_once_first_sale;
		public int 	gacha_play_price_multiple_first_sale;
		public int 	gacha_play_special_count;
		public int 	gacha_play_special_count_cond;
		public int 	gacha_bonus_item_flag;
		public int 	gacha_bonus_item_limit_count;
		public int 	gacha_ticket_usable;
		public int 	gacha_ticket_only_flag;
		public long 	gacha_start_at;
		public long 	gacha_end_at;
		public string 	gacha_banner_url;
		public string 	gacha_banner_link_url;
		/// <summary>
		/// Filled from the response. SetFirstPlayOnce and SetFirstPlayMultiple clear these flags
		/// locally without a new request.
		/// </summary>
		public bool 	isFirstPlayOnce;
		public int 		gachaPlayCountOnce;
		public bool 	isFirstPlayMultiple;
		public int 		gachaPlayCountMultiple;
		public int 		gacha_display_order;
		public int 		user_ticket_amount;
		public int	    gacha_ticket_view_type;
		public int	    gacha_ticket_id;
		public int	    gacha_ticket_amount;
		public string	gacha_ticket_name;
		public int	    gacha_ticket_icon;
		public int	    is_step_show;
		/// <summary>
		/// SCAPI_Gacha.Done overwrites step_max and step_current in place after a play of this
		/// gacha, so the list shows the latest step progress without being reloaded.
		/// </summary>
		public int	    step_max;
		public int      step_current;
		public int		non_free_gem_flag;		// 課金ガチャ用フラグ無料ジェム考慮
	}

	[System.Serializable]
	public class GachaListResult 
	{
		public int 			RESULT;
		public int 		GACHA_POINT_BALANCE;
		public int		GACHA_TICKET_AMOUNT;
		public _GACHA_DATA 	GACHA_NORMAL;
		public _GACHA_DATA 	GACHA_RARE;
		public _GACHA_DATA 	GACHA_NORMAL_EVENT;
		public _GACHA_DATA 	GACHA_RARE_EVENT;
		public List<_GACHA_DATA> GACHA_LIST = new List<_GACHA_DATA>();

		public string 	ACCESS_TOKEN_REGEN;
		public long 		CURRENT_TIME;
	}

	/// <summary>
	/// Open replaces this with an empty result before each request, so readers see RESULT 0 and an
	/// empty GACHA_LIST until Done parses the reply.
	/// </summary>
	public static GachaListResult Data = new GachaListResult();

	public override void Open()
	{
		Data = new GachaListResult ();
		sc = ServerClient.Instance;
		sc.createConnectGet_SID("/gacha/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<GachaListResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		// ResultCode runs and time and token are processed for every reply. Done returns true only
		// for RESULT 1.
		ResultCode(Data.RESULT);
		switch (Data.RESULT) 
		{
		case 1:	//内容更新
			if (ServerClient.Instance.ConnectActive) 
			{
				if (null == Data.GACHA_NORMAL) { }

				if (null == Data.GACHA_RARE) { }

				if (null == Data.GACHA_NORMAL_EVENT) { }

				if (null == Data.GACHA_RARE_EVENT) { }
				
				if (null != Data.GACHA_LIST) { }
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns how many single plays SaveData.Data.GachaPoint covers. It divides the points, as
	/// integers, by the once price of the first type-1 entry in GACHA_LIST, or of GACHA_NORMAL when
	/// GACHA_LIST is null; for example, 250 points at price 100 give 2.
	/// </summary>
	public static int	GetNormalGachaPlayCount(){
				// Before a successful load, or while a request is pending after Open, RESULT is
				// not 1 and the count is 0.
				if (null != Data && 1 == Data.RESULT) {
						_GACHA_DATA normal = null;
						if (null != Data.GACHA_LIST) {
								// If GACHA_LIST exists but has no type-1 entry, Find yields null
								// and the method returns 0 without trying GACHA_NORMAL.
								normal = Data.GACHA_LIST.Find (x => 1 == x.gacha_type);
						} else if (null != Data.GACHA_NORMAL) {
								normal = Data.GACHA_NORMAL;
						}
						if (null != normal) {
								int price = normal.gacha_play_price_once;
								// A price of 0 is treated as 1 so the division cannot fail; the
								// count then equals the point balance.
								if (0 == price) {
										price = 1;
								}
								return SaveData.Data.GachaPoint / price;
						}
				}
				return	0;
	}

	/// <summary>
	/// Clears isFirstPlayOnce on every type 2 or 5 entry of GACHA_LIST, or only on GACHA_RARE when
	/// the list is null. Nothing is sent to the server.
	/// </summary>
	public static void SetFirstPlayOnce() 
	{
		if( null != Data.GACHA_LIST )
		{
			Data.GACHA_LIST.FindAll(x => 2 == x.gacha_type || 5 == x.gacha_type).ForEach(x =>{
				x.isFirstPlayOnce = false;
			});
		}
		else if( null != Data.GACHA_RARE )
		{
			Data.GACHA_RARE.isFirstPlayOnce = false;
		}
	}

	/// <summary>
	/// Selects the same entries as SetFirstPlayOnce but clears isFirstPlayMultiple instead.
	/// </summary>
	public static void SetFirstPlayMultiple()
	{
		if( null != Data.GACHA_LIST )
		{
			Data.GACHA_LIST.FindAll(x => 2 == x.gacha_type || 5 == x.gacha_type).ForEach(x =>{
				x.isFirstPlayMultiple = false;
			});
		}
		else if( null != Data.GACHA_RARE )
		{
			Data.GACHA_RARE.isFirstPlayMultiple = false;
		}
	}
}
