/*
 * Declares the two combo service calls: fetching combo specifications, and checking a filled combo
 * for its price.
 */
using Brarovo.Front.Api.Integration.Combo.Common;
using Brarovo.Front.Api.Integration.Combo.Rest.ComboCheckAndPrice;
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.Integration.Combo
{
    public interface IComboSpecificationClient
    {
        IReadOnlyList<ComboSpecification> GetCombos();

        decimal CheckComboRequest(Guid sourceActionId, string comboSize, List<ComboGroupInfo> comboItems);
    }
}
