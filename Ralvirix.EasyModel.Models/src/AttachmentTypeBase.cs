/*
 * Abstract catalogue entry for an attachment kind, carrying a display name, a variant id and a
 * proposed persistent address, and creating attachments through Instantiate.
 */
using prirotra.DotNet;
using Ralvirix.Environment.Models;

namespace Ralvirix.EasyModel.Models
{
    public abstract class AttachmentTypeBase : NamedBase, IProposesPersistentAdress
    {
        public const int VARIANT_PINS_SINGLE = 0;

        /// <summary>
        /// The default entry is the single articulator pins variant with the address
        /// "artpinssingle".
        /// </summary>
        public static readonly AttachmentTypeBase Default =
            new AttachmentType_ArticulatorPins(Ralvirix.Models.Data.CatalogueTexts.AttachmentType_Articulator_Single,
                VARIANT_PINS_SINGLE, "artpinssingle");

        public AttachmentTypeBase(string name, int variantId, string proposedPersistentAdress)
        {
            Name = name;
            VariantId = variantId;
            ProposedPersistentAdress = proposedPersistentAdress;
        }

        public string ProposedPersistentAdress { get; }

        public int VariantId { get; }

        public abstract AttachmentBase Instantiate();
    }
}
