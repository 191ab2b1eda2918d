/*
 * Defines the SDK's error codes as static readonly longs, plus two lookup tables. errorCodeTable
 * maps market return codes and server API result codes to these internal codes, and ErrorDetail
 * maps internal codes to display text. The usual path is ConvertCodeExToIn on an external code,
 * then GetErrorMessage on its result. Every constant declared here, and every code errorCodeTable
 * can yield, has an ErrorDetail entry. Static fields initialize in textual order, so both
 * dictionaries must stay below the constants they read or they would capture zeros. A duplicate
 * key in either initializer makes the type initializer throw.
 */
using System.Collections.Generic;
using Gallerex.Impl;

namespace Gallerex.GALLANO {

/// <summary>
/// SDK内部エラー情報定数クラス。
/// </summary>
public class ErrorCode
{
	// 共通エラーコード。
	// サーバー側から返される値まで、9桁に拡張するわけにはいかないため
	// SDK内部では、専用のエラーコードを利用する。
	// neteworkエラー。
	public static readonly long CONNECTION_ERROR = 39990000;

	// 接続タイムアウトエラー。
	public static readonly long TIMEOUT_ERROR = 39990001;

	// パラメータ検証エラー。
	public static readonly long VAILID_ERROR = 39990002;

	// SDK初期化未実行エラー。
	public static readonly long SDK_INIT_ERROR = 39990003;

	// 擬似通貨初期化未実行エラー。
	public static readonly long SDK_BANKINIT_ERROR = 39990004;

	// 予期しないエラー。
	// ※ 未使用の値のため、SDK内部で本エラー検知時はログを出力し、
	//    呼出し元へ返す値はUNDEFINED_ERRORとする。
	public static readonly long UNKNOWN_ERROR = 39999998;

	// 定義されていないエラー。
	public static readonly long UNDEFINED_ERROR = 39999999;


	// ----------------------------
	// APIコード経由で返される値。
	// ----------------------------

	// exCode共通エラー。
	// ConnectionError(ConnectionError)で返される値と同じ。
	[System.Obsolete("CONNECTION_ERROR", false)]
	public static readonly long NETWORK_ERROR = 500;

	// Formatted user that passed to the API is blank.
	public static readonly long API_INPUT_ERROR = 30000000;
	
	// Process did not finish in a specified time.
	public static readonly long API_TIMEOUT_ERROR = 30000001;


	// (1)ログイン/認証系API( 抜き取りコード：30010000 ):
	// セッション作成に失敗.
	public static readonly long AUTH_SESSION_FAILED_ERROR = 30010101;

	// 指定された共通使用者IDとPFまたはアプリ使用者IDが不一致.
	public static readonly long AUTH_DATA_INVALID_ERROR = 30010102;

	// 取得に失敗（サーバー処理失敗/取得対象が存在しない等).
	public static readonly long AUTH_CANNOT_GET_DATA_ERROR = 30010103;

	// すでに異なる使用者IDが割り当てられている.
	public static readonly long AUTH_INVALID_PFUID_ERROR = 30010104;

	// 共通使用者IDにFBとアプリ使用者IDが不一致.
	public static readonly long AUTH_INVALID_APPUID_ERROR = 30010105;

	// 指定した使用者IDは存在しない.
	public static readonly long AUTH_NULL_PFUID_ERROR = 30010106;

	// (2)課金系API( 抜き取りコード：30020000 ):
	// 結果取得「未」: 別件の処理中（２重購入方式）.
	public static readonly long PURCHASE_NOT_FINISH_ERROR = 30020101;

	// 下記、ユニークIDの取得に失敗：
	// 購入先 ユーザID(FB or AppID 内部システムユーザID)/処理種別/処理時間.
	public static readonly long PURCHASE_ID_ERROR = 30020102;

	// 重複購入（セッションIDおよび購入先ユーザIDが同一で重複処理ID）
	public static readonly long PURCHASE_DUPLICATE_ORDER_ERROR = 30020103;

	// 残高（現通貨高）レコードが更新に失敗（入金、支払レコードの更新にも失敗）.
	public static readonly long PURCHASE_UPDATE_FAILED_ERROR = 30020104;

	// 残高不足エラー
	public static readonly long PURCHASE_SHORT_BALANCE_ERROR = 30020105;

	// 購入できるマーケットアイテムIDが存在しません（セッションに指定されている入金額から）.
	public static readonly long PURCHASE_NO_ITEM_ERROR = 30020106;

	// 外部の存在しないユーザからの不正なレセート記録処理要求.
	public static readonly long PURCHASE_NOT_RIGHT_RECEIPT_DATA = 30020107;

	// IDが有効であることを確認できなかった際の利用者指定前IDによる確認処理結果の不一致.
	public static readonly long PURCHASE_NOT_RESTART_DATA = 30020108;

