/*
 * Builds RestCall objects. UpdateChecker disposes each one in a using block.
 */
using ObsaDex.Net.Rest;

namespace ObsaDex.Jing.Engine
{
	public interface IRestApiProvider
	{
		RestCall CreateRestCall( RestCall.RestCallType type, IRestApiUrlProvider urlProvider );
	}
}
