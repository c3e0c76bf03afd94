using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Common
{
    /// <summary>
    /// One combo offer from a loyalty program; SourceActionId is what CheckComboRequest takes to
    /// price it.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboSpecification
    {
        /// <summary>
        /// Properties are read-only, so Newtonsoft fills them only through this constructor; its
        /// parameter names must match the JSON keys.
        /// </summary>
        [JsonConstructor]
        public ComboSpecification(
            string code,
            List<string> comboSizes,
            Guid sourceActionId,
            string name,
            decimal priceModification,
            List<ComboGroup> groups,
            string kitchenTag)
        {
            Code = code;
            ComboSizes = comboSizes;
            SourceActionId = sourceActionId;
            Name = name;
            PriceModification = priceModification;
            Groups = groups;
            KitchenTag = kitchenTag;
        }

        /// <summary>
        /// Код для идентификации комбо спецификаций по маркетинговым акциям
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Возможные размеры данного комбо
        /// </summary>
        public List<string> ComboSizes { get; }

        /// <summary>
        /// Идентификатор акции, к которой привязана данная комбо спецификация
        /// </summary>
        public Guid SourceActionId { get; }

        /// <summary>
        /// Название комбо
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Разница в цене блюд и комбо спецификации
        /// </summary>
        public decimal PriceModification { get; }

        /// <summary>
        /// Группы комбо
        /// </summary>
        public List<ComboGroup> Groups { get; }

        /// <summary>
        /// Метка комбо для кухни/бара/службы доставки
        /// </summary>
        public string KitchenTag { get; }
    }
}
