using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Common
{
    /// <summary>
    /// Результат работы одной программы лояльности
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class LoyaltyProgramResult
    {
        /// <summary>
        /// Combos may be null when absent from the JSON, which breaks the flattening in GetCombos.
        /// </summary>
        [JsonConstructor]
        public LoyaltyProgramResult(Guid programId, string marketingCampaignId, string name, List<ComboSpecification> combos)
        {
            ProgramId = programId;
            MarketingCampaignId = marketingCampaignId;
            Name = name;
            Combos = combos;
        }

        /// <summary>
        /// Номер акции лоялности
        /// </summary>
        public Guid ProgramId { get; }

        /// <summary>
        /// Номер маркетинговой акции
        /// </summary>
        public string MarketingCampaignId { get; }

        /// <summary>
        /// Название акции лоялности
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Комбо спецификации программы лояльности
        /// </summary>
        public List<ComboSpecification> Combos { get; }
    }
}
