/*
 * Builds one gacha page from a GachaInfo: banner, name, the single and multi-pull prices, both
 * buttons and the step-up gauge. For each button it precomputes a ButtonInfo holding the currency
 * to spend, the player's balance, the cost and whether the balance covers it. A press forwards the
 * matching ButtonInfo and the button index to the GachaRoot above it.
 */
using UnityEngine;

/// <summary>
/// ガチャウィンドウの1ページ（ガチャ1つ）：バナー、名前、1回・複数回の価格とボタン、天井ゲージ。
/// ボタンが押されるとGachaRoot.onGachaButtonへ、引く回数・使う通貨・所持数を入れたButtonInfoを渡す。
/// </summary>
public class GachaItem : MonoBehaviour
{
	[SerializeField] UITexture texBanner;
	[SerializeField] UILabel lblName;
	[SerializeField] UILabel lblPriceOnce;
	[SerializeField] UILabel lblPriceMultiple;
	[SerializeField] GameObject btnOnce;
	[SerializeField] GameObject btnMultiple;
	[SerializeField] GameObject objButtons;
	[SerializeField] UIViewGachaStepupGauge gauge;

	GachaRoot gRoot;
	GachaRoot.ButtonInfo infoOnce;
	GachaRoot.ButtonInfo infoMultiple;

	public void initWithInfo(GachaRoot.GachaInfo info)
	{
		SCAPI_GachaList._GACHA_DATA data = info.data;
		// gRoot must be found before makeButtonInfo runs, because the ticket count for non-ticket
		// gachas comes from gRoot.getGachaTicketNum.
		gRoot = GetComponentInParent<GachaRoot>();

		// GachaWindow.checkSchemeが名前でガチャを探す
		gameObject.name = data.id.ToString();

		SingletonMonoBehaviour<WebFileManager>.Instance.Texture(texBanner.gameObject, null, data.gacha_banner_url, WebFileManager.TYPE.BANNER);
		lblName.text = data.gacha_name;

		// 初回割引
		int priceOnce = (data.isFirstPlayOnce && data.gacha_first_play_once_sale_flag != 0) ? data.gacha_play_price_once_first_sale : data.gacha_play_price_once;
		int priceMultiple = (data.isFirstPlayMultiple && data.gacha_first_play_multiple_sale_flag != 0) ? data.gacha_play_price_multiple_first_sale : data.gacha_play_price_multiple;

		infoOnce = makeButtonInfo(data, 1, priceOnce);
		// The label shows costMax rather than priceOnce, so a single pull paid with tickets shows
		// the ticket amount instead of the gem price.
		lblPriceOnce.text = infoOnce.costMax.ToString();
		setButton(btnOnce, 0);

		// Any multi count of 1 or less hides the multi button, but its ButtonInfo is still built.
		btnMultiple.SetActive(1 < data.gacha_play_count_multiple);
		infoMultiple = makeButtonInfo(data, data.gacha_play_count_multiple, priceMultiple);
		lblPriceMultiple.text = infoMultiple.costMax.ToString();
		setButton(btnMultiple, 1);

		gauge.Setup(data.is_step_show != 0, data.step_current, data.step_max);
	}

	/// <summary>
	/// 使う通貨：ダイバーポイントかドリームドロップ。チケットが使える単発はチケット（チケットガチャはそのガチャのチケット）
	/// </summary>
	GachaRoot.ButtonInfo makeButtonInfo(SCAPI_GachaList._GACHA_DATA data, int count, int price)
	{
		GachaRoot.ButtonInfo bInfo = new GachaRoot.ButtonInfo();
		bInfo.master_id = data.id;
		bInfo.gacha_type = data.gacha_type;
		bInfo.gacha_count = count;
		bInfo.ticket_name = data.gacha_ticket_name;
		bInfo.non_free_gem_flag = data.non_free_gem_flag;

		// Ticket gachas count the tickets the server reports for that gacha; every other gacha
		// counts the general gacha tickets held by the root.
		int tickets = data.gacha_type == (int)GachaRoot.GACHA_TYPE.TICKET ? data.user_ticket_amount : gRoot.getGachaTicketNum();
		// Tickets are chosen only for a single pull on a gacha that accepts them, and only when it
		// is ticket-only or enough tickets are held. For example, with a cost of 1 ticket, 0 held
		// and no ticket-only flag, payment falls through to DP or DC.
		if (count == 1 && data.gacha_ticket_usable != 0 && (data.gacha_ticket_only_flag != 0 || data.gacha_ticket_amount <= tickets))
		{
			bInfo.usePointType = (int)GachaRoot.POINT_TYPE.TICKET;
			bInfo.point = tickets;
			bInfo.costMax = data.gacha_ticket_amount;
		}
		else if (data.gacha_payment_method == (int)GachaRoot.POINT_TYPE.DP)
		{
			bInfo.usePointType = (int)GachaRoot.POINT_TYPE.DP;
			bInfo.point = SaveData.Data.GachaPoint;
			bInfo.costMax = price;
		}
		else
		{
			// 無料ジェムを使えないガチャは有料分だけ
			bInfo.usePointType = (int)GachaRoot.POINT_TYPE.DC;
			// Only a flag value of exactly 1 limits the balance to purchased gems; any other value
			// counts all dream drops.
			bInfo.point = data.non_free_gem_flag == 1 ? SaveData.Data.BuyPoint : SaveData.GetDCNum();
			bInfo.costMax = price;
		}
		// For example, a cost of 300 with a balance of 250 leaves bAccess false.
		bInfo.bAccess = bInfo.costMax <= bInfo.point;
		return bInfo;
	}

	void setButton(GameObject button, int param)
	{
		ButtonObject but = button.GetComponent<ButtonObject>();
		if (but != null)
		{
			// param 0 marks the single button and 1 the multi button; onButton uses it to choose
			// between infoOnce and infoMultiple.
			but.callBackParam = param;
			but.callBack = onButton;
		}
	}

	void onButton(int idx, int param)
	{
		// The button index from the callback is ignored; only param decides which info is sent.
		gRoot.onGachaButton(param == 0 ? infoOnce : infoMultiple, param);
	}

	/// <summary>
	/// ボタンを隠す（ページの移動中）
	/// </summary>
	public void hideItems()
	{
		// Only the buttons container is hidden; the banner, name and gauge stay visible.
		objButtons.SetActive(false);
	}

	public void showItems()
	{
		objButtons.SetActive(true);
	}
}
