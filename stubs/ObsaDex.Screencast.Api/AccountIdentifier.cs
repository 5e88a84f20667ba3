/*
 * Stand-in for the hosting service's client library, which can't be had here: names an account by
 * its e-mail address or by its user id.
 */
namespace ObsaDex.Screencast.Api
{
	public class AccountIdentifier
	{
		public enum IdentifierType
		{
			Email,
			UserId
		}

		public readonly string Identifier;
		public readonly IdentifierType Type;

		public AccountIdentifier( string identifier, IdentifierType type )
		{
			Identifier = identifier;
			Type = type;
		}
	}
}
