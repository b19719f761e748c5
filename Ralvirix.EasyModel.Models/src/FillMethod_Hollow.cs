/*
 * Forwards a name and proposed persistent address to the FillMethod base, adding no behaviour of
 * its own.
 */
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models
{
    public class FillMethod_Hollow : FillMethod
    {
        public FillMethod_Hollow()
            : base(CatalogueTexts.FillMethod_Hollow, "hollow")
        {
        }

        /// <summary>
        /// Lets callers replace both defaults, the catalogue text and "hollow".
        /// </summary>
        public FillMethod_Hollow(string name, string proposedPersistentAdress)
            : base(name, proposedPersistentAdress)
        {
        }

    }
}
