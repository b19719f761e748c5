/*
 * Catalogue entry for plate attachments whose variant id also serves as the jaw bone id.
 */
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models
{
    public class AttachmentType_Plate0 : AttachmentTypeBase
    {
        public PhysicalGeometry Mesh { get; set; }

        public AttachmentType_Plate0(string name, int variantId, string proposedPersistentAdress) : base(name,
            variantId, proposedPersistentAdress)
        {
            // Variant 0 fills the name's {0} with the maxilla text, and variant 1 fills it with
            // the mandible text.
            if (variantId == 0)
                Name = string.Format(Name, CatalogueTexts.ScanType_Maxilla);
            if (variantId == 1)
                Name = string.Format(Name, CatalogueTexts.ScanType_Mandible);
        }

        public override AttachmentBase Instantiate()
        {
            // New instances get this entry's Mesh as their Physical.
            return new Attachment_Plate0 {Physical = Mesh, JawBoneTypeId = VariantId};
        }
    }
}
