/*
 * Turns numeric server error codes into text the user can read, in English or in Traditional
 * Chinese. The constructor fills one dictionary with a record for each code: a debug note, an
 * English message, a Chinese message and a hide flag. Callers pass a code and a language to
 * GetErrorStringByCode. An unregistered code falls back to the entry for code 0. A hidden entry
 * returns the literal "(NULL)" instead of either message. Registration ignores a code that is
 * already present, so the first registration of a code is the one that lasts.
 */
using System.Collections.Generic;

namespace WELNORO
{
    /// <summary>
    /// Inherits from Singleton over itself. The protected constructor means outside code cannot
    /// build it with new.
    /// </summary>
    public class ErrorCodeHelper : Singleton<ErrorCodeHelper>
    {
        /// <summary>
        /// Set only after Initial has returned inside the constructor, so a true value means the
        /// full table has been loaded.
        /// </summary>
        public bool bInit = false;
        /// <summary>
        /// Keyed by the numeric code. Each ServerResponseError value carries the same code again
        /// along with its debug, en, tw and hide fields. Entries are only ever added, never
        /// replaced or removed.
        /// </summary>
        public Dictionary<int, ServerResponseError> ErrMap = new Dictionary<int, ServerResponseError>();

        /// <summary>
        /// Loads the whole table when the instance is built, so lookups work straight after
        /// construction with no separate setup call.
        /// </summary>
        protected ErrorCodeHelper()
        {
            // Must run before bInit is set. GetErrorStringByCode depends on code 0 being present
            // once loading is done.
            Initial();
            bInit = true;
        }

