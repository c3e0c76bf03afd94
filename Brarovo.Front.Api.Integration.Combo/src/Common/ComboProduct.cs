using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Common
{
    /// <summary>
    /// A product allowed in a combo group, with its surcharge and the prices per combo size.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboProduct
    {
        /// <summary>
        /// Any field missing from the JSON arrives as null or zero; no value is checked here.
        /// </summary>
        [JsonConstructor]
        public ComboProduct(
            string code,
            string size,
            List<string> forbiddenModifiersCodes,
            decimal priceModificationAmount,
            List<ComboSizeMapItem> sizeMap)
        {
            Code = code;
            Size = size;
            ForbiddenModifiersCodes = forbiddenModifiersCodes;
            PriceModificationAmount = priceModificationAmount;
            SizeMap = sizeMap;
        }

        /// <summary>
        /// Код товара, входящего в группы или подгруппы комбо
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// размер товара
        /// </summary>
        public string Size { get; }

        /// <summary>
        /// Коды модификаторов данного товара, которые запрещены использоваться в группах комбо
        /// </summary>
        public List<string> ForbiddenModifiersCodes { get; }

        /// <summary>
        /// Доп цена к цене комбо при использовании данного товара в составе группы комбо
        /// </summary>
        public decimal PriceModificationAmount { get; }

        /// <summary>
        /// Узнать название размера комбо и цену, которая устанавливается при выборе данного размера комбо, для данного размера товара
        /// </summary>
        public List<ComboSizeMapItem> SizeMap { get; }
    }
}
