using System;
using System.Linq;

using Xamarin.Auth;


namespace TelveLix.GlobalResources
{
    /// <summary>
    /// Same store logic as the shared Credentials, under the same service name, so both read the
    /// same entries.
    /// </summary>
    public class Credentials
    {
        static String AppName = "WhatsOnTap";

        public static void SaveCredentials(string userName, string password)
        {
            try
            {
                // Blank input and store exceptions are dropped without notice.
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
                return (account != null) ? account.Username : null;
            }
        }

        public static string Password
        {
            get
            {
                var account = AccountStore.Create().FindAccountsForService(AppName).FirstOrDefault();
				// Throws if the stored account lacks a Password property.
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
