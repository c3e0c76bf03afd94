/*
 * Wraps any request body in an outer object so it serializes under a single camelCase "request"
 * property, using the members of the runtime type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class BaseRequest
    {
        public BaseRequest(IRequest request)
        {
            Request = request;
        }
        
        /// <summary>
        /// Запрос
        /// </summary>
        public IRequest Request { get; }
    }
}
