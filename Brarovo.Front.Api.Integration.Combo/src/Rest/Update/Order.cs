using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest.Update
{
    /// <summary>
    /// Order sent to api/v2/update; the client builds it with a fresh id and no items only to ask
    /// which combos apply.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class Order
    {
        public Order(Guid id, List<ComboOrderItem> items, string openTimeString)
        {
            Id = id;
            // Items and open time must not be null; an empty item list is valid and is what the
            // client sends.
            Items = items ?? throw new ArgumentNullException(nameof(items));
            OpenTimeString = openTimeString ?? throw new ArgumentNullException(nameof(openTimeString));
        }

        /// <summary>
        /// Идентификатор фейкового заказа
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Продукты в заказе
        /// </summary>
        public List<ComboOrderItem> Items { get; }

        /// <summary>
        /// Дата и время создания заказа. Это время указывается для внутренней аналитики 
        /// </summary>
        public string OpenTimeString { get; }
    }
}
