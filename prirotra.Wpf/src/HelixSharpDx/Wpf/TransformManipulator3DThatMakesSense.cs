/*
 * Subclasses LocalTransformManipulator3D without adding members, so it behaves exactly like its
 * base.
 */
using HelixToolkit.Wpf.SharpDX;
using System;

namespace prirotra.HelixSharpDx.Wpf
{
    [Obsolete("use the base class instead")]
    public class TransformManipulator3DThatMakesSense : LocalTransformManipulator3D
    {
    }
}
