/*
 * Attachment type base whose constructor always fixes the variant id to 0.
 */
namespace Ralvirix.EasyModel.Models
{
    public abstract class LessRidiculousAttachmentTypeBase : AttachmentTypeBase
    {
        public LessRidiculousAttachmentTypeBase(string name, string proposedPersistentAdress) : base(name, 0, proposedPersistentAdress)
        {
        }
    }
}
