/*
 * Account creation contract whose parameters match Admin_User_Create and
 * Admin_Account_GetCountryList, without the levels and auth code.
 */
using System.Collections.Generic;
using ObsaDex.Screencast.Api.Admin.Account;

namespace ObsaDex.Jing.Engine
{
    public interface ICreateAccountTarget : ICustomAccountSettingsTarget
    {
        bool CreateAccount(string userName, string email, string country, string password);
        IList<Country> GetCountryList();
    }
}
