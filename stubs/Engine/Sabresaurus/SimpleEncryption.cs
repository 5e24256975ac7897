// Stand-in for Sabresaurus' SimpleEncryption.EncryptString: a one-way SHA-256 digest in Base64.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Sabresaurus.PlayerPrefsExtensions
{
	public static class SimpleEncryption
	{
		public static string EncryptString(string sourceString)
		{
			return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(sourceString)));
		}
	}
}
