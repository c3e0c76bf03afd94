using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.Integration.Combo;
using Brarovo.Front.Api.Integration.Combo.Common;
using Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice;
using Brarovo.Front.Api.Integration.Combo.Rest.Update;
using LoyaltyServer;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    public class ComboSpecificationClientTests : IClassFixture<ComboSpecificationClientTests.Server>
    {
        private static readonly Guid Lunch = Guid.Parse("b0a4c2f1-3e5d-4c7a-8b9e-1d2f3a4b5c01");
        private static readonly Guid LunchMain = Guid.Parse("c1d2e3f4-0000-4000-8000-000000000101");
        private static readonly Guid LunchDrink = Guid.Parse("c1d2e3f4-0000-4000-8000-000000000102");

        /// <summary>
        /// Binding port 0 lets the system pick a free port, which is read and freed again. The
        /// trailing slash is there because HttpListener prefixes must end in one.
        /// </summary>
        private static Uri FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/");
            listener.Stop();
            return address;
        }

        /// <summary>
        /// The stand-in on a free loopback port.
        /// </summary>
        public sealed class Server : IDisposable
        {
            private readonly LoyaltyServerStub _stub;
            public readonly Uri Address;

            public Server()
            {
                Address = FreeAddress();
                _stub = new LoyaltyServerStub(Address.ToString(), "crm", "secret");
                _stub.Start();
            }

            public void Dispose()
            {
                _stub.Stop();
            }
        }

        private readonly Server _server;

        public ComboSpecificationClientTests(Server server)
        {
            _server = server;
        }

        private static List<ComboGroupInfo> Choose(string main, string drink)
        {
            return new List<ComboGroupInfo>
            {
                new ComboGroupInfo(LunchMain, new List<ComboOrderItem> { new ComboOrderItem { Id = Guid.NewGuid(), ProductCode = main, Amount = 1 } }),
                new ComboGroupInfo(LunchDrink, new List<ComboOrderItem> { new ComboOrderItem { Id = Guid.NewGuid(), ProductCode = drink, Amount = 1 } }),
            };
        }

        [Fact]
        public void GetCombosReturnsTheCombosOfEveryProgram()
        {
            var programs = JsonConvert.DeserializeObject<List<LoyaltyProgramResult>>(File.ReadAllText("programs.json"));

            // The first call carries no token: it gets a 401, fetches one and sends again.
            var combos = new ComboSpecificationClient(_server.Address, "crm", "secret", null).GetCombos();

            Assert.Equal(2, combos.Count);
            // Compares the ids in order: programs in file order, and each program's combos in
            // turn.
            Assert.Equal(programs.SelectMany(p => p.Combos).Select(c => c.SourceActionId), combos.Select(c => c.SourceActionId));
        }

        [Fact]
        public void CheckComboRequestPricesACorrectlyFilledComboOnly()
        {
            // Size L of the cheeseburger (440), plus 30 for it and 25 for the juice.
            var client = new ComboSpecificationClient(_server.Address, "crm", "secret", null);
            Assert.Equal(495m, client.CheckComboRequest(Lunch, "L", Choose("CHEESEBURGER", "JUICE")));
            Assert.Equal(-1m, client.CheckComboRequest(Lunch, "L", Choose("JUICE", "COLA")));
        }

        [Fact]
        public void AWrongPasswordGivesNoCombosAndNoPrice()
        {
            var client = new ComboSpecificationClient(_server.Address, "crm", "wrong", null);
            Assert.Empty(client.GetCombos());
            Assert.Equal(-1m, client.CheckComboRequest(Lunch, "M", Choose("BURGER", "COLA")));
        }

        [Fact]
        public void ATokenThatStaysRefusedEndsTheCallsAndEachClientKeepsItsAddress()
        {
            Assert.Equal(2, new ComboSpecificationClient(_server.Address, "crm", "secret", null).GetCombos().Count);

            // Hands out tokens, then answers 401 to every combo request.
            var refusing = new HttpListener();
            refusing.Prefixes.Add(FreeAddress().ToString());
            refusing.Start();
            new Thread(() =>
            {
                while (refusing.IsListening)
                {
                    try
                    {
                        var context = refusing.GetContext();
                        var token = context.Request.Url.AbsolutePath == "/api/v2/getAccessToken";
                        context.Response.StatusCode = token ? 200 : 401;
                        // The token reply is a JSON string literal; every other path gets an empty
                        // object with status 401.
                        var body = Encoding.UTF8.GetBytes(token ? "\"token\"" : "{}");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        // GetContext throws once refusing.Close runs in the finally block, which
                        // ends this background thread.
                        return;
                    }
                }
            }) { IsBackground = true }.Start();
            try
            {
                var client = new ComboSpecificationClient(new Uri(refusing.Prefixes.First()), "crm", "secret", null);
                var calls = Task.Run(() => client.GetCombos().Count == 0 && client.CheckComboRequest(Lunch, "M", Choose("BURGER", "COLA")) == -1m);
                // A client that kept fetching tokens and retrying would never finish, so the wait
                // times out after 10 seconds and fails with this message.
                Assert.True(calls.Wait(TimeSpan.FromSeconds(10)), "the client kept retrying");
                Assert.True(calls.Result);
            }
            finally
            {
                refusing.Close();
            }
        }

        [Fact]
        public void ConstructorRefusesBlankCredentialsAndANullAddress()
        {
            // Whitespace counts as a blank user name; each ParamName check ties a refusal to its
            // own argument.
            Assert.Equal("crmId", Assert.Throws<ArgumentException>(() => new ComboSpecificationClient(_server.Address, " ", "secret", null)).ParamName);
            Assert.Equal("password", Assert.Throws<ArgumentException>(() => new ComboSpecificationClient(_server.Address, "crm", "", null)).ParamName);
            Assert.Equal("baseAddress", Assert.Throws<ArgumentNullException>(() => new ComboSpecificationClient(null, "crm", "secret", null)).ParamName);
        }
    }
}
