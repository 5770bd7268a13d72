using System;
using System.Threading.Tasks;
using TelveLix.Models;
using System.Net.Http;
using Newtonsoft.Json;

namespace TelveLix.Services
{
    public class LoginService
    {
		private const String TMTServiceURL = "https://apps-shared.distributor.example/tmt";

        public LoginService()
        {
        }

        /// <summary>
        /// Always reports an invalid login with an empty message, never calling the service.
        /// </summary>
        public async Task<LoginResponse> LoginUser(String username, String password)
        {
			return new LoginResponse() { IsValid = false, Message = "" };
        }
    }
}
