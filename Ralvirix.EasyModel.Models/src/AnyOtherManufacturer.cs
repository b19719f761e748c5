/*
 * Implant manufacturer entry whose display name is set from a localized string after base
 * construction.
 */
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;

namespace Ralvirix.EasyModel.Models
{
    public class AnyOtherManufacturer : ImplantManufacturer
    {
        public AnyOtherManufacturer() : base()
        {
            Name = Strings.OrderConfigurator_ImplantDialogue_AnyOtherManufacturerMore;
        }
    }
}
