using System;
using System.Text;
using System.Threading.Tasks;
using TelveLix.Models;
using System.Net.Http;
using Newtonsoft.Json;

namespace TelveLix.Services
{
    public class LoginService
    {
		private static String TMTServiceURL => ServiceSettings.TMTServiceURL;

        public LoginService()
        {
        }

        /// <summary>
        /// Posts the credentials to the TMT service and returns its answer; an empty body reports an
        /// invalid login with an empty message.
        /// </summary>
        public async Task<LoginResponse> LoginUser(String username, String password)
        {
			var client = new HttpClient();
			var content = new StringContent("{ \"username\":" + JsonConvert.ToString(username) + ",\"password\":" + JsonConvert.ToString(password) + "}", Encoding.UTF8, "application/json");
			var response = await client.PostAsync(new System.Uri(TMTServiceURL), content);

			var json = await response.Content.ReadAsStringAsync();
			if (json != "")
			{
				return JsonConvert.DeserializeObject<LoginResponse>(json);
			}

			return new LoginResponse() { IsValid = false, Message = "" };
        }
    }
}
