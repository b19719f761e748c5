/*
 * Base for a part owned by an attachment, placed in a pose hierarchy and carrying its own lazily
 * generated geometry. Physical calls GeneratePhysical while its cache is null, reports failures
 * through ErrorHandling and leaves null; setting null forces regeneration on the next read. Parent
 * and its jaw must be set before InBone is read, which BottomHeight does when IsUsingBottomHeight
 * is true.
 */
using System;
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using HelixToolkit.SharpDX.Core;
using Ralvirix.EasyModel.Localization;

namespace Ralvirix.EasyModel.Models
{
    public abstract class AttachmentHolderBase : ModelBase, SharpDxIinPoseHierarchy
    {
        private PhysicalGeometry _Physical;

        public int JawBoneTypeId { get; set; }

        public bool IsUsingBottomHeight { get; set; } = true;
        public float Radius { get; set; } = 5;
        public float Height { get; set; } = 8;

        /// <summary>
        /// Ray start height: BottomHeight 3 gives -2.96, and with IsUsingBottomHeight false it is
        /// 0.04.
        /// </summary>
        public float LengthTestLocalY => -BottomHeight + 0.04f;

        public SharpDxPose PoseLocal { get; set; }

        public SharpDxIinPoseHierarchy PoseParent { get; set; }

        public AttachmentBase Parent { get; internal set; }

        public PhysicalGeometry Physical
        {
            get
            {
                if (_Physical == null)
                {
                    try
                    {
                        _Physical = GeneratePhysical();
                    }
                    catch (Exception e)
                    {
                        ErrorHandling.DealMessageError(e, 1);
                    }
                }

                return _Physical;
            }
            set
            {
                _Physical = value;
                RaisePropertyChanged(nameof(Physical));
            }
        }

        protected JawBone InBone => Parent.InJaw.Bones[JawBoneTypeId];

        public float BottomHeight => IsUsingBottomHeight ? InBone.BottomHeight : 0;

        protected abstract PhysicalGeometry GeneratePhysical();
    }
}
