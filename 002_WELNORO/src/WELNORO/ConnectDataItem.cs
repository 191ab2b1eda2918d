/*
 * Holds one name/value string pair plus an integer sid, with no methods.
 */
using UnityEngine;

namespace WELNORO
{
	public class ConnectDataItem {

		//******************** 各種変数 ********************
		public int		sid;		//値なし
		public string	name;		//AD名称
		public string	value;		//AD値
		//***************************************************
	}
}
