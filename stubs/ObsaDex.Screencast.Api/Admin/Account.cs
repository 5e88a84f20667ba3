/*
 * Stand-in for the hosting service's client library, which can't be had here: the countries that
 * an account may name.
 */
using System.Collections.Generic;

namespace ObsaDex.Screencast.Api.Admin.Account
{
	public class Country
	{
		public string Name;
	}

	public static class Account
	{
		private static readonly string[] CountryNames =
			{ "Australia", "Canada", "France", "Germany", "Japan", "United Kingdom", "United States" };

		public static IList<Country> GetCountryList( string authCode )
		{
			List<Country> countries = new List<Country>();
			foreach( string name in CountryNames )
			{
				countries.Add( new Country { Name = name } );
			}
			return countries;
		}
	}
}
