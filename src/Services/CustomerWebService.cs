/*
 * Loads the details of one bar. GetCustInfoAsync logs the request, gets the device position (or
 * fixed coordinates if the request throws), posts it with CustomerID to /bar/getbar and
 * deserializes a CustomerInfo. CustomerID must be set before the call, because it is read while
 * the body is built.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;

using Newtonsoft.Json;
using TelveLix.Models;
using TelveLix.GlobalResources;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace TelveLix.Services
{
	public class CustomerWebService
    {
		public CustomerWebService()
		{
		}

		/// <summary>
		/// Typed object; its string form is placed between quotes as the JSON ID, so a numeric ID
		/// such as 42 is sent as "42".
		/// </summary>
		public object CustomerID { get; set; }

		/// <summary>
		/// Returns null if geolocation is unavailable or disabled. Otherwise the body is read
		/// whatever the status code is, and an empty body gives a new CustomerInfo with a null Bar.
		/// </summary>
		public async Task<CustomerInfo> GetCustInfoAsync()
		{
			GASConnect.Track_App_Event(GAEventCategory.CustomerDetail, "Loading customer details: " + CustomerID);
			IGeolocator locator = CrossGeolocator.Current;
			if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
			{
				return null;
			}

			locator.DesiredAccuracy = 100;
			Position pos = null;

			try
			{
				pos = await locator.GetPositionAsync(new TimeSpan(0, 0, 10));
			}
			catch (Exception ex)
			{
				GASConnect.Track_App_Exception("ERROR GETTING LOCATION: " + ex.Message, false);
				pos = new Position();
				pos.Latitude = 41.830631;
				pos.Longitude = -87.750344;
			}


			var client = new HttpClient();
			client.BaseAddress = new Uri(ServiceSettings.DistributorURL);
			var content = new StringContent("{ \"locationInformation\":{ \"Latitude\":" + pos.Latitude.ToString(CultureInfo.InvariantCulture) + ",\"Longitude\":" + pos.Longitude.ToString(CultureInfo.InvariantCulture) + "},\"ID\":\"" + CustomerID + "\"}", Encoding.UTF8, "application/json");
			var response = await client.PostAsync(new System.Uri(ServiceSettings.DistributorURL + "/bar/getbar"), content);

			var json = response.Content.ReadAsStringAsync().Result;

			CustomerInfo result = new CustomerInfo();
			if (json != "")
			{
				result = JsonConvert.DeserializeObject<CustomerInfo>(json);
			}

			return result;
		}
    }
}
