using System;
using System.Security.Cryptography;
using System.Text;

namespace Utils
{
	public static class text
	{
		/// <summary>
		/// Stored form of a user password: Base64 of the SHA-256 of its UTF-8 bytes.
		/// </summary>
		public static string EncodeUserPasswordBase64 ( string password)
		{
			using ( SHA256 sha = SHA256.Create ())
				return Convert.ToBase64String ( sha.ComputeHash ( Encoding.UTF8.GetBytes ( password)));
		}
	}
}
