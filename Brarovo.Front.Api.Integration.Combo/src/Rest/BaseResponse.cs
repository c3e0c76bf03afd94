using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest
{
    /// <summary>
    /// Базовый класс
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class BaseResponse
    {
        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Описание ошибки
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Код ошибки возвращаемый сервером
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Код ошибки Http
        /// </summary>
        public int? HttpStatusCode { get; set; }

        /// <summary>
        /// Kept as a string rather than a bool, so whatever text the service sends here is passed
        /// through unchanged.
        /// </summary>
        public string IsIntegrationError { get; set; }

        /// <summary>
        /// Текст ошибки для операционистов, который должны сообщить пользователю
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Текст ошибки для клиента
        /// </summary>
        public string UiMessage { get; set; }
    }
}
