/*
 * Calls a remote combo service over HTTP and turns its JSON into combo specifications and combo
 * prices. GetCombos posts an update request with an empty order and flattens the combos of every
 * loyalty program result. CheckComboRequest posts the chosen groups and size and gets back a
 * price. Both send the cached token in an AccessToken header; after a 401 they call GetToken,
 * rebuild the request and send it once more. Every call blocks with Wait, and errors are logged
 * and turned into an empty list or -1 rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using NLog;
using Newtonsoft.Json;
using Brarovo.Front.Api.Integration.Combo.Common;
using Brarovo.Front.Api.Integration.Combo.Rest;
using Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice;
using Brarovo.Front.Api.Integration.Combo.Rest.Update;

namespace Brarovo.Front.Api.Integration.Combo
{
    public class ComboSpecificationClient : IComboSpecificationClient
    {
        /// <summary>
        /// Each instance has its own HttpClient, so each keeps its own base address.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient();
        /// <summary>
        /// Sent as the userName query parameter when a token is fetched.
        /// </summary>
        private readonly string _crmId;
        private readonly ILogger? _log;
        /// <summary>
        /// Sent, URI-escaped, as the password query parameter of the token request.
        /// </summary>
        private readonly string _password;
        
        /// <summary>
        /// Starts null and is set only by GetToken, so the first request of each instance goes out
        /// before any token was fetched and relies on the 401 retry.
        /// </summary>
        private string? _token;

        /// <summary>
        /// A blank crmId or password throws ArgumentException, and a null baseAddress throws
        /// ArgumentNullException; log may be null, which turns every log call into a no-op.
        /// </summary>
        public ComboSpecificationClient(Uri baseAddress, string crmId, string password, ILogger? log)
        {
            if (string.IsNullOrWhiteSpace(crmId))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(crmId));

            _crmId = crmId ?? throw new ArgumentNullException(nameof(crmId));

            if (string.IsNullOrWhiteSpace(password))
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(password));

            _password = password ?? throw new ArgumentNullException(nameof(password));

            // Relative paths such as api/v2/update resolve against this address by standard URI
            // rules, so a base path without a trailing slash loses its last segment.
            _httpClient.BaseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));

            _log = log;
        }
        
        /// <summary>
        /// Returns the combos of every loyalty program result flattened into one list, e.g. two
        /// programs with 2 and 1 combos give 3; any failure is logged and gives an empty list.
        /// </summary>
        public IReadOnlyList<ComboSpecification> GetCombos()
        {
            try
            {
                var content = BuildUpdateRequest();
                _log?.Trace("GetCombos: sending request to api/v2/update");
                var responseTask = _httpClient.PostAsync("api/v2/update", content);

                responseTask.Wait();

                // Retries once on a 401 with a new token; GetToken throws when the token request
                // fails, which ends in the outer catch.
                if (responseTask.Result.StatusCode == HttpStatusCode.Unauthorized)
                {
                    GetToken();
                    
                    _log?.Trace("GetCombos: unathorized, got new token and trying again");
                    
                    // Rebuilt so the second request carries the new token in its AccessToken
                    // header; it also gets a new order id and time.
                    content = BuildUpdateRequest();
                    responseTask = _httpClient.PostAsync("api/v2/update", content);
                
                    responseTask.Wait();
                }

                _log?.Trace("CheckComboRequest: response got from api/v2/update");
                // The body is read whatever the status, including after a second 401, and is
                // handed to deserialization.
                var responseContent = responseTask.Result.Content;
                var responseReading = responseContent.ReadAsStringAsync();
                responseReading.Wait();

                try
                {
                    var responseObj = JsonConvert.DeserializeObject<UpdateResponseDto>(responseReading.Result);
                    // A null LoyatyResult or ProgramResults makes the pattern fail and leads to
                    // the warning; a program with null Combos makes SelectMany throw, which the
                    // inner catch logs as a deserialization failure.
                    if (responseObj != null
                        && responseObj.LoyatyResult
                            ?.ProgramResults // LoyaltyResult будет равен null, если программ лояльности нет вообще или ни одна программа лояльности не подходит заказу, т.е. условия для превращения в USR не выполнены. В этом случае в ответе такое комбо просто не будет присутствовать
                            ?.SelectMany(x => x.Combos)
                            .ToList() is {} combos)
                    {
                        return combos;
                    }
                    else
                    {
                        _log?.Warn("Could not foung combos: {@responseString}", responseReading.Result);
                    }
                }
                catch
                {
                    _log?.Warn("Could not deserialize responce: {@responseString}", responseReading.Result);
                }
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Something went wrong while getting combos.");
            }

            return new List<ComboSpecification>();
        }

        /// <summary>
        /// Returns the service price only when the response is OK and no group is reported as
        /// wrongly filled; every other outcome, including exceptions, returns -1.
        /// </summary>
        public decimal CheckComboRequest(Guid sourceActionId, string comboSize, List<ComboGroupInfo> comboItems)
        {
            try
            {
                // rawRequest is the serialized JSON, kept only for the warning logs.
                var (content, rawRequest) = BuildCheckComboRequest(sourceActionId, comboSize, comboItems);
                _log?.Trace("CheckComboRequest: sending request to api/v2/comboCheckAndPrice");

                var responseTask = _httpClient.PostAsync("api/v2/comboCheckAndPrice", content);
                responseTask.Wait();

                // Same single renew-and-retry as GetCombos; a failed token request throws and ends
                // in the catch returning -1.
                if (responseTask.Result.StatusCode == HttpStatusCode.Unauthorized)
                {
                    GetToken();

                    _log?.Trace("CheckComboRequest: unathorized, got new token and trying again");
                    (content, rawRequest) = BuildCheckComboRequest(sourceActionId, comboSize, comboItems);
                    responseTask = _httpClient.PostAsync("api/v2/comboCheckAndPrice", content);
                
                    responseTask.Wait();
                }
            
                _log?.Trace("CheckComboRequest: response got from api/v2/comboCheckAndPrice");
                var responseContent = responseTask.Result.Content;
                var responseReading = responseContent.ReadAsStringAsync();
                responseReading.Wait();

                // Checked after the optional retry, so a second 401 also ends here with -1.
                if (responseTask.Result.StatusCode != HttpStatusCode.OK)
                {
                    _log?.Warn("Response to {0} result {1}. Request body was: {2}", "api/v2/comboCheckAndPrice", responseReading.Result, rawRequest);
                    return -1;
                }

                var responseObj = JsonConvert.DeserializeObject<ComboCheckAndPriceResponse>(responseReading.Result);
                if (responseObj == null)
                {
                    _log?.Warn("Can not deserialize response result. {0}", responseReading.Result);
                    return -1;
                }

                // A response without incorrectlyFilledGroups leaves the list null, so Any throws
                // and the catch returns -1.
                if (!responseObj.IncorrectlyFilledGroups.Any())
                {
                    return responseObj.Price;
                }

                // Group ids are joined with ';' in the hyphenated 32-digit format.
                _log?.Warn("The check combo service returned incorrectly filled groups. Response body: {0}, {1}: {2}", rawRequest, "IncorrectlyFilledGroups", string.Join(";", responseObj.IncorrectlyFilledGroups.Select(p => p.ToString("D")).ToArray()));
                return -1;
            }
            catch (Exception ex)
            {
                _log?.Error(ex, "Some error occured while checking combo.");
                return -1;
            }
        }
        
        /// <summary>
        /// Serializes as {"request":{...}} with the check fields in camelCase and returns the JSON
        /// text next to the content for logging.
        /// </summary>
        private (StringContent, string rawRequest) BuildCheckComboRequest(Guid sourceActionId, string comboSize, List<ComboGroupInfo> comboGroups)
        {
            var comboCheckAndPriceRequest = new BaseRequest(new ComboCheckAndPriceRequest(sourceActionId, comboGroups, comboSize));
            var jsonObj = JsonConvert.SerializeObject(comboCheckAndPriceRequest);
            var content = new StringContent(jsonObj, Encoding.UTF8, "application/json");
            content.Headers.Add("AccessToken", _token);
            
            return (content, jsonObj);
        }

        /// <summary>
        /// Asks for combos with an empty order: no items, a fresh Guid and the local time in
        /// day.month.year hour:minute:second form, wrapped in BaseRequest.
        /// </summary>
        private StringContent BuildUpdateRequest()
        {
            var updateRequestObj = new BaseRequest(new UpdateRequestDto(
                new Order(
                    Guid.NewGuid(),
                    new List<ComboOrderItem>(),
                    DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"))));
            
            var jsonObj = JsonConvert.SerializeObject(updateRequestObj);
            
            var content = new StringContent(jsonObj, Encoding.UTF8, "application/json");
            content.Headers.Add("AccessToken", _token);

            return content;
        }

        /// <summary>
        /// Fetches a token with a GET carrying crmId and password as escaped query parameters and
        /// stores it in _token; a non-success status throws AuthenticationException naming the base
        /// address, and the callers' catch blocks turn it into their failure result.
        /// </summary>
        private void GetToken()
        {
            _log?.Trace("GetToken: sending request");
            var tokenResponseTask = _httpClient.GetAsync($"api/v2/getAccessToken?userName={Uri.EscapeDataString(_crmId)}&password={Uri.EscapeDataString(_password)}");
        
            tokenResponseTask.Wait();
            _log?.Trace("GetToken: got response");

            if (tokenResponseTask.Result.IsSuccessStatusCode)
            {
                var tokenResponseContent = tokenResponseTask.Result.Content;
                var tokenResponseReading = tokenResponseContent.ReadAsStringAsync();
                tokenResponseReading.Wait();
                
                // The body must be a JSON string literal; a bare unquoted token fails to parse and
                // throws, and a JSON null throws InvalidOperationException.
                _token = JsonConvert.DeserializeObject<string>(tokenResponseReading.Result) ?? throw new InvalidOperationException("Token was null");
            }
            else
            {
                throw new AuthenticationException($"Token error from service: {_httpClient.BaseAddress}");
            }
        }
    }
}
