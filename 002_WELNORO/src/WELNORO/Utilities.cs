using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace WELNORO
{
	/// <summary>
	/// String helpers of the SDK.
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// MD5 of the UTF-8 bytes of str, as 32 lower-case hex digits.
		/// </summary>
		public static string Md5Sum(string str)
		{
			byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(str));

			StringBuilder sb = new StringBuilder(32);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// The version number out of Unity's OS description, e.g. "4.1.2" from
		/// "Android OS 4.1.2 / API-16 (JZO54K/1288321)". Empty when it holds none.
		/// </summary>
		public static string ParseSystemNumber(string operating_system)
		{
			Match match = Regex.Match(operating_system, @"\d+(\.\d+)*");
			return match.Success ? match.Value : string.Empty;
		}
	}
}
