/*
 * Wraps a native receipt-ID call, returning an empty string instead when running in the macOS
 * editor.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

public class receiptBinder {

	//nativeメソッド呼び出し定義
	//receiptIDの取得
	[DllImport("__Internal")]
	private static extern string get_receiptID();

	//receiptIDを返す
	public static string getReceiptID(){
		if(Application.platform != RuntimePlatform.OSXEditor){
			return get_receiptID();
		} else {
			return String.Empty;
		}
	}
}
