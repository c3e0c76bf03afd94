// Stand-in for the loyalty server that ComboSpecificationClient calls: a console program on HttpListener.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Brarovo.Front.Api.Integration.Combo.Common;
using Brarovo.Front.Api.Integration.Combo.Rest;
using Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice;
using Brarovo.Front.Api.Integration.Combo.Rest.Update;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LoyaltyServer
{
    /// <summary>
    /// Serves getAccessToken, update and comboCheckAndPrice with the loyalty programs read from
    /// programs.json beside this assembly, in the wire format of the combo client's own classes.
    /// </summary>
    public class LoyaltyServerStub
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _userName;
        private readonly string _password;
        private readonly List<LoyaltyProgramResult> _programs;
        private string? _token;

        public LoyaltyServerStub(string prefix, string userName, string password)
        {
            _listener.Prefixes.Add(prefix);
            _userName = userName;
            _password = password;
            var dataFile = Path.Combine(Path.GetDirectoryName(typeof(LoyaltyServerStub).Assembly.Location), "programs.json");
            _programs = JsonConvert.DeserializeObject<List<LoyaltyProgramResult>>(File.ReadAllText(dataFile));
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Reply(context, 500, new BaseResponse { Message = ex.Message });
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            if (path == "/api/v2/getAccessToken")
            {
                if (request.QueryString["userName"] == _userName && request.QueryString["password"] == _password)
                {
                    _token = Guid.NewGuid().ToString("N");
                    Reply(context, 200, _token);
                }
                else
                {
                    Reply(context, 401, new BaseResponse { HttpStatusCode = 401, Message = "Wrong user name or password" });
                }
                return;
            }

            if (path != "/api/v2/update" && path != "/api/v2/comboCheckAndPrice")
            {
                Reply(context, 404, new BaseResponse { HttpStatusCode = 404, Message = "Unknown endpoint " + path });
                return;
            }

            if (_token == null || request.Headers["AccessToken"] != _token)
            {
                Reply(context, 401, new BaseResponse { HttpStatusCode = 401, Message = "Access token is missing or expired" });
                return;
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            if (path == "/api/v2/update")
            {
                // No program at all means no loyalty result.
                var result = _programs.Count == 0 ? null : new LoyaltyResult { ProgramResults = _programs };
                Reply(context, 200, new UpdateResponseDto { LoyatyResult = result });
            }
            else
            {
                CheckAndPrice(context, JObject.Parse(body)["request"].ToObject<ComboCheckAndPriceRequest>());
            }
        }

        private void CheckAndPrice(HttpListenerContext context, ComboCheckAndPriceRequest request)
        {
            var combo = _programs.SelectMany(p => p.Combos).FirstOrDefault(c => c.SourceActionId == request.ComboSourceActionId);
            if (combo == null)
            {
                Reply(context, 404, new BaseResponse { HttpStatusCode = 404, Message = "Unknown combo " + request.ComboSourceActionId });
                return;
            }

            // The products chosen for each group of the combo; null where an item's product is not in the group.
            var chosen = combo.Groups.Select(group => (group, products: request.Groups
                    .Where(g => g.ComboGroupId == group.Id)
                    .SelectMany(g => g.OrderItemWithModifiers)
                    .Select(item => group.Products.FirstOrDefault(p => p.Code == item.ProductCode))
                    .ToList()))
                .ToList();
            var incorrectlyFilled = chosen
                .Where(c => c.products.Count == 0 || c.products.Contains(null))
                .Select(c => c.group.Id)
                .ToList();
            if (incorrectlyFilled.Count > 0)
            {
                Reply(context, 200, new ComboCheckAndPriceResponse(0, incorrectlyFilled));
                return;
            }

            var first = chosen[0].products[0];
            var sizePrice = first.SizeMap.FirstOrDefault(m => m.ComboSize == request.ComboSize && m.ProductSize == first.Size);
            if (sizePrice == null)
            {
                Reply(context, 400, new BaseResponse { HttpStatusCode = 400, Message = "No price for combo size " + request.ComboSize });
                return;
            }

            var price = sizePrice.Price + chosen.SelectMany(c => c.products).Sum(p => p.PriceModificationAmount);
            Reply(context, 200, new ComboCheckAndPriceResponse(price, incorrectlyFilled));
        }

        private static void Reply(HttpListenerContext context, int status, object body)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
