/*
 * Holds the email and password that EmailLogin sends and the email_id, email_sign and uid it reads
 * back; each class has an empty constructor and a copy constructor that copies every field.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

namespace WELNORO {
	// ================================================
	// Request And Response class
	//
	[System.Serializable ()]
	public class EmailLoginRequestData {
		public string email;
		/// <summary>
		/// Kept as plain text; EmailLogin escapes it in the query string but puts it into the
		/// dictionary as it is.
		/// </summary>
		public string password;
		//
		public EmailLoginRequestData (){
		}
		/// <summary>
		/// A null in_data throws NullReferenceException.
		/// </summary>
		public EmailLoginRequestData (EmailLoginRequestData in_data){
			this.email = in_data.email;
			this.password = in_data.password;
		}
	}
	//
	[System.Serializable ()]
	public class EmailLoginResponseData {
		public string email_id;
		public string email_sign;
		public string uid;
		//
		public EmailLoginResponseData (){
		}
		public EmailLoginResponseData (EmailLoginResponseData in_data){
			this.email_id = in_data.email_id;
			this.email_sign = in_data.email_sign;
			this.uid = in_data.uid;
		}
	}
}
