using HealthyPlusCore.Enums;
using HealthyPlusModel;
using HealthyPlusModel.ClinicSection;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace HealthyPlusChat.Tests
{
    /// <summary>
    /// Runs the real Program on the database healthyplus_test, made anew for each run. Each test
    /// writes its rows under a clinic of its own.
    /// </summary>
    public class ChatTests : IClassFixture<ChatTests.Factory>
    {
        public class Factory : WebApplicationFactory<Program>
        {
            public Factory()
            {
                using var scope = Services.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<HealthyPlusContext>();
                db.Database.EnsureDeleted();
                db.Database.EnsureCreated();
            }

            protected override void ConfigureWebHost(IWebHostBuilder builder)
            {
                builder.UseSetting("ConnectionStrings:ClinicConnection", "Server=localhost;Database=healthyplus_test;User ID=postgres;Password=postgres");
            }
        }

        private const string ClinicServer = "HealthyPlusClinicServer";
        private const string DoctorServer = "HealthyPlusDoctorServer";
        private readonly Factory _factory;

        public ChatTests(Factory factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task Info_AnswersTheDatabaseOfClinicConnection()
        {
            var response = await _factory.CreateClient().GetAsync("/Info");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("healthyplus_test", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("database").GetString());
        }

        [Fact]
        public async Task UsersList_GivesTheClinicsOtherUsersWithBranchesAndDoctors()
        {
            Add(Clinic(11, true), Clinic(12, true),
                new ClinicUser { Id = "u11a", ClinicId = 11, Name = "Caller" },
                new ClinicUser { Id = "u11b", ClinicId = 11, Name = "Sara", ClinicUserClinicBranch = new List<ClinicUserClinicBranch>
                {
                    new() { ClinicBranch = new ClinicBranch { Name = "North", Code = "N1" } },
                    new() { ClinicBranch = new ClinicBranch { Name = "South" } }
                } },
                new ClinicUser { Id = "u11c", ClinicId = 11, Name = "Deleted", IsDeleted = true },
                new ClinicUser { Id = "u12a", ClinicId = 12, Name = "Other clinic" },
                new DoctorUser { Id = "d11", ClinicId = 11, Doctor = new Doctor { Name = "Dr. Rahimi" } },
                new DoctorUser { Id = "d11x", ClinicId = 11, IsDeleted = true, Doctor = new Doctor { Name = "Dr. Gone" } });

            var body = await GetJson(Client(11, "u11a", ClinicServer), "/Chat/Users/List");

            var clinicUser = Assert.Single(body.GetProperty("clinicUsers").EnumerateArray());
            Assert.Equal("u11b", clinicUser.GetProperty("id").GetString());
            Assert.Equal(new[] { "North:N1", "South:" }, clinicUser.GetProperty("branches").EnumerateArray()
                .Select(b => $"{b.GetProperty("name").GetString()}:{b.GetProperty("code").GetString()}").OrderBy(b => b));
            var doctorUser = Assert.Single(body.GetProperty("doctorUsers").EnumerateArray());
            Assert.Equal("d11", doctorUser.GetProperty("id").GetString());
            Assert.Equal("Dr. Rahimi", doctorUser.GetProperty("name").GetString());
        }

        [Fact]
        public async Task ChatGate_ForbidsAClinicWithChatOffAndChallengesNoToken()
        {
            Add(Clinic(13, false));

            var forbidden = await Client(13, "u13", ClinicServer).GetAsync("/Chat/Users/List");
            var anonymous = await _factory.CreateClient().GetAsync("/Chat/Users/List");

            Assert.Equal(HttpStatusCode.Forbidden, forbidden.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
        }

        [Fact]
        public async Task Send_StoresAndPushesToTheRecipientsHubAndRefusesAManagerSender()
        {
            Add(Clinic(14, true),
                new ClinicUser { Id = "u14", ClinicId = 14, Name = "Sara" },
                new DoctorUser { Id = "d14", ClinicId = 14, Doctor = new Doctor { Name = "Dr. Rahimi" } });
            var pushed = new TaskCompletionSource<JsonElement>();
            await using var hub = Hub(14, "d14", DoctorServer, "phone");
            hub.On<JsonElement>("HealthyPlusChat", pushed.SetResult);
            await hub.StartAsync();
            Assert.True(await WaitFor(db => db.HubConnections.Any(c => c.UserId == "d14")));

            var response = await Client(14, "u14", ClinicServer).PostAsJsonAsync("/Chat/Message/Send", new { toUserId = "d14", text = "hello" });
            var managerResponse = await Client(14, "m14", "HealthyPlusMangerServer").PostAsJsonAsync("/Chat/Message/Send", new { toUserId = "d14", text = "hi" });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var message = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal("hello", message.GetProperty("text").GetString());
            var push = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(message.GetProperty("id").GetInt32(), push.GetProperty("message").GetProperty("id").GetInt32());
            Assert.Equal("Sara", push.GetProperty("user").GetProperty("name").GetString());
            Assert.Equal(HttpStatusCode.BadRequest, managerResponse.StatusCode);
        }

        [Fact]
        public async Task LoadHistory_PagesTheTwoUsersMessagesNewestFirst()
        {
            var start = DateTime.UtcNow;
            Add(Clinic(15, true));
            Add(Enumerable.Range(1, 25)
                .Select(i => Message(15, i % 2 == 0 ? "a" : "b", i % 2 == 0 ? "b" : "a", $"{i}", start.AddMinutes(i)))
                .Append(Message(15, "a", "c", "other user", start.AddDays(1)))
                .Append(Message(16, "a", "b", "other clinic", start.AddDays(1)))
                .ToArray<object>());
            var client = Client(15, "a", ClinicServer);

            var firstPage = await GetJson(client, "/Chat/Message/LoadHistory?userId=b&page=1");
            var secondPage = await GetJson(client, "/Chat/Message/LoadHistory?userId=b&page=2");

            Assert.Equal(Enumerable.Range(6, 20).Reverse().Select(i => $"{i}"), firstPage.EnumerateArray().Select(m => m.GetProperty("text").GetString()));
            Assert.Equal(new[] { "5", "4", "3", "2", "1" }, secondPage.EnumerateArray().Select(m => m.GetProperty("text").GetString()));
        }

        [Fact]
        public async Task ChatHub_StoresTheConnectionInPlaceOfAGoneOneAndRemovesItOnDisconnect()
        {
            Add(new HealthyPlusModel.MessageSection.HubConnection { ClinicId = 17, UserId = "u17", ConnectionId = "gone", DeviceId = "tablet-1" });
            var hub = Hub(17, "u17", ClinicServer, "tablet-1", "gone");

            await hub.StartAsync();
            Assert.True(await WaitFor(db => db.HubConnections.Any(c => c.ClinicId == 17 && c.ConnectionId != "gone")));
            var stored = Assert.Single(Query(db => db.HubConnections.Where(c => c.ClinicId == 17).ToList()));
            Assert.Equal((hub.ConnectionId, "tablet-1", "u17", IssuerTypeEnum.Clinic), (stored.ConnectionId, stored.DeviceId, stored.UserId, stored.Issuer));
            await hub.DisposeAsync();

            Assert.True(await WaitFor(db => !db.HubConnections.Any(c => c.ClinicId == 17)));
        }

        private static ClinicConfig Clinic(int clinicId, bool enableChat) =>
            new() { ClinicId = clinicId, TypeId = 1, Json = JsonSerializer.Serialize(new { EnableChat = enableChat }) };

        private static HealthyPlusModel.MessageSection.Message Message(int clinicId, string from, string to, string text, DateTime createDate) =>
            new() { ClinicId = clinicId, FromUserId = from, ToUserId = to, Text = text, CreateDate = createDate };

        private void Add(params object[] rows) => Query(db => { db.AddRange(rows); return db.SaveChanges(); });

        private T Query<T>(Func<HealthyPlusContext, T> query)
        {
            using var scope = _factory.Services.CreateScope();
            return query(scope.ServiceProvider.GetRequiredService<HealthyPlusContext>());
        }

        /// <summary>
        /// The hub stores and removes its row after the client's start or stop returns.
        /// </summary>
        private async Task<bool> WaitFor(Func<HealthyPlusContext, bool> condition)
        {
            for (var i = 0; i < 50 && !Query(condition); i++)
                await Task.Delay(100);
            return Query(condition);
        }

        private string Token(int clinicId, string userId, string issuer)
        {
            var key = _factory.Services.GetRequiredService<IConfiguration>()["Jwt:Key"]!;
            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Issuer = issuer,
                Claims = new Dictionary<string, object> { ["ClinicId"] = clinicId.ToString(), ["nameid"] = userId },
                SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(key)), SecurityAlgorithms.HmacSha256)
            });
        }

        private HttpClient Client(int clinicId, string userId, string issuer)
        {
            var client = _factory.CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token(clinicId, userId, issuer));
            return client;
        }

        private static async Task<JsonElement> GetJson(HttpClient client, string path)
        {
            var response = await client.GetAsync(path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return await response.Content.ReadFromJsonAsync<JsonElement>();
        }

        /// <summary>
        /// The token rides in access_token, as browser SignalR clients send it. connectionId is the
        /// earlier connection that a reconnecting client names.
        /// </summary>
        private HubConnection Hub(int clinicId, string userId, string issuer, string deviceId, string connectionId = "") =>
            new HubConnectionBuilder()
                .WithUrl(new Uri(_factory.Server.BaseAddress, $"chatHub?deviceId={deviceId}&connectionId={connectionId}&access_token={Token(clinicId, userId, issuer)}"), options =>
                {
                    options.Transports = HttpTransportType.LongPolling;
                    options.HttpMessageHandlerFactory = _ => _factory.Server.CreateHandler();
                })
                .Build();
    }
}
