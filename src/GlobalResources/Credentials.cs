/*
 * Keeps one login in the platform account store through Xamarin.Auth, filed under the AppName
 * service. SaveCredentials writes the username and password. The UserName and Password properties
 * read back the first account stored for that service, and DeleteCredentials removes that account.
 * Each access opens a new AccountStore.
 */
using System;
using System.Linq;

using Xamarin.Auth;

namespace TelveLix.GlobalResources
{
    public class Credentials
    {
        static String AppName = "WhatsOnTap";

        public static void SaveCredentials(string userName, string password)
        {
            try
            {
                // A blank username or password skips the save and leaves any stored account as it
                // was. Exceptions from the store are caught and not rethrown.
                if (!string.IsNullOrWhiteSpace(userName) && !string.IsNullOrWhiteSpace(password))
                {
                    Account account = new Account { Username = userName };
                    account.Properties.Add("Password", password);
                    AccountStore.Create().Save(account, AppName);
                }
            }
            catch (Exception Ex)
            {
            }
        }
        
        public static string UserName
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(AppName).FirstOrDefault();
                // Null when no account has been saved for the service.
                return (account != null) ? account.Username : null;
            }
        }

        public static string Password
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(AppName).FirstOrDefault();
				return (account != null) ? account.Properties["Password"] : null;
            }
        }

        public static void DeleteCredentials()
        {
            var account = AccountStore.Create().FindAccountsForService(AppName).FirstOrDefault();
            if (account != null)
            {
                AccountStore.Create().Delete(account, AppName);
            }             
        }
    }
}
