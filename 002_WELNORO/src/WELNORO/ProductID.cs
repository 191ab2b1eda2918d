/*
 * Fetches the product catalogue for a secret id and turns the reply into an ordered list of
 * ProductIDItem entries. ProductID follows the same ConnBase pattern: Start sets the endpoint path
 * and tag that the request builders read, one builder makes a GET query string, the other makes a
 * POST form dictionary, and ProcessJSON fills the response. The reply's data value is kept twice
 * in ProductIDResponseData, once as regenerated JSON text and once as parsed items. PutDataIn does
 * nothing because ProcessJSON writes the list directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace WELNORO
{
	[System.Serializable]
	public class ProductIDItem
	{
		/// <summary>
		/// 1-based position of the item within the reply's data array, assigned during parsing.
		/// </summary>
		public int order_id;
		public string id;
		public string id_in_game;
		public string icon;
		public string price;
		public string gold;

		public ProductIDItem ()
		{
		}
	}

	// ///////////////////////////////////////////////////
	// POST DATA STRUCT
	[System.Serializable]
	public class ProductIDRequestData
	{
		public string sid; 	// SDK Secret Id 不可為空 1 - 128 字元

		public ProductIDRequestData ()
		{
		}
		
		public ProductIDRequestData (ProductIDRequestData in_data)
		{
			sid = in_data.sid;
		}
		
	}
	
	// ///////////////////////////////////////////////////
	// POST DATA RETURN STRUCT
	//
	[System.Serializable]
	public class ProductIDResponseData
	{
		/// <summary>
		/// Initialized here so a new instance starts with an empty list instead of null.
		/// </summary>
		public List<ProductIDItem> pid_list = new List<ProductIDItem> ();
		public string raw_json;

		public ProductIDResponseData ()
		{
		}
		
		/// <summary>
		/// Copies the list entries but not the items, so both objects hold the same ProductIDItem
		/// references and a change to an item through one shows in the other. in_data.pid_list must
		/// be non-null, or the foreach throws.
		/// </summary>
		public ProductIDResponseData (ProductIDResponseData in_data)
		{
			raw_json = in_data.raw_json;

			pid_list.Clear ();

			foreach (ProductIDItem item in in_data.pid_list) {
				pid_list.Add (item);
			}
		}
	}

	// ///////////////////////////////////////////////////
	// POST DATA MAIN CLASS
	//
	public class ProductID
		: ConnBase<ProductIDRequestData, ProductIDResponseData>
	{
		private FileIO<ProductIDRequestData> file_request = new FileIO<ProductIDRequestData> ("ProductIDRequestData", "ProductIDRequestData.dat");
		private FileIO<ProductIDResponseData> file_response = new FileIO<ProductIDResponseData> ("ProductIDResponseData", "ProductIDResponseData.dat");

		public ProductID ()
		{

		}

		public void Start ()
		{
			m_class_name = "ProductID";
			m_base_url = "/app/productid";
			m_tag = "sdkapi_product_id";
		}


		public override void CreateHttpHeaders ()
		{
			
		}

		#region 組url跟傳送資料
		// ///////////////////////////////////////////////////
		// METHOD GET
		//
		public override void CreateHttpRequestString ()
		{
			// GET variant: sid and all base fields go into the query string of m_conn_url.
			m_eConnectStatus = eConnectStatus.kCreateRequestString;
			StringBuilder sb = new StringBuilder (256);
			
			sb.Append ("https://");
			sb.Append (m_sdk_url);
			sb.Append (m_base_url);
			sb.Append ("?sid=");
			sb.Append (m_request_data.sid);
			
			sb.Append ("&os_sys=");
			sb.Append (m_request_base_data.os_sys);
			sb.Append ("&game=");
			sb.Append (m_request_base_data.game_name);
			sb.Append ("&system_number=");
			sb.Append (m_request_base_data.system_number);
			sb.Append ("&device_id=");
			sb.Append (m_request_base_data.device_id);
			sb.Append ("&game_version=");
			sb.Append (m_request_base_data.game_version);
			sb.Append ("&timestamp=");
			sb.Append (m_request_base_data.timestamp);
			sb.Append ("&ip=");
			sb.Append (m_request_base_data.ip);
			
			m_conn_url = sb.ToString ();
		}
		
		// ///////////////////////////////////////////////////
		// METHOD POST
		//
		public override void CreateHttpRequestData ()
		{
			// POST variant: m_conn_url carries no query, and the same keys go into a fresh
			// m_conn_data, so repeated calls don't trigger Dictionary.Add's duplicate-key
			// exception.
			m_eConnectStatus = eConnectStatus.kCreateRequestData;
			
			StringBuilder sb = new StringBuilder (256);
			
			sb.Append ("https://");
			sb.Append (m_sdk_url);
			sb.Append (m_base_url);
			
			m_conn_url = sb.ToString ();
			m_conn_data = new Dictionary<string, string> ();
			
			m_conn_data.Add ("sid", m_request_data.sid);
			
			m_conn_data.Add ("os_sys", m_request_base_data.os_sys);
			m_conn_data.Add ("game", m_request_base_data.game_name);
			m_conn_data.Add ("system_number", m_request_base_data.system_number);
			m_conn_data.Add ("device_id", m_request_base_data.device_id);
			m_conn_data.Add ("game_version", m_request_base_data.game_version);
			m_conn_data.Add ("timestamp", m_request_base_data.timestamp);
			m_conn_data.Add ("ip", m_request_base_data.ip);
		}
		#endregion 組url跟傳送資料
				
		#region 解析資料
		// ///////////////////////////////////////////////////
		// JSON RESPONSE
		//
		public override void ProcessJSON (string rawJSON)
		{
			// Clears m_bParseError before parsing. Base fields go through PutBaseDataIn, while
			// data is handled by the two lookups below.
			m_eConnectStatus = eConnectStatus.kParseData;
			m_bParseError = false;

			JSONObject json = new JSONObject (rawJSON, -2, false, false);

			json.GetField ("succ", (JSONObject json_data) => {
				PutBaseDataIn ("succ", json_data.i.ToString ());
			}, CannotFindBaseDataField);

			json.GetField ("errorMsg", (JSONObject json_data) => {
				PutBaseDataIn ("errorMsg", json_data.str);
			}, CannotFindBaseDataField);

			json.GetField ("runtime", (JSONObject json_data) => {
				PutBaseDataIn ("runtime", json_data.f.ToString ());
			}, CannotFindBaseDataField);

			// Stores text regenerated by JSONObject from the parsed value rather than a slice of
			// rawJSON, so its formatting can differ from the server's.
			json.GetField ("data", (JSONObject json_data) => {
				m_response_data.raw_json = json_data.ToString ();
			}, CannotFindDataField);

			// Second lookup of the same key, so a missing data field reaches CannotFindDataField
			// once from each lookup. The list is cleared before filling so that a reused response
			// object keeps no items from an earlier reply.
			json.GetField ("data", (JSONObject json_data) => {
				if (null == m_response_data.pid_list)
					m_response_data.pid_list = new List<ProductIDItem> ();
				else
					m_response_data.pid_list.Clear ();

				int order = 0;

				// A data value that is not an array leaves the list empty, because it was already
				// cleared above.
				if (json_data.type == JSONObject.Type.ARRAY)
				{
					foreach (JSONObject product in json_data.list)
					{
						ProductIDItem item = new ProductIDItem ();
						// Pre-increment starts the numbering at 1: the first product gets 1 and
						// the third gets 3.
						item.order_id = ++order;
						// Uses JSONObject's bool conversion on the lookup result, so a missing key
						// yields the literal placeholder (NULL) instead of a null string. price
						// and gold are also taken as strings via .str.
						item.id = product["product_id"] ? product["product_id"].str : "(NULL)";
						item.id_in_game = product["name"] ? product["name"].str : "(NULL)";
						item.icon = product["icon"] ? product["icon"].str : "(NULL)";
						item.price = product["price"] ? product["price"].str : "(NULL)";
						item.gold = product["gold"] ? product["gold"].str : "(NULL)";
						m_response_data.pid_list.Add (item);
					}
				}
			}, CannotFindDataField);
		}

		public override void ProcessError (string ErrorMessage)
		{
		}

		#endregion 解析資料

		#region 資料填入
		/// <summary>
		/// Left empty because the catalogue is written straight into m_response_data in
		/// ProcessJSON.
		/// </summary>
		protected override void PutDataIn (string field_name, string field_data)
		{
			
		}

		#endregion 資料填入
	}
}
