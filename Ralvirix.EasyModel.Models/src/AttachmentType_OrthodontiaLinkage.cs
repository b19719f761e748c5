/*
 * Catalogue entry for orthodontic linkage that keeps a name, variant and address, but whose
 * Instantiate returns null instead of an attachment.
 */
using prirotra.Mesh.Sharp;

namespace Ralvirix.EasyModel.Models
{
    public class AttachmentType_OrthodontiaLinkage : AttachmentTypeBase
    {
        public AttachmentType_OrthodontiaLinkage(string name, int variantId, string proposedPersistentAdress) : base(
            name, variantId, proposedPersistentAdress)
        {
        }

        public override AttachmentBase Instantiate()
        {
            return null;
        }
    }
}
