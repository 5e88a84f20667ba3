/*
 * Gives the REST layer a plain RestCall for each request type and URL provider, so a different
 * IRestApiProvider can be injected to supply other RestCall objects.
 */
using ObsaDex.Net.Rest;

namespace ObsaDex.Jing.Engine
{
	/// <summary>
	/// Concrete implementation of IRestApiProvider, which provides
	/// a mechanism to replace the default RestCall implementation on
	/// the fly - relying on dependency injection
	/// </summary>
	public class RestApiProvider : IRestApiProvider
	{
		public RestCall CreateRestCall(RestCall.RestCallType type, IRestApiUrlProvider urlProvider)
		{
			return new RestCall(type, urlProvider);
		}
	}
}
