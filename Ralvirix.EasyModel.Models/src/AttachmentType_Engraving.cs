/*
 * Catalogue entry for engraving attachments; Instantiate ignores the variant id and always returns
 * a new Attachment_Engraving.
 */
namespace Ralvirix.EasyModel.Models
{
    public class AttachmentType_Engraving : AttachmentTypeBase
    {
        public AttachmentType_Engraving(string name, int variantId, string proposedPersistentAdress) : base(name,
            variantId, proposedPersistentAdress)
        {
        }

        public override AttachmentBase Instantiate()
        {
            return new Attachment_Engraving();
        }
    }
}
