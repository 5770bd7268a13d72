// Stand-in for the distributor's web service (bars, brands, customers, feedback, the app's current
// version) and for the TMT sign-in, which can't be had here. It answers from data.json, shipped
// beside it, computing each answer from the request. Start it on this machine with
// dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace TelveLix.Server
{
    public static class DistributorServer
    {
        const double RadiusMiles = 5;
        const int MinimumTermLength = 4;

        public static List<string> Feedback { get; } = new List<string>();

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        public static WebApplication Build(string[] args)
        {
            var data = JsonNode.Parse(typeof(DistributorServer).Assembly.GetManifestResourceStream("data.json"));
            var products = data["Products"].AsArray().ToDictionary(p => (long)p["ID"]);
            var bars = data["Bars"].AsArray().Select(b => Expand(b.AsObject(), products)).ToList();
            var users = data["Users"].AsArray();

            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();

            app.MapPost("/bar/getbarsforlocation", (JsonObject req) => Near(bars, req, b => true));
            app.MapPost("/bar/GetBlackhawkBarsForLocation", (JsonObject req) => Near(bars, req, b => (bool)b["IsBlackhawks"]));
            app.MapPost("/bar/GetTenzingBarsForLocation", (JsonObject req) => Near(bars, req, b => (bool)b["IsTenzing"]));
            app.MapPost("/bar/GetNewAccountBarsForLocation", (JsonObject req) => Near(bars, req, b => (bool)b["NewBlackhawkCust"]));
            app.MapPost("/bar/GetBarsByBrand", (JsonObject req) =>
                Near(bars, req, b => b["Products"].AsArray().Any(p => (long)p["ID"] == (long)req["brand"])));

            app.MapPost("/bar/SearchForBars", (JsonObject req) =>
            {
                return new JsonArray(bars.Where(b => NameMatches(b, req)).Select(b => b.DeepClone()).ToArray());
            });

            app.MapPost("/bar/GetBrandsWithLocation", (JsonObject req) =>
            {
                return new JsonArray(products.Values
                    .Where(p => NameMatches(p, req))
                    .Select(p => (JsonNode)new JsonObject { ["ID"] = (long)p["ID"], ["Name"] = (string)p["Name"] }).ToArray());
            });

            app.MapPost("/bar/getbar", (JsonObject req) =>
            {
                var bar = bars.FirstOrDefault(b => (string)b["ID"] == (string)req["ID"]);
                return bar == null ? Results.NotFound() : Results.Json(WithDistance(bar, Miles(req, bar)));
            });

            app.MapPost("/Feedback/Submit", (JsonObject req) =>
            {
                var feedback = (string)req["feedback"];
                if (string.IsNullOrWhiteSpace(feedback))
                    return Results.BadRequest();
                Console.WriteLine("[feedback] " + feedback);
                lock (Feedback)
                    Feedback.Add(feedback);
                return Results.Ok();
            });

            app.MapGet("/App/CurrentVersion", () => data["App"].DeepClone());

            app.MapPost("/tmt", (JsonObject req) =>
            {
                var user = users.FirstOrDefault(u => string.Equals((string)u["Username"], (string)req["username"], StringComparison.OrdinalIgnoreCase));
                string message = user == null ? "Unknown user name."
                    : (string)user["Password"] != (string)req["password"] ? "Incorrect password."
                    : null;
                return new JsonObject { ["IsValid"] = message == null, ["Message"] = message ?? "Login successful." };
            });

            return app;
        }

        /// <summary>
        /// Whether the item's name holds the request's term, ignoring case; a short term matches nothing.
        /// </summary>
        static bool NameMatches(JsonNode item, JsonObject req)
        {
            var term = (string)req["term"] ?? "";
            return term.Length >= MinimumTermLength && ((string)item["Name"]).Contains(term, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The bars that pass the filter within five miles of the request's location, nearest first.
        /// </summary>
        static JsonObject Near(List<JsonObject> bars, JsonObject req, Func<JsonObject, bool> filter)
        {
            var found = bars.Where(filter)
                .Select(b => (Bar: b, Miles: Miles(req, b)))
                .Where(x => x.Miles <= RadiusMiles)
                .OrderBy(x => x.Miles)
                .Select(x => (JsonNode)WithDistance(x.Bar, x.Miles));
            // Every match comes in one page, so NeedLoadMore is always false and PageNumber always
            // 1.
            return new JsonObject { ["BarDistances"] = new JsonArray(found.ToArray()), ["NeedLoadMore"] = false, ["PageNumber"] = 1 };
        }

        static JsonObject WithDistance(JsonObject bar, double miles)
        {
            return new JsonObject { ["Bar"] = bar.DeepClone(), ["Distance"] = miles, ["DistanceView"] = miles.ToString("0.0") + " miles" };
        }

        static double Miles(JsonObject req, JsonObject bar)
        {
            var location = req["locationInformation"];
            return Haversine((double)location["Latitude"], (double)location["Longitude"],
                double.Parse((string)bar["Latitude"], CultureInfo.InvariantCulture), double.Parse((string)bar["Longitude"], CultureInfo.InvariantCulture));
        }

        static double Haversine(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double deg) => deg * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2)
                + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 3958.8 * 2 * Math.Asin(Math.Sqrt(a));
        }

        /// <summary>
        /// A bar of the data file as the service sends it: its products in full and its address and
        /// phone laid out for display.
        /// </summary>
        static JsonObject Expand(JsonObject bar, Dictionary<long, JsonNode> products)
        {
            var phone = (string)bar["PhoneNumber"];
            bar["Products"] = new JsonArray(bar["ProductIDs"].AsArray().Select(id => products[(long)id].DeepClone()).ToArray());
            bar.Remove("ProductIDs");
            bar["AddressViewOneLine"] = $"{bar["Address"]}, {bar["City"]}, {bar["State"]} {bar["Zip"]}";
            bar["AddressViewTwoLines"] = $"{bar["Address"]}\n{bar["City"]}, {bar["State"]} {bar["Zip"]}";
            bar["PhoneView"] = $"({phone.Substring(0, 3)}) {phone.Substring(3, 3)}-{phone.Substring(6)}";
            return bar;
        }
    }
}
