/*
 * Stand-in for the maker's REST library, which no registry serves here: a provider names the
 * address of a REST service.
 */
namespace ObsaDex.Net.Rest
{
	public interface IRestApiUrlProvider
	{
		string ProvideUrl();
	}
}
