/*
 * Abstract base for articulator pin attachments that adds a BaseWidth parameter, serialized as
 * "param-a", and locks Y positioning.
 */
using System.Runtime.Serialization;
using prirotra.DotNet;
using Ralvirix.Models.Data;

namespace Ralvirix.EasyModel.Models
{
    [DataContract]
    public abstract class Attachment_ArticulatorPins : AttachmentBase
    {
        public Attachment_ArticulatorPins()
        {
            // Defaults to 4, with a range from just above 2.5 up to 10; subclasses reset these
            // limits after this constructor runs.
            BaseWidth = new NumberParameter
            {
                Name = CatalogueTexts.Attachment_BaseWidth,
                Value = 4f,
                Min = 2.50001f,
                Max = 10f
            };
            AddParameters(false, BaseWidth);
        }

        public override bool CanChangePositionY { get; } = false;

        [DataMember(Name = "param-a")]
        public NumberParameter BaseWidth { get; }
    }
}