	// 期限切れ商材購入(商材の販売期間を過ぎても購入できます)
	// 処理を実施したがアプリ内で失敗
	public static readonly long PURCHASE_CONSUME_NOT_FINISH_ERROR = 30020109;

	// 存在しない商品グループ.
	public static readonly long PURCHASE_GROUP_NOT_FOUND = 30020110;

	// 商品の販売期間外の購入.
	public static readonly long PURCHASE_PRODUCT_OUT_OF_TIME = 30020111;

	// 制限回数以上の購入.
	public static readonly long PURCHASE_TIMES_OVER = 30020112;

	// 比較資料の取得失敗.
	public static readonly long PURCHASE_GET_USER_DATA_FAILED = 30020113;

	// sessionに入金すべき商品IDがないため、入金処理できない状態.
	public static readonly long PURCHASE_PRODUCT_NOT_DEFINED = 30020114;

	// 該当条件の商品は購入済み.
	public static readonly long PURCHASE_COMPARISON_ERROR = 30020115;



	// ----------------
	// 外部SDK経由。
	// ----------------
	// [MARKET]ユーザーキャンセルによる商品購入キャンセル.
	public static readonly long PURCHASE_USER_CANCEL = 37000000;

	// [MARKET ERROR]商店結帳處理時，發生不明的錯誤.
	public static readonly long PURCHASE_ERROR = 37000001;


	//============================ Method =============================

	// private default constructor
	private ErrorCode()
	{
	}

	// 外部SDKのエラーコードを本SDKのエラーコードへ変換。
	public static long ConvertCodeExToIn(long exCode)
	{
		// Receives the internal code on a hit. The keys are -1, every value from -1000 to -1010,
		// and the listed 8-digit server codes. -1 and -1005 both mean a user cancel, while the
		// other negative codes all collapse into PURCHASE_ERROR, so the caller cannot tell those
		// market failures apart after conversion.
		long inCode;
		// Worked cases: -1005 gives 37000000 (PURCHASE_USER_CANCEL), and 10120105 gives 30020105
		// (PURCHASE_SHORT_BALANCE_ERROR). The three input-check codes 10020100, 10110100 and
		// 10210100 all give 30000000. Any other value falls through to UNDEFINED_ERROR, including
		// 0 or a code that is already internal such as 30020105, so converting a result a second
		// time loses it.
		if (errorCodeTable.TryGetValue(exCode, out inCode))
			return inCode;

		// if value is not found in Dictionary.
		return UNDEFINED_ERROR;
	}


	/// <summary>
	/// エラー情報を取得。
	/// </summary>
	/// <param name="code">エラーコード。</param>
	/// <returns>エラー情報。</returns>
	public static string GetErrorMessage(long inCode)
	{
		// Expects an internal code. A raw external value such as -1 or 10120105 is not a key here
		// and gets the undefined-code text, so pass the result of ConvertCodeExToIn rather than a
		// market or server code.
		string detail;
		// The fallback reads the table with the indexer, which only works because UNDEFINED_ERROR
		// has its own entry; without it, every unknown code would raise KeyNotFoundException. For
		// example, 39990000 returns the connection-failure text, while 12345 returns the
		// undefined-code text.
		if (ErrorDetail.TryGetValue(inCode, out detail)) return detail;

		// if nothing found in the dictionary
		return ErrorDetail[(long)UNDEFINED_ERROR];
	}


