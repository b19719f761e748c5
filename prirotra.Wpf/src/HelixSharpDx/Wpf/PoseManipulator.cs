/*
 * A transform manipulator whose target matrix can also be read and written as a pose of either of
 * two types. Each pose property builds a fresh pose from TargetMatrix on every read and writes
 * TargetMatrix on every set, so TargetMatrix is the only stored state.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx.Wpf;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace prirotra.HelixSharpDx.Wpf
{
    [Obsolete("the pose restriction should be done by the user")]
    public class PoseManipulator : TransformManipulator3DThatMakesSense
    {
        public PoseManipulator()
        {
            // Disables the scale handles on all three axes, leaving translation and rotation.
            IsScaleAxisEnabled = new bool[] { false, false, false };
        }

        [Obsolete("use the Pose property")]
        public SharpDxPose ThePose
        {
            get
            {
                return new SharpDxPose(this.TargetMatrix);
            }
            set
            {
                this.TargetMatrix = value.ToMatrix();
            }
        }

        public prirotra.DotNet.Pose TargetPose
        {
            get
            {
                return new prirotra.DotNet.Pose(this.TargetMatrix.ToDotNet());
            }
            set
            {
                this.TargetMatrix = value.ToMatrix().ToSharpDX();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The pose properties have no storage of their own, so a TargetMatrix change is
            // reported as a change of both, letting bindings to them refresh.
            if (e.Property.Name == nameof(TargetMatrix))
            {
                RaisePropertyChanged(nameof(ThePose));
                RaisePropertyChanged(nameof(TargetPose));
            }
        }
    }
}
