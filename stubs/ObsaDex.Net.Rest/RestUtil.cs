/*
 * Stand-in for the maker's REST library, which no registry serves here: the services encode each
 * value in their answers with URL encoding, and DecodeString reverses it.
 */
using System.Net;

namespace ObsaDex.Net.Rest
{
	public static class RestUtil
	{
		public static string DecodeString( string value )
		{
			return WebUtility.UrlDecode( value );
		}
	}
}
