/*
 * Holds the nullable list of loyalty program results in an update response; GetCombos treats a
 * null list as having no combos.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Brarovo.Front.Api.Integration.Combo.Common
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class LoyaltyResult
    {
        /// <summary>
        /// Результаты работы всех программ лояльности
        /// </summary>
        public List<LoyaltyProgramResult>? ProgramResults { get; set; }
    }
}
