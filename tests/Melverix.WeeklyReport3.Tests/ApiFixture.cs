/*
 * Builds one running application for every test in the "api" collection: it drops the test
 * database, starts the app in-process pointed at it, runs setup, and logs in as admin. Tests then
 * call Post for the raw JSON answer or Data to assert success and get the payload. The admin token
 * and user are kept, so tests act as admin unless they pass another token.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Melverix.WeeklyReport3.Api;
using Melverix.WeeklyReport3.Common;
using Melverix.WeeklyReport3.Models;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Melverix.WeeklyReport3.Tests
{
    /// <summary>
    /// Runs the real Startup in-process against a fresh MariaDB database, then calls /status/setup.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        public const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=weeklyreport_test;User=weeklyreport;Password=weeklyreport;";
        /// <summary>
        /// Login sends this hashed value, not the plain text.
        /// </summary>
        public static readonly string AdminPassword = IOHelper.GetMD5HashFromString("a");

        public WebApplicationFactory<Program> Factory { get; }
        public HttpClient Client { get; }
        public string StatusBeforeSetup { get; }
        public string SetupResult { get; }
        public string AdminToken { get; }
        public JObject Admin { get; }

        public ApiFixture()
        {
            var options = new DbContextOptionsBuilder<Entities>().UseMySql(ConnectionString, ServerVersion.AutoDetect(ConnectionString)).Options;
            using (var entities = new Entities(options))
            {
                // Dropping the database first means setup always runs against an empty one.
                entities.Database.EnsureDeleted();
            }
            // The in-memory setting overrides the app's own connection string, so the app uses the
            // database just dropped.
            Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
                builder.ConfigureAppConfiguration((context, config) => config.AddInMemoryCollection(
                    new Dictionary<string, string> { ["ConnectionStrings:Default"] = ConnectionString })));
            Client = Factory.CreateClient();
            // The order matters: status is captured before setup runs, and admin logs in only
            // afterwards.
            StatusBeforeSetup = Client.GetStringAsync("/status").Result;
            SetupResult = Client.GetStringAsync("/status/setup").Result;
            var login = Login("admin", AdminPassword);
            // The token sits at data.userContext.token in the login answer.
            AdminToken = (string)login["data"]["userContext"]["token"];
            Admin = (JObject)login["data"]["user"];
        }

        public JObject Login(string account, string password)
        {
            return Post("/api/UserContext/Login", new { account, password }, null);
        }

        /// <summary>
        /// Posts JSON (with the admin's token unless another is given) and reads the JSON answer.
        /// </summary>
        public JObject Post(string path, object body = null, string token = "admin")
        {
            // A null body is sent as an empty JSON object.
            var request = new HttpRequestMessage(HttpMethod.Post, path)
            {
                Content = new StringContent(JsonConvert.SerializeObject(body ?? new { }), Encoding.UTF8, "application/json")
            };
            // Null sends no Token header, which is how Login posts; the text "admin" stands for
            // AdminToken, so that literal token can't be sent.
            if (token != null)
            {
                request.Headers.Add("Token", token == "admin" ? AdminToken : token);
            }
            var response = Client.SendAsync(request).Result;
            // The body is parsed whatever the HTTP status is; a non-JSON answer throws here.
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Posts and asserts success, returning the data.
        /// </summary>
        public JToken Data(string path, object body = null)
        {
            var result = Post(path, body);
            // On failure the server's message becomes the assertion message.
            Assert.True((bool)result["successful"], (string)result["message"]);
            return result["data"];
        }

        public void Dispose()
        {
            Client.Dispose();
            Factory.Dispose();
        }
    }

    /// <summary>
    /// Classes marked [Collection("api")] share this one fixture and don't run in parallel with
    /// each other.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
