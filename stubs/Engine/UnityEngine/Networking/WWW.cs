// Stand-in for Unity's old WWW class: only its URL escaping is used.
using System.Text;
using System.Web;

namespace UnityEngine
{
	public class WWW
	{
		/// <summary>Escapes a string for a URL: spaces become '+', reserved and non-ASCII characters %xx (UTF-8).</summary>
		public static string EscapeURL(string s) => EscapeURL(s, Encoding.UTF8);
		public static string EscapeURL(string s, Encoding e) => s == null ? null : HttpUtility.UrlEncode(s, e);
	}
}
