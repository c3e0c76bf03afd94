/*
 * Body of the update call, holding one order; GetCombos sends it with an empty item list to fetch
 * the available combos.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest.Update
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UpdateRequestDto : IRequest
    {
        public UpdateRequestDto(Order order)
        {
            Order = order;
        }

        public Order Order { get; }
    }
}