        /// <summary>
        /// Registers every known code. The calls are grouped by numeric range: negative codes for
        /// connection failures, then codes in the hundreds and the 1000s, then 10000s, 14000s,
        /// 20000s, 30000s and so on. Calling this method again adds nothing, because
        /// SetErrorStringByCode skips keys that already exist.
        /// </summary>
        public void Initial()
        {
            // The two negative codes are used for connection failure and timeout.
            SetErrorStringByCode( -2, "連線錯誤！",                  	"Connection Error!",                    "連線錯誤！", false);			
            SetErrorStringByCode( -1, "連線逾時！",                  	"Connection Timeout!",                  "連線逾時！", false);			
            // Code 0 is the fallback entry. Every lookup of an unknown code resolves to it, so it
            // must stay registered, or GetErrorStringByCode will throw KeyNotFoundException for
            // unknown codes.
            SetErrorStringByCode(  0, "找不到錯誤代碼！",            	"Unknown Error!",    		            "發生未知的錯誤！", false);		

            // Several server and database codes share one generic user-facing message in each
            // language. Only the debug column tells them apart.
            SetErrorStringByCode(100, "資料庫無法連線！",            	"System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(101, "資料庫操作錯誤！",            	"System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(999, "異常錯誤！",                    "System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(1001, "mysql stored procedure 出錯",    "System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(1002, "資料庫處理錯誤 insert select update ... etc",    "System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(1003, "資料庫查詢(select)錯誤",    "System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(1004, "資料庫統計錯誤(count)錯誤",    "System Error! Please contact customer service.",   "系統錯誤！請聯絡客服人員。", false);		

            //## 傳輸類
            SetErrorStringByCode(10001, "驗證錯誤！",                 "Key Error!",                							    "傳輸錯誤！請聯絡客服人員。", false);		
            // The 10000 range shares a single Chinese transport-error message. The English text
            // differs per code.
            SetErrorStringByCode(10002, "參數錯誤！遺失參數。",      	"Parameter Error! Lost parameter.",              "傳輸錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(10005, "簽章檢驗錯誤！",          		"Signature Check Error!",                        "傳輸錯誤！請聯絡客服人員。", false);		
            
            //## 版本類
            SetErrorStringByCode(14001, "遊戲版本資料取得錯誤。",     	"game version error! Please contact customer service.",                    "版本錯誤！請聯絡客服人員。", false);		
            // The 14000 range covers game version and SDK version checks.
            SetErrorStringByCode(14010, "遊戲版本檢查格式設定錯誤。",  	"game version error! Please contact customer service.",                    "版本錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(14020, "遊戲版本檢查資料錯誤。",     	"game version error! Please contact customer service.",                    "版本錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(14101, "SDK版本資料取得錯誤。",       	"sdk version error! Please contact customer service.",                     "版本錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(14110, "SDK版本檢查資料錯誤。",       	"sdk version error! Please contact customer service.",                     "版本錯誤！請聯絡客服人員。", false);		
                
            //## 帳號類	
            SetErrorStringByCode(20001, "登入錯誤！帳號驗證失敗。",    	"Fast Login Failed! Account authorization failed.",     "登入失敗！", false);		
            // Codes 20002 and 20010 hold identical text in all three columns. They are still
            // distinct keys, so both resolve.
            SetErrorStringByCode(20002, "帳號凍結！請聯絡客服人員。",  	"Account Freeze! Please contact customer service.",     "帳號凍結！請聯絡客服人員。", false);		
            SetErrorStringByCode(20010, "帳號凍結！請聯絡客服人員。",  	"Account Freeze! Please contact customer service.",     "帳號凍結！請聯絡客服人員。", false);		
            SetErrorStringByCode(20100, "註冊失敗！信箱已存在。",	    	"Email Already Exist!",    		                        "註冊失敗！", false);		
            
            // The 30000 range covers email login, binding and password reset. Several codes in it
            // map to the same Chinese message.
            SetErrorStringByCode(30001, "信箱登入失敗！資料驗證錯誤。",	"Email Login Failed!",    		                        "信箱登入失敗！", false);		
            SetErrorStringByCode(30002, "信箱凍結！請聯絡客服人員。",  	"Email Freeze!",    		                                "信箱凍結！請聯絡客服人員。", false);		
            SetErrorStringByCode(30010, "信箱不允許操作！",	           	"Bind Email Failed!",    		                        "信箱綁定失敗！", false);		
            SetErrorStringByCode(30100, "信箱綁定失敗！ID 不存在。",    	"Bind Email Failed! Fast ID did not exist.",          	"信箱綁定失敗！", false);		
            SetErrorStringByCode(30101, "信箱綁定失敗！簽章錯誤。",	    "Bind Email Failed! Signature error.", 		            "信箱綁定失敗！", false);		
            SetErrorStringByCode(30102, "信箱已被綁定！",	            	"Email has been bind!",     		                    "信箱已被綁定！", false);		
            SetErrorStringByCode(30103, "快速登入帳號已綁定！",	        "Account has been bind!",                              "帳號已被綁定！", false);		
            SetErrorStringByCode(30201, "信箱不存在！",	                "Email did not Exist!",                          "信箱不存在！", false);		
            SetErrorStringByCode(30202, "發送信件失敗！",	        		"Send Email Failed!",                            "信箱不存在！", false);		
            SetErrorStringByCode(30301, "信箱沒有申請忘記密碼！",	        "Email No Reset Request!",                         "信箱綁定失敗！", false);		
            SetErrorStringByCode(30302, "KEY 已被使用！",	  			"Reset Key Be Used!",                            "資料錯誤！", false);		
            SetErrorStringByCode(30303, "KEY 輸入錯誤！",	  			"Reset Key Check Failed!",                         "資料錯誤！", false);		
            SetErrorStringByCode(30304, "系統錯誤！請聯絡客服人員。",    	"System Error! Please contact customer service.",    "系統錯誤！請聯絡客服人員。", false);		
            SetErrorStringByCode(30401, "帳號不存在，或密碼錯誤！",       	"Cannot change email password!",                     "帳號不存在，或密碼錯誤！", false);		
            SetErrorStringByCode(30501, "信箱不存在！",                	"Email does not exist!",                     "信箱不存在！", false);		
            SetErrorStringByCode(30502, "遊戲名稱錯誤！",               "Getting game name error!",                     "資料錯誤！", false);		
            SetErrorStringByCode(30503, "郵件寄送失敗！",              	"Sending email error!",                     "信箱不存在！", false);		
            SetErrorStringByCode(30504, "信箱密碼重設失敗！",               	"Password reset procedure was not requested for this email!",          "信箱密碼重設失敗！", false);		
            SetErrorStringByCode(30505, "KEY 已被使用！",                	"Reset key was already used!",                     "資料錯誤！", false);		
            SetErrorStringByCode(30506, "錯誤的 KEY！",                	"Wrong reset key!",                     "資料錯誤！", false);		
            SetErrorStringByCode(30507, "信箱不存在！",                	"Email does not exist!",                     "信箱不存在！", false);		
            SetErrorStringByCode(30508, "請填寫所有欄位！",               "Please, fill all fields",               "請填寫所有欄位！", false);		
            SetErrorStringByCode(30509, "輸入的密碼不相符！",            "Entered passwords mismatch!",               "帳號或密碼錯誤！", false);		

            // The 40000 range covers password confirmation and reset messages.
            SetErrorStringByCode(40001, "請檢查二次密碼是否相同。",         "Please confirm your password!",             "請檢查二次密碼是否相同。", false);		
            SetErrorStringByCode(40002, "重設密碼失敗！請重新嘗試。",       "Failed to reset the password! Please retry.",          "重設密碼失敗！請重新嘗試。", false);		
            SetErrorStringByCode(40003, "請輸入有效的信箱。",             	"Please enter a valid email.",             "請輸入有效的信箱。", false);		
				
            // The 50000 range covers third-party account flows: Facebook in 50001 to 50305, email
            // binding in 50401 to 50403, and Google in 50501 to 50610.
            SetErrorStringByCode(50001, "臉書帳號已註冊！",	 					    "Facebook account is registered",			"臉書註冊失敗！", false);		
            
            SetErrorStringByCode(50101, "臉書登入失敗！請重新嘗試。",	 				"Facebook login failed! Please retry",	"臉書登入失敗！", false);		
            SetErrorStringByCode(50102, "臉書帳號已凍結！請聯絡GM。",	 			    "Facebook account suspended! Please contact the GM",	"臉書帳號已凍結！請聯絡GM。", false);		
            SetErrorStringByCode(50110, "未知的臉書帳號狀態！",	 					    "Unknown Facebook account status",			"臉書登入失敗！", false);		
            
            SetErrorStringByCode(50201, "臉書登入失敗！",	               "Facebook login failed",                  "臉書登入失敗！", false);      
            SetErrorStringByCode(50202, "臉書已凍結！請聯絡GM。",          "Facebook suspended! Please contact the GM",      "臉書已凍結！請聯絡GM。", false);      
            SetErrorStringByCode(50210, "臉書登入失敗！",                "Facebook login failed",      "臉書登入失敗！", false);      
            
            SetErrorStringByCode(50301, "臉書綁定失敗！",                "Facebook binding failed",                "臉書綁定失敗！", false);      
            SetErrorStringByCode(50302, "臉書綁定失敗！",                 "Facebook binding failed",                   "臉書綁定失敗！", false);      
            SetErrorStringByCode(50303, "臉書帳號已綁定！",                 "Facebook account already bonded to another account",                   "臉書綁定失敗！", false);      
            SetErrorStringByCode(50304, "ID已被臉書帳號綁定！",                 "Quick Start ID already bonded to another Facebook account",                   "臉書綁定失敗！", false);      
            SetErrorStringByCode(50305, "臉書綁定失敗！",                 "Facebook binding failed",                   "臉書綁定失敗！", false);      
            
            SetErrorStringByCode(50401, "信箱綁定失敗！",                 "Email binding failed",                   "信箱綁定失敗！", false);      
            SetErrorStringByCode(50402, "信箱已被使用！",                 "Email already used",                    "信箱已被使用！", false);      
            SetErrorStringByCode(50403, "信箱綁定失敗！",                 "Email binding failed",                    "信箱綁定失敗！", false);      

            SetErrorStringByCode(50501, "Google帳號已被註冊！",          "Google account is registered",                "Google註冊失敗！", false);      
            SetErrorStringByCode(50502, "Google綁定失敗！",              "Google binding failed",                    "Google綁定失敗！", false);   
            SetErrorStringByCode(50503, "Google帳號已被綁定！",              "Google account already bonded to another account",                    "Google綁定失敗！", false);   
            SetErrorStringByCode(50504, "ID已被Google帳號綁定！",              "Quick Start ID already bonded to another Google account",                    "Google綁定失敗！", false);   
            SetErrorStringByCode(50505, "Google綁定失敗！",              "Google binding failed",                    "Google綁定失敗！", false);   
                    
            SetErrorStringByCode(50601, "Google登入失敗！",              "Login failed!",                            "Google登入失敗！", false);      
            SetErrorStringByCode(50602, "帳號已凍結！請聯絡GM。",            "Account suspended! Please contact the GM!",              "帳號已凍結！請聯絡GM。", false);      
            SetErrorStringByCode(50610, "帳號已凍結！請聯絡GM。",            "Account suspended! Please contact the GM!",              "帳號已凍結！請聯絡GM。", false);      

            //## 支付類 
            SetErrorStringByCode(60100, "無法取得商品列表！",					"No product id list!",    		                "交易資料錯誤！", false);		
            // The 60000 range covers payment and transaction codes.
            SetErrorStringByCode(60105, "交易已完成！",						"Transaction completed!",    		               "交易已完成！", false);		
            SetErrorStringByCode(60110, "找不到遊戲名稱！",					"Game not found!",    		          "交易資料錯誤！", false);		
            SetErrorStringByCode(60120, "交易失敗！",							"Transaction failed!",    		         "交易失敗！", false);		
            SetErrorStringByCode(60130, "交易資料錯誤！",						"Error in transaction data!",    		                 "交易資料錯誤！", false);		
            SetErrorStringByCode(60131, "MyCard錯誤！回應異常",				"MyCard error!",    		                 "MyCard錯誤！", false);		
            SetErrorStringByCode(60132, "MyCard錯誤！回應異常",				"MyCard error!",    		                 "MyCard錯誤！", false);		
            SetErrorStringByCode(60140, "找不到產品項目！",					"No product_id found!",    		                 "交易資料錯誤！", false);		
            SetErrorStringByCode(60150, "交易失敗！因為 Transmission Errors。",		"Transaction failed due to transmission errors!",    		                 "交易失敗！", false);		
            SetErrorStringByCode(60160, "未知的付費模式！",					"Unknown pay method!",    		       "交易失敗！", false);		
            SetErrorStringByCode(60161, "MyCard交易失敗！沒有auth_code",		"MyCard transaction failed!",    		      "MyCard交易失敗！", false);		
            SetErrorStringByCode(60162, "MyCard交易失敗！沒有向 Mycard 請求資料",		"MyCard transaction failed!",    		"MyCard交易失敗！", false);		
            SetErrorStringByCode(60163, "MyCard交易失敗！沒有交易成功資料",		"MyCard transaction failed!",    		                   "MyCard交易失敗！", false);		
            SetErrorStringByCode(60170, "無法取得商品列表！",					"No product id list!",    		               "交易資料錯誤！", false);	
            // With hide set to true, GetErrorStringByCode(60180) returns "(NULL)" no matter which
            // language is asked for. The same applies to 61100.
            SetErrorStringByCode(60180, "日誌檔產生失敗！",					    "Log creating fail!",    		               "發生錯誤！", true);	
            SetErrorStringByCode(61100, "日誌檔產生失敗！",					    "Log creating fail!",    		               "發生錯誤！", true);	

            // The 62000 range covers further MyCard transaction codes.
            SetErrorStringByCode(62100, "Mycard 交易錯誤（os_sys）！",			"No product id list!",    		                 "MyCard錯誤！", false);	
            SetErrorStringByCode(62110, "Mycard 商品編號不存在！",			    "No product id list!",    		                 "MyCard錯誤！", false);	
            SetErrorStringByCode(62120, "交易區域錯誤！",						"Transaction failed!",    		                            "MyCard交易失敗！", false);	
            SetErrorStringByCode(62130, "Mycard 回應錯誤！",					"Transaction failed!",    		                            "MyCard交易失敗！", false);	
            // Every entry from 70002 through 81000 is registered with hide true, so each of these
            // codes yields "(NULL)" to callers.
            SetErrorStringByCode(70002, "取得玩家錯誤！",						"Getting player error!",    		                 "測試中！", true);	

            SetErrorStringByCode(70003, "Paypal 交易失敗！",					"Paypal transaction failed!",    		             "測試中！", true);	

            SetErrorStringByCode(80001, "廣告不存在！",						    "Ad does not exist!",    		                 "測試中！", true);	
            SetErrorStringByCode(80002, "取得頻道錯誤！",						"Error getting channels!",    		                 "測試中！", true);	
            SetErrorStringByCode(80003, "取得項目錯誤！",						"Error getting items!",    		                 "測試中！", true);	
            SetErrorStringByCode(81000, "登入錯誤！",						    "Prelogin Be Registed!",    		                 "測試中！", true);	


        }

        /// <summary>
        /// Registers only the three base codes: -2, -1 and 0. After the constructor has run, these
        /// keys already exist, so each call here returns early and changes nothing.
        /// </summary>
        public void InitialEx()
        {
            SetErrorStringByCode(-2, "連線錯誤！", "Connection Error!", "連線錯誤！", false);
            SetErrorStringByCode(-1, "連線逾時！", "Connection Timeout!", "連線逾時！", false);
            SetErrorStringByCode(0, "找不到錯誤代碼！", "Unknown Error!", "發生未知的錯誤！", false);
        }

        /// <summary>
        /// The hide flag is stored as given and checked later, at lookup time. The debug string is
        /// stored but never returned by the lookup methods here.
        /// </summary>
        public void SetErrorStringByCode(int errorCode, string debug, string en, string tw, bool hide)
        {
            // A duplicate code is silently ignored. The first registration wins, and a later call
            // with different text has no effect.
            bool ekey = ErrMap.ContainsKey(errorCode);
            if (ekey)
            {
                return;
            }

            // Builds a new record for each call, so no two dictionary entries share an object.
            var obj = new ServerResponseError();
            obj.code = errorCode;
            obj.debug = debug;
            obj.en = en;
            obj.tw = tw;
            obj.hide = hide;
            // The ContainsKey check above guarantees that this Add never throws for a duplicate
            // key.
            ErrMap.Add(errorCode, obj);
        }

        /// <summary>
        /// Uses kTW as the default language. For example, GetErrorStringByCode(20100) returns the
        /// tw text of 20100.
        /// </summary>
        public string GetErrorStringByCode(int errorCode)
        {
            return GetErrorStringByCode(errorCode, eErrorCodeLanguage.kTW);
        }

        /// <summary>
        /// Resolves the code to a record, applies the hide rule, and only then picks the language
        /// column.
        /// </summary>
        public string GetErrorStringByCode(int errorCode, eErrorCodeLanguage areaCode)
        {
            ServerResponseError obj = new ServerResponseError();

            // Unknown codes fall back to ErrMap[0]. For example, 12345 is not registered, so it
            // resolves to the code 0 record, and with kTW the result is that record's tw text.
            if (!ErrMap.ContainsKey(errorCode))
            {
                obj = ErrMap[0];
            }
            else
            {
                obj = ErrMap[errorCode];
            }

            // The hide check comes before language selection, so a hidden code returns "(NULL)" in
            // every language.
            if (obj.hide == true)
            {
                return "(NULL)";
            }

            // Only kEN and kTW are named cases.
            switch (areaCode)
            {
                case eErrorCodeLanguage.kEN:
                    return obj.en;
                case eErrorCodeLanguage.kTW:
                    return obj.tw;
                // Any other value, such as an integer cast to this enum, gets English.
                default:
                    return obj.en;
            }

        }

        /// <summary>
        /// Language selector for GetErrorStringByCode. The underlying values are used only as
        /// switch labels here.
        /// </summary>
        public enum eErrorCodeLanguage
        {
            kTW = 886,
            kEN = 1,
        }
    }
}
