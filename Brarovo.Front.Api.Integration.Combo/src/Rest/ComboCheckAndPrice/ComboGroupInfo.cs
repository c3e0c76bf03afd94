/*
 * Pairs one combo group id with the order items chosen for it, for the check-and-price request.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Brarovo.Front.Api.Integration.Combo.Rest.Update;

namespace Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboGroupInfo
    {
        public ComboGroupInfo(Guid comboGroupId, List<ComboOrderItem> orderItemWithModifiers)
        {
            ComboGroupId = comboGroupId;
            // A null item list throws here; an empty list is accepted and sent as [].
            OrderItemWithModifiers = orderItemWithModifiers ?? throw new ArgumentNullException(nameof(orderItemWithModifiers));
        }

        /// <summary>
        /// Идентификатор группы
        /// </summary>
        public Guid ComboGroupId { get; }

        /// <summary>
        /// Блюдо и его модификаторы
        /// </summary>
        public List<ComboOrderItem> OrderItemWithModifiers { get; }
    }
}
