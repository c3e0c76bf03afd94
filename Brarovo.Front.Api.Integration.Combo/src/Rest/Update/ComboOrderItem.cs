using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Rest.Update
{
    /// <summary>
    /// One order line in the request; a modifier line points to its parent line through ParentId.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ComboOrderItem
    {
        /// <summary>
        /// Уникальный идентификатор строки заказа
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Идентификатор родительского элемента заказа
        /// </summary>
        public Guid? ParentId { get; set; }

        /// <summary>
        /// Код номенклатурной позиции
        /// </summary>
        public string ProductCode { get; set; }

        /// <summary>
        /// Имя номенклатурной позиции
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// Количество
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Сумма без скидок
        /// </summary>
        public decimal Sum { get; set; }

        /// <summary>
        /// Сумма со скидкой
        /// </summary>
        public decimal SumAfterDiscount { get; set; }
        
        /// <summary>
        /// Сумма после применения всех скидок
        /// </summary>
        public decimal SumAfterAllDiscounts { get; set; }

        /// <summary>
        /// Комментарий
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Время печати. Это время указывается для внутренней аналитики
        /// </summary>
        public string PrintTimeString { get; set; }

        /// <summary>
        /// Категория продукта
        /// </summary>
        public string ProductCategory { get; set; }

        /// <summary>
        /// Тип элемента заказа
        /// </summary>
        public int ItemType { get; set; }

        /// <summary>
        /// Размер продукта
        /// </summary>
        public string Size { get; set; }
    }
}
