/*
 * Queries the distributor service for bars and brands near a location. Each method builds a JSON
 * body by hand, POSTs it to an endpoint under ServiceSettings.DistributorURL and deserializes the
 * reply with Json.NET. The coordinate overload of GetBarsAsync uses the caller's position. The
 * other methods first ask the Geolocator plugin for the device position and return null when
 * geolocation is unavailable or disabled. If the position request throws, the term search returns
 * null, while the brand methods fall back to a fixed coordinate pair and still query.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using TelveLix.Models;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using Newtonsoft.Json;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace TelveLix.Services
{
	public class BarsWebService
	{
        public BarsWebService()
        {
        }

        /// <summary>
        /// Returns the first page of bars around the given coordinates, with selectedCustomerType
        /// choosing the endpoint. The body is deserialized whatever the status code is. An empty
        /// body yields a new SearchResponse whose BarDistances is null.
        /// </summary>
        public async Task<SearchResponse> GetBarsAsync(String selectedCustomerType, double Latitude, double Longitude)
        {
            var client = new HttpClient();
            client.BaseAddress = new Uri(ServiceSettings.DistributorURL);
            // Coordinates are written in the invariant number format, so a comma decimal separator
            // in the phone's culture can't break the JSON. Only the first page is requested.
            var content = new StringContent("{ \"locationInformation\":{ \"Latitude\":" + Latitude.ToString(CultureInfo.InvariantCulture) + ",\"Longitude\":" + Longitude.ToString(CultureInfo.InvariantCulture) + "},\"pageCount\":1}", Encoding.UTF8, "application/json");

            // Default endpoint. It is kept when the type is null, blank or none of the four
            // recognised values.
            var ServiceURL = ServiceSettings.DistributorURL + "/bar/getbarsforlocation";
            if (!String.IsNullOrWhiteSpace(selectedCustomerType))
            {
                // Matching ignores case through ToUpper. For example, "Tenzing" becomes "TENZING"
                // and selects GetTenzingBarsForLocation, while "other" matches no case and keeps
                // the default.
                switch (selectedCustomerType.ToUpper())
                {
                    // ALL sets the same URL as the default.
                    case "ALL":
                        ServiceURL = ServiceSettings.DistributorURL + "/bar/getbarsforlocation";
                        break;
                    case "BLACKHAWKS":
                        ServiceURL = ServiceSettings.DistributorURL + "/bar/GetBlackhawkBarsForLocation";
                        break;
                    case "TENZING":
                        ServiceURL = ServiceSettings.DistributorURL + "/bar/GetTenzingBarsForLocation";
                        break;
                    case "NEW":
                        ServiceURL = ServiceSettings.DistributorURL + "/bar/GetNewAccountBarsForLocation";
                        break;
                }
            }

            // An absolute URI is passed, so it alone decides the target, not the BaseAddress set
            // above.
            var response = await client.PostAsync(new System.Uri(ServiceURL), content);

            var json = response.Content.ReadAsStringAsync().Result;

            SearchResponse result = new SearchResponse();
            if (json != "")
            {
                result = JsonConvert.DeserializeObject<SearchResponse>(json);
            }

            return result;
        }

		/// <summary>
		/// Free-text bar search near the device's current position. It returns null when
		/// geolocation is off or the position request throws; the error is reported through
		/// GASConnect. Any non-OK status gives an empty array, and an empty OK body gives null.
		/// </summary>
		public async Task<SearchTermResponse[]> GetBarsAsync(String term)
		{
			IGeolocator locator = CrossGeolocator.Current;
			if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
			{
				return null;
			}

			// Requests 100-metre accuracy, the same value every location-based call here uses.
			locator.DesiredAccuracy = 100;
			Position pos = null;

			try
			{
				// TimeSpan(0, 0, 10) is a ten-second limit. A timeout or other failure lands in
				// the catch below.
				pos = await locator.GetPositionAsync(new TimeSpan(0, 0, 10));
			}
			catch (Exception ex)
			{
				GASConnect.Track_App_Exception("ERROR GETTING LOCATION: " + ex.Message, false);
				return null;
			}


			var client = new HttpClient();
			client.BaseAddress = new Uri(ServiceSettings.DistributorURL);
			// JsonConvert.ToString quotes and escapes the term, so a quote or backslash in it stays
			// valid JSON.
			var content = new StringContent("{ \"locationInformation\":{ \"Latitude\":" + pos.Latitude.ToString(CultureInfo.InvariantCulture) + ",\"Longitude\":" + pos.Longitude.ToString(CultureInfo.InvariantCulture) + "},\"term\":" + JsonConvert.ToString(term ?? "") + "}", Encoding.UTF8, "application/json");
			var response = await client.PostAsync(new System.Uri(ServiceSettings.DistributorURL + "/bar/SearchForBars"), content);

			// Only 200 counts as success. A 204 or a 500 both return an empty array rather than
			// null.
			if (response.StatusCode == HttpStatusCode.OK)
			{
				var json = response.Content.ReadAsStringAsync().Result;
				SearchTermResponse[] result = null;
				if (json != "")
				{
					result = JsonConvert.DeserializeObject<SearchTermResponse[]>(json);
				}

				return result;
			}
			else
			{
				return new SearchTermResponse[0];
			}
		}

        /// <summary>
        /// Bars carrying the given brand, with brandID written as a bare JSON number. It returns
        /// null when geolocation is unavailable or disabled. A non-OK status or an empty body gives
        /// a new, empty SearchResponse.
        /// </summary>
        public async Task<SearchResponse> GetBarsByBrandAsync(long brandID)
        {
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
                // Unlike the term search, a failed position request doesn't abort: the search goes
                // on from these fixed coordinates.
                pos = new Position();
                pos.Latitude = 41.830631;
                pos.Longitude = -87.750344;
            }


            var client = new HttpClient();
            client.BaseAddress = new Uri(ServiceSettings.DistributorURL);
            // pageCount is fixed at 1 here too, so only the first page comes back.
            var content = new StringContent("{ \"locationInformation\":{ \"Latitude\":" + pos.Latitude.ToString(CultureInfo.InvariantCulture) + ",\"Longitude\":" + pos.Longitude.ToString(CultureInfo.InvariantCulture) + "},\"pageCount\":1,\"brand\":" + brandID + "}", Encoding.UTF8, "application/json");
            var response = await client.PostAsync(new System.Uri(ServiceSettings.DistributorURL + "/bar/GetBarsByBrand"), content);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                var json = response.Content.ReadAsStringAsync().Result;
                SearchResponse result = new SearchResponse();
                if (json != "")
                {
                    result = JsonConvert.DeserializeObject<SearchResponse>(json);
                }

                return result;
            }
            else
            {
                return new SearchResponse();
            }
        }

		/// <summary>
		/// Brand suggestions for a term near the current position. Unlike the term search, a failed
		/// position request falls back to fixed coordinates instead of returning null. A non-OK
		/// status gives an empty array, and an empty OK body gives null.
		/// </summary>
		public async Task<BrandAutocomplete[]> GetBrandAutocompleteAsync(string searchTerm)
		{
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
			// The search term is quoted and escaped into the JSON string.
			var content = new StringContent("{ \"locationInformation\":{ \"Latitude\":" + pos.Latitude.ToString(CultureInfo.InvariantCulture) + ",\"Longitude\":" + pos.Longitude.ToString(CultureInfo.InvariantCulture) + "},\"term\":" + JsonConvert.ToString(searchTerm ?? "") + "}", Encoding.UTF8, "application/json");
			var response = await client.PostAsync(new System.Uri(ServiceSettings.DistributorURL + "/bar/GetBrandsWithLocation"), content);

			if (response.StatusCode == HttpStatusCode.OK)
			{
				var json = response.Content.ReadAsStringAsync().Result;
				BrandAutocomplete[] result = null;
				if (json != "")
				{
					result = JsonConvert.DeserializeObject<BrandAutocomplete[]>(json);
				}

				return result;
			}
			else
			{
				return new BrandAutocomplete[0];
			}
		}
	}
}
