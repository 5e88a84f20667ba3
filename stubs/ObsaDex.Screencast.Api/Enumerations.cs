/*
 * Stand-in for the hosting service's client library, which can't be had here: the levels and
 * access settings that the engine names.
 */
namespace ObsaDex.Screencast.Api.Enumerations
{
	public enum PrivacyLevel
	{
		Public
	}

	public enum AccountAccessLevel
	{
		Plus
	}

	public enum AccountLevel
	{
		PlusTwelve
	}
}
