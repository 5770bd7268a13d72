// Stand-in for the phone's keychain (the Xamarin.Auth package, not served here): the accounts of
// each service are kept in a JSON file in the folder named by the TELVELIX_KEYCHAIN setting (by
// default a folder under the user's local application data), so they outlive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public class Account
    {
        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class AccountStore
    {
        public static AccountStore Create()
        {
            return new AccountStore();
        }

        static string FileFor(string serviceId)
        {
            var folder = Environment.GetEnvironmentVariable("TELVELIX_KEYCHAIN");
            if (string.IsNullOrWhiteSpace(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TelveLix", "keychain");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, serviceId + ".json");
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            var file = FileFor(serviceId);
            return File.Exists(file) ? JsonConvert.DeserializeObject<List<Account>>(File.ReadAllText(file)) : new List<Account>();
        }

        public void Save(Account account, string serviceId)
        {
            Keep(FindAccountsForService(serviceId).Where(a => a.Username != account.Username).Append(account), serviceId);
        }

        public void Delete(Account account, string serviceId)
        {
            Keep(FindAccountsForService(serviceId).Where(a => a.Username != account.Username), serviceId);
        }

        void Keep(IEnumerable<Account> accounts, string serviceId)
        {
            File.WriteAllText(FileFor(serviceId), JsonConvert.SerializeObject(accounts.ToList()));
        }
    }
}
