/*
 * Serializable data holders for email binding. The request carries the account id, signature,
 * email and password that EmailBind sends. The response receives the parsed email_id, sign and
 * uid. Each copy constructor copies every field and needs a non-null argument.
 */
using System;
using UnityEngine;

namespace WELNORO 
{
    // EmailBind

    [System.Serializable]
    public class EmailBindRequestData
    {
        public string fast_id;
        public string fast_sign;
        public string email;
        public string password;

        public EmailBindRequestData()
        {

        }

        public EmailBindRequestData(EmailBindRequestData in_data)
        {
            this.fast_id   = in_data.fast_id;
            this.fast_sign = in_data.fast_sign;
            this.email     = in_data.email;
            this.password  = in_data.password;
        }
    }

    [System.Serializable]
    public class EmailBindResponseData
    {
        public string email_id;
        public string email_sign;
        public string uid;

        public EmailBindResponseData()
        {

        }

        public EmailBindResponseData(EmailBindResponseData in_data)
        {
            email_id  =  in_data.email_id;
            email_sign = in_data.email_sign;
            uid = in_data.uid;
        }
    }
}
