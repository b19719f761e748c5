/*
 * Abstract attachment type with no members of its own beyond a constructor that forwards its
 * arguments to the base.
 */
using prirotra.DotNet;
using HelixToolkit.Wpf.SharpDX;

namespace Ralvirix.EasyModel.Models
{
    public abstract class AttachmentType_xSNAP_Base : LessRidiculousAttachmentTypeBase
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public AttachmentType_xSNAP_Base(string name, string proposedPersistentAdress) : base(name, proposedPersistentAdress)
        {
        }
    }
}
