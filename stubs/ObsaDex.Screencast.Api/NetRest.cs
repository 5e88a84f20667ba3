/*
 * Stand-in for the hosting service's REST layer, which can't be had here: the settings that the
 * client keeps (the API address and the key pair), and the SHA-1 hash in which passwords travel.
 */
using System.Security.Cryptography;
using System.Text;
using ObsaDex.Net.Rest;

namespace ObsaDex.Screencast.Net.Rest
{
	public static class ApiUrl
	{
		public static IRestApiUrlProvider UrlProvider;
	}

	public static class RestCall
	{
		public static string ApiKey;
		public static string SecretKey;
	}

	public static class Cryptography
	{
		/// <summary>
		/// The SHA-1 of the text's UTF-8 bytes, as lower-case hex.
		/// </summary>
		public static string Sha1StringHash( string text )
		{
			using( SHA1 sha1 = SHA1.Create() )
			{
				StringBuilder hex = new StringBuilder();
				foreach( byte b in sha1.ComputeHash( Encoding.UTF8.GetBytes( text ) ) )
				{
					hex.Append( b.ToString( "x2" ) );
				}
				return hex.ToString();
			}
		}
	}
}
