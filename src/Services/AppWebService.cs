/*
 * Fetches the current app version record, with per-platform install links, from the distributor
 * service.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TelveLix.Models;
using Newtonsoft.Json;

namespace TelveLix.Services
{
    public class AppWebService
    {
        static string AppServiceURL => ServiceSettings.DistributorURL;

        public AppWebService()
		{
		}

		/// <summary>
		/// GETs {DistributorURL}/App/CurrentVersion. The body is read whatever the status code is,
		/// and an empty body returns null instead of a Models.App.
		/// </summary>
		public async Task<Models.App> GetCurrentVersion()
		{
			var client = new HttpClient { BaseAddress = new Uri(AppServiceURL) };
			var response = await client.GetAsync(String.Format("{0}/App/CurrentVersion", AppServiceURL));

			var json = response.Content.ReadAsStringAsync().Result;

			Models.App result = null;
			if (json != "")
			{
				result = JsonConvert.DeserializeObject<Models.App>(json);
			}

			return result;
		}
	}
}
