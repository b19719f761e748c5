/*
 * Catalogue entry for the xSNAP bar, with a localized name and address "xsnap-bar", creating
 * Attachment_xSNAP_Bar instances.
 */
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.EasyModel.Models
{
    public class AttachmentType_xSNAP_Bar : AttachmentType_xSNAP_Base
    {
        public AttachmentType_xSNAP_Bar() : base(Strings.AttachmentType_xSNAP_Bar, "xsnap-bar")
        {
        }

        public override AttachmentBase Instantiate()
        {
            return new Attachment_xSNAP_Bar();
        }
    }
}
