/*
 * Sends the user's feedback text to the distributor service's /Feedback/Submit endpoint as JSON
 * and reports whether the post succeeded.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using System.Net;

using Newtonsoft.Json;


namespace TelveLix.Services
{
	public class FeedbackWebService
	{
		public FeedbackWebService()
		{
		}

		/// <summary>
		/// The text is quoted and escaped with JsonConvert.ToString. The result is true only for
		/// status 200, so 201 or 404 both give false. The response body is never read.
		/// </summary>
		public async Task<Boolean> Submit(String feedback)
		{
			var client = new HttpClient();
			client.BaseAddress = new Uri(ServiceSettings.DistributorURL);
			var content = new StringContent("{ \"feedback\":" + JsonConvert.ToString(feedback) + "}", Encoding.UTF8, "application/json");
			var response = await client.PostAsync(new System.Uri(ServiceSettings.DistributorURL + "/Feedback/Submit"), content);

			if (response.StatusCode == HttpStatusCode.OK)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
