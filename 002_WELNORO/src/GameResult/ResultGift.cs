/*
 * One box/name label pair per dropped diver.
 */
namespace GameResult
{
	/// <summary>
	/// result_gift: 宝箱から出たもの (箱の番号とダイバー).
	/// </summary>
	public class ResultGift : ResultPanel
	{
		protected override void Show()
		{
			for (int i = 0; i < SCAPI_GameResult.Data.DROP_DIVER_LIST.Count; i++)
			{
				SCAPI_GameResult._DROP_DIVER drop = SCAPI_GameResult.Data.DROP_DIVER_LIST[i];
				MenuUtil.LabelText(gameObject, "gift_" + i + "/box", drop.box.ToString());
				MenuUtil.LabelText(gameObject, "gift_" + i + "/name", DiverName(drop.diver_id));
			}
		}
	}
}
