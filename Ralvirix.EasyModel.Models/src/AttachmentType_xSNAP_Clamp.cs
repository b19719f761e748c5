/*
 * Catalogue entry for the xSNAP clamp, with a localized name and address "xsnap-clamp", creating
 * Attachment_xSNAP_Clamp instances.
 */
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.EasyModel.Models
{
    public class AttachmentType_xSNAP_Clamp : AttachmentType_xSNAP_Base
    {
        public AttachmentType_xSNAP_Clamp() : base(Strings.AttachmentType_xSNAP_Clamp, "xsnap-clamp")
        {
        }

        public override AttachmentBase Instantiate()
        {
            return new Attachment_xSNAP_Clamp();
        }
    }
}
