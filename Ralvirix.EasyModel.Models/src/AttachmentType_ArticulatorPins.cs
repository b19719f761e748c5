/*
 * Catalogue entry for articulator pin and bar attachments, whose variant id selects the attachment
 * class and, for loose bars, the jaw bone.
 */
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models
{
    public class AttachmentType_ArticulatorPins : AttachmentTypeBase
    {
        public AttachmentType_ArticulatorPins(string name, int variantId, string proposedPersistentAdress) : base(name,
            variantId, proposedPersistentAdress)
        {
            // Variants 3 and 4 treat the name as a format string whose {0} receives the maxilla or
            // mandible text.
            if (VariantId == 3)
                Name = string.Format(Name, CatalogueTexts.ScanType_Maxilla);
            if (VariantId == 4)
                Name = string.Format(Name, CatalogueTexts.ScanType_Mandible);
        }

        public override AttachmentBase Instantiate()
        {
            // Variant 3 uses bone 0 and variant 4 uses bone 1; unknown ids yield null.
            return VariantId == 0 ? (AttachmentBase) new Attachment_ArticulatorPins_Single() :
                VariantId == 1 ? (AttachmentBase) new Attachment_ArticulatorPins_Double() :
                VariantId == 2 ? (AttachmentBase) new Attachment_Bar() :
                VariantId == 3 ? new Attachment_LooseBar {JawBoneTypeId = 0} :
                VariantId == 4 ? new Attachment_LooseBar {JawBoneTypeId = 1} :
                null;
        }
    }
}
