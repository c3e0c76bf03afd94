using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Common
{
    /// <summary>
    /// A group or subgroup of a combo specification, built from the service reply through the JSON
    /// constructor.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboGroup
    {
        /// <summary>
        /// Constructor parameters are matched to JSON properties by name, so renaming a parameter
        /// breaks deserialization.
        /// </summary>
        [JsonConstructor]
        public ComboGroup(
            Guid id,
            string name,
            List<ComboProduct> products,
            List<string> availableInSizes)
        {
            Id = id;
            Name = name;
            Products = products;
            AvailableInSizes = availableInSizes;
        }

        /// <summary>
        /// Id подгруппы, либо группы в комбо спецификации
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Имя подгруппы, либо группы в комбо спецификации
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Список продуктов, входящих в группы или подгруппы
        /// </summary>
        public List<ComboProduct> Products { get; }

        /// <summary>
        /// размеры групп или подгрупп блюд в комбо
        /// </summary>
        public List<string> AvailableInSizes { get; }
    }
}