	// プラットフォームSDK主要エラーコード毎の内容。
	// ※ 通常エラーでクライアントへ返す値は全てInCodeを使用するので、Detailは不要。
	// 　 主要エラーコードに対するエラー文言だけ設定しておく。
	static Dictionary<long, string> ErrorDetail = new Dictionary<long, string>
	{
		{SDK_INIT_ERROR, "未進行SDK初始化。"},
		{SDK_BANKINIT_ERROR, "未進行假想貨幣初始化。"},
		{UNDEFINED_ERROR, "不明的錯誤碼。"},
		{UNKNOWN_ERROR, "預期外錯誤。"},

		{CONNECTION_ERROR, "連線失敗"},
		{NETWORK_ERROR, "連線失敗"},
		{TIMEOUT_ERROR, "連線中逾時失敗"},
		{API_TIMEOUT_ERROR, "API連線中逾時失敗"},
		{API_INPUT_ERROR, "輸入確認錯誤"},
		{VAILID_ERROR, "參數錯誤或驗證錯誤"},

		{PURCHASE_NOT_FINISH_ERROR, "購買處理未完成"},
		{PURCHASE_CONSUME_NOT_FINISH_ERROR, "consume處理失敗"},
		{PURCHASE_GROUP_NOT_FOUND, "此商品GID不存在"},


		{AUTH_SESSION_FAILED_ERROR, "SID作成失敗"},
		{AUTH_DATA_INVALID_ERROR, "PF資料與APP資料不一致"},
		{AUTH_CANNOT_GET_DATA_ERROR, "無法取得外部PF使用者資料"},
		{AUTH_INVALID_PFUID_ERROR, "已綁住其他pfuid"},
		{AUTH_INVALID_APPUID_ERROR, "已綁住其他appuid"},
		{AUTH_NULL_PFUID_ERROR, "此為不存在的共通使用者ID"},
		{PURCHASE_ID_ERROR, "訂單ID取得失敗"},
		{PURCHASE_DUPLICATE_ORDER_ERROR, "重覆下單失敗"},
		{PURCHASE_UPDATE_FAILED_ERROR, "餘額記錄更新失敗"},
		{PURCHASE_SHORT_BALANCE_ERROR, "餘額不足失敗"},
		{PURCHASE_NO_ITEM_ERROR, "沒有可以對應賣場商品的假想貨幣商品"},
		{PURCHASE_NOT_RIGHT_RECEIPT_DATA, "不正當的收據ID"},
		{PURCHASE_NOT_RESTART_DATA, "沒有再購買對象的資料"},
		{PURCHASE_USER_CANCEL, "商店結帳中，使用者取消交易"},
		{PURCHASE_ERROR, "商店結帳失敗"},
		{PURCHASE_PRODUCT_OUT_OF_TIME, "公開期間外的道具"},
		{PURCHASE_TIMES_OVER, "超過次數限制"},
		{PURCHASE_GET_USER_DATA_FAILED, "取得比較資料失敗"},
		{PURCHASE_PRODUCT_NOT_DEFINED, "不存在此商品"},
		{PURCHASE_COMPARISON_ERROR, "初回限定的使用者狀態判定結果為false"}
	};

	// サーバー←→クライアント間の受け渡し、及びSDKデバッグとSDKを分離するために
	// 常に新規の値へ更新してください。
	//
	// exCodeのInMAP用。例）-1000 <=> 037000001.
	public static readonly Dictionary<long, long> errorCodeTable = new Dictionary<long, long>
	{
		{-1, ErrorCode.PURCHASE_USER_CANCEL},
		{-1005, ErrorCode.PURCHASE_USER_CANCEL},

		{-1000, ErrorCode.PURCHASE_ERROR},
		{-1001, ErrorCode.PURCHASE_ERROR},
		{-1002, ErrorCode.PURCHASE_ERROR},
		{-1003, ErrorCode.PURCHASE_ERROR},
		{-1004, ErrorCode.PURCHASE_ERROR},
		{-1006, ErrorCode.PURCHASE_ERROR},
		{-1007, ErrorCode.PURCHASE_ERROR},
		{-1008, ErrorCode.PURCHASE_ERROR},
		{-1009, ErrorCode.PURCHASE_ERROR},
		{-1010, ErrorCode.PURCHASE_ERROR},

		// パラメータ検証エラー。
		{10020100, ErrorCode.API_INPUT_ERROR},
		// SID作成失敗。
		{10020101, ErrorCode.AUTH_SESSION_FAILED_ERROR},
		{10020102, ErrorCode.AUTH_DATA_INVALID_ERROR},
		{10020103, ErrorCode.AUTH_CANNOT_GET_DATA_ERROR},
		{10020104, ErrorCode.AUTH_INVALID_PFUID_ERROR},
		{10020105, ErrorCode.AUTH_INVALID_APPUID_ERROR},
		{10020106, ErrorCode.AUTH_NULL_PFUID_ERROR},
		// パラメータ検証エラー。
		{10110100, ErrorCode.API_INPUT_ERROR},
		// 商品情報取得処理タイムアウトエラー。
		{10120101, ErrorCode.API_TIMEOUT_ERROR},
		{10120102, ErrorCode.PURCHASE_ID_ERROR},
		{10120103, ErrorCode.PURCHASE_DUPLICATE_ORDER_ERROR},
		{10120104, ErrorCode.PURCHASE_UPDATE_FAILED_ERROR},
		{10120105, ErrorCode.PURCHASE_SHORT_BALANCE_ERROR},
		{10120106, ErrorCode.PURCHASE_NO_ITEM_ERROR},
		{10120107, ErrorCode.PURCHASE_NOT_RIGHT_RECEIPT_DATA},
		{10120108, ErrorCode.PURCHASE_PRODUCT_OUT_OF_TIME},
		{10120109, ErrorCode.PURCHASE_TIMES_OVER},
		{10120110, ErrorCode.PURCHASE_GET_USER_DATA_FAILED},
		{10120111, ErrorCode.PURCHASE_PRODUCT_NOT_DEFINED},
		{10120112, ErrorCode.PURCHASE_COMPARISON_ERROR},
		// パラメータ検証エラー。
		{10210100, ErrorCode.API_INPUT_ERROR},
	};
}
}
