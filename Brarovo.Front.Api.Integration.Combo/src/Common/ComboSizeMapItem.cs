using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Common
{
    /// <summary>
    /// Maps a product size to a combo size and the combo price for that pair.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboSizeMapItem
    {
        [JsonConstructor]
        public ComboSizeMapItem(
            string comboSize,
            decimal price,
            string productSize)
        {
            ComboSize = comboSize;
            Price = price;
            ProductSize = productSize;
        }
        
        /// <summary>
        /// размер комбо
        /// </summary>
        public string ComboSize { get; }

        /// <summary>
        /// цена для комбо данного размера
        /// </summary>
        public decimal Price { get; }

        /// <summary>
        /// размер товара, входящего в группу или подгруппу в комбо
        /// </summary>
        public string ProductSize { get; }
    }
}
