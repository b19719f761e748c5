/*
 * Builds point geometry from a native point cloud handle by copying its position buffer and either
 * its color or its normal buffer into new collections. Both methods return null for a null handle,
 * copy both buffers, and only then let the handle go. The normal variant then remaps each normal
 * into a displayable color.
 */
using System;
using HelixToolkit.SharpDX.Core;
using SharpDX;

namespace prirotra.DotNet.Windows.Converters
{
    /// <summary>
    /// Provides extension methods to convert a <see cref="PointCloudHandle"/> into HelixSharpDx structures.
    /// </summary>
    public static class PointCloudExtensions
    {
        /// <summary>
        /// Converts the <see cref="PointCloudHandle"/> into an <see cref="PointGeometry3D"/>.
        /// Position and color- properties will be utilized for conversion.
        /// </summary>
        public static PointGeometry3D ToHelixSharpDx(this PointCloudHandle handle)
        {
            if (handle == null)
                return null;

            Vector3Collection helixSharpDxPositions = new Vector3Collection();
            handle.GetPositionsUnsafe().ToHelixSharpDx(helixSharpDxPositions);

            Color4Collection helixSharpDxColors = new Color4Collection();
            handle.GetColorsUnsafe().ToHelixSharpDx(helixSharpDxColors);
            // Keeps the handle reachable until both unsafe buffers have been copied, so it cannot
            // be collected while their data is read.
            GC.KeepAlive(handle);

            return new PointGeometry3D
            {
                Positions = helixSharpDxPositions,
                Colors = helixSharpDxColors
            };
        }    
        /// <summary>
        /// Converts the <see cref="PointCloudHandle"/> into an <see cref="PointGeometry3D"/>.
        /// Position and normal- properties will be utilized for conversion.
        /// Normals will be added as color-information to the geometry (visualizing the normal-orientation).
        /// </summary>
        public static PointGeometry3D ToHelixSharpDx_VisualizeNormals(this PointCloudHandle handle)
        {
            if (handle == null)
                return null;

            Vector3Collection helixSharpDxPositions = new Vector3Collection();
            handle.GetPositionsUnsafe().ToHelixSharpDx(helixSharpDxPositions);

            Color4Collection helixSharpDxColors = new Color4Collection();
            // Normals go through the color overload, so three-component normals arrive with alpha
            // 1.
            handle.GetNormalsUnsafe().ToHelixSharpDx(helixSharpDxColors);
            GC.KeepAlive(handle);

            // Maps each component from -1..1 to 0..1: a normal (0,0,-1) with alpha 1 becomes the
            // color (0.5,0.5,0,1).
            for (int i = 0; i < helixSharpDxColors.Count; i++)
                helixSharpDxColors[i] = (helixSharpDxColors[i] + Color4.White) * 0.5f;

            return new PointGeometry3D
            {
                Positions = helixSharpDxPositions,
                Colors = helixSharpDxColors
            };
        }
    }
}
