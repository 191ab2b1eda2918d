using UnityEngine;

namespace WELNORO
{
    #region Request Data

    /*
	 	See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
    [System.Serializable]
    public class FBLoginRequestData
    {
        public string facebook_id;   //綁定後的FBUID。

        public FBLoginRequestData()
        {

        }

        /// <summary>
        /// Copies the one field. A null in_data throws.
        /// </summary>
        public FBLoginRequestData(FBLoginRequestData in_data)
        {
            facebook_id = in_data.facebook_id;
        }
    }

    #endregion

    #region Response Data

    /*
		See SDK comment rules. Response data must follow spec. Optional field from sdk can be put in
	 */
    [System.Serializable]
	public class FBLoginResponseData
	{
		public string fb_id;    //FB登入後轉換成該遊戲商的保留帳號。
		public string fb_sign;  //FB登入後轉換成該遊戲商的保留碼。
		public string uid;      //綁定後的FBUID。

		public FBLoginResponseData()
		{

		}

		/// <summary>
		/// Copies all three fields. A null in_data throws.
		/// </summary>
		public FBLoginResponseData(FBLoginResponseData in_data)
		{
            fb_id = in_data.fb_id;
            fb_sign = in_data.fb_sign;
            uid = in_data.uid;
        }
	}

	#endregion
}
