using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brarovo.Front.Api.Integration.Combo.Common;

namespace Brarovo.Front.Api.Integration.Combo.Rest.Update
{
    /// <summary>
    /// Ответ
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class UpdateResponseDto : BaseResponse
    {
        /// <summary>
        /// Результаты работы программы лояльности
        /// </summary>
        public LoyaltyResult? LoyatyResult { get; set; }
    }
}
