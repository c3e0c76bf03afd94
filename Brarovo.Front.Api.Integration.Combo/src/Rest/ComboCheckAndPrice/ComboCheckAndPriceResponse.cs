/*
 * Result of the check-and-price call: the combo price and the ids of wrongly filled groups. A
 * non-empty id list makes CheckComboRequest return -1 instead of the price.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboCheckAndPriceResponse
    {
        /// <summary>
        /// Newtonsoft matches these parameters to JSON properties by name; a missing
        /// incorrectlyFilledGroups property leaves the list null.
        /// </summary>
        public ComboCheckAndPriceResponse(decimal price, List<Guid> incorrectlyFilledGroups)
        {
            Price = price;
            IncorrectlyFilledGroups = incorrectlyFilledGroups;
        }

        /// <summary>
        /// Цена получившегося комбо
        /// </summary>
        public decimal Price { get; }
        
        /// <summary>
        /// Набор идентификаторов некорректно заполненных групп комбо
        /// </summary>
        public List<Guid> IncorrectlyFilledGroups { get; }
    }
}
