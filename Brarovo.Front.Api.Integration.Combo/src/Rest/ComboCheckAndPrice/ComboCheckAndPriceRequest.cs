/*
 * Body of the check-and-price call, carrying the action id, the filled groups and the chosen combo
 * size; it is wrapped in BaseRequest before serialization.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboCheckAndPriceRequest : IRequest
    {
        public ComboCheckAndPriceRequest(
            Guid comboSourceActionId,
            List<ComboGroupInfo> groups,
            string comboSize)
        {
            ComboSourceActionId = comboSourceActionId;
            // Null groups throw here, and CheckComboRequest catches that and returns -1; comboSize
            // is not checked and may serialize as null.
            Groups = groups ?? throw new ArgumentNullException(nameof(groups));
            ComboSize = comboSize;
        }
        
        /// <summary>
        /// Идентификатор акции с нужным комбо
        /// </summary>
        public Guid ComboSourceActionId { get; }

        /// <summary>
        /// Информация о продуктах в группах комбо
        /// </summary>
        public List<ComboGroupInfo> Groups { get; }

        /// <summary>
        /// Размер комбо
        /// </summary>
        public string ComboSize { get; }
    }
}
