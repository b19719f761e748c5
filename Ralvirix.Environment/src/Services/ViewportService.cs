/*
 * Creates, once per service instance, the effects manager, the placeholder cube mesh and the
 * shared materials used in the 3D viewports, and builds scene nodes that use them. All materials
 * are built in the constructor and exposed as get-only properties, so every caller receives the
 * same instances, and a change to one of them shows everywhere it is used. Mesh nodes get a new
 * fadeable clay material per node from ViewportResources, while line nodes all share the seam
 * material.
 */
using prirotra.Wpf;
using System.Windows;
using Ralvirix.Environment.Events;
using Prism.Events;
using System.Windows.Media;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using prirotra.HelixSharpDx;
using Color = System.Windows.Media.Color;
using System;
using Ralvirix.Environment.Data;

namespace Ralvirix.Environment.Services
{
    public interface IViewportService
    {
        HelixToolkit.SharpDX.Core.Geometry3D DummyMesh { get; }
        HelixToolkit.SharpDX.Core.EffectsManager EffectsManagerDefault { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_PhongVertexColors { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_Highlight { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_Backface { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_Ghost { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_GhostHighlight { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_Seam { get; }
        HelixToolkit.Wpf.SharpDX.Material Material_Seam3D { get; }

        HelixToolkit.SharpDX.Core.Model.Scene.MeshNode CreateMeshNode(MeshGeometry3D pGeometry, bool smooth = false);

        HelixToolkit.SharpDX.Core.Model.Scene.LineNode CreateLineNode();

        [Obsolete("use ViewportResources")]
        HelixToolkit.Wpf.SharpDX.Material CreateFadeableMaterial(Color? color, bool smooth = false);
    }

    public class ViewportService : IViewportService
    {
        public EffectsManager EffectsManagerDefault { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_PhongVertexColors { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_Highlight { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_Ghost { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_GhostHighlight { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_Seam { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_Seam3D { get; }
        public HelixToolkit.Wpf.SharpDX.Material Material_Backface { get; }
        /// <summary>
        /// Returned as the base Geometry3D type, while the concrete mesh stays in _DummyMesh.
        /// </summary>
        public Geometry3D DummyMesh => _DummyMesh;

        protected HelixToolkit.Wpf.SharpDX.Material _MaterialFallback;
        protected MeshGeometry3D _DummyMesh;
        /// <summary>
        /// Shared flat-shading switch. The fixed materials use it directly, while the vertex-colour
        /// material uses its inverse and so shades smoothly.
        /// </summary>
        protected const bool SHADE_FLAT = true;

        public ViewportService()
        {
            // Routes HelixToolkit's own log output through the trace logger.
            EffectsManagerDefault = new DefaultEffectsManager(new HelixToolkitTraceLogger());
            MeshBuilder builder = new MeshBuilder();

            // The cube is scaled by 2 on every axis, and then its bounding-box centre is passed to
            // MoveOrigin, so the placeholder is placed relative to its own bounds.
            builder.AddCube(BoxFaces.All);
            builder.Scale(2.0, 2.0, 2.0);
            _DummyMesh = builder.ToMeshGeometry3D();
            _DummyMesh.MoveOrigin(_DummyMesh.Bound.Center);
            // A blending factor of 1.0 takes the surface colour fully from vertex colours, with
            // white ambient and diffuse.
            Material_PhongVertexColors = new PhongMaterial
            {
                VertexColorBlendingFactor = 1.0,
                AmbientColor = Color4.White,
                DiffuseColor = Color4.White,
                SpecularColor = ViewportResources.DEFAULT_SPECULAR_COLOR,
                SpecularShininess = ViewportResources.DEFAULT_SPECULAR_EXPONENT,
                EnableFlatShading = !SHADE_FLAT
            };

            // Opaque magenta with vertex colours ignored and shininess 32.
            _MaterialFallback = new PhongMaterial
            {
                VertexColorBlendingFactor = 0.0,
                AmbientColor = Color4.White,
                DiffuseColor = new Color4(1f, 0f, 1f, 1f),
                SpecularColor = ViewportResources.DEFAULT_SPECULAR_COLOR,
                SpecularShininess = 32f,
            };

            // The highlight and backface materials share one layout: diffuse from the named
            // colour, an emissive copy of that colour passed through ChangeIntensity (0.25 here,
            // 0.5 for backfaces), and shininess 64.
            Material_Highlight = new PhongMaterial
            {
                VertexColorBlendingFactor = 0.0,
                AmbientColor = Color4.White,
                DiffuseColor = ViewportResources.Color_Highlight.ToColor4(),
                EmissiveColor = ViewportResources.Color_Highlight.ToColor4().ChangeIntensity(0.25f),
                SpecularColor = ViewportResources.DEFAULT_SPECULAR_COLOR,
                SpecularShininess = 64f,
                EnableFlatShading = SHADE_FLAT
            };
            Material_Backface = new PhongMaterial
            {
                VertexColorBlendingFactor = 0.0,
                AmbientColor = Color4.White,
                DiffuseColor = ViewportResources.Color_Backface.ToColor4(),
                EmissiveColor = ViewportResources.Color_Backface.ToColor4().ChangeIntensity(0.5f),
                SpecularColor = ViewportResources.DEFAULT_SPECULAR_COLOR,
                SpecularShininess = 64f,
                EnableFlatShading = SHADE_FLAT
            };
            // Diffuse black at alpha 0.7 with the primary colour as emissive.
            Material_GhostHighlight = new PhongMaterial
            {
                DiffuseColor = new Color4(0f, 0f, 0f, 0.7f),
                EmissiveColor = ViewportResources.Color_Primary.ToColor4(),
                EnableFlatShading = SHADE_FLAT
            };
            Material_Ghost = new DiffuseMaterial()
            {
                DiffuseColor = ViewportResources.Color_Ghost.ToColor4(),
                EnableFlatShading = SHADE_FLAT
            };
            // Line material for seams, 2 units thick, with distance fading and smoothing off.
            // Material_Seam3D below uses the same colour for mesh geometry.
            Material_Seam = new LineMaterial()
            {
                Color = ViewportResources.Color_HighlightAlt,
                Thickness = 2,
                EnableDistanceFading = false,
                Smoothness = 0
            };
            Material_Seam3D = new DiffuseMaterial()
            {
                DiffuseColor = ViewportResources.Color_HighlightAlt.ToColor4()
            };
        }

        /// <summary>
        /// The caller's geometry goes into a node that culls back faces and is excluded from hit
        /// tests. The interface gives smooth a default of false but this method does not, so calls
        /// made through the concrete type must pass it.
        /// </summary>
        public HelixToolkit.SharpDX.Core.Model.Scene.MeshNode CreateMeshNode(MeshGeometry3D pGeometry, bool smooth)
        {
            HelixToolkit.SharpDX.Core.Model.Scene.MeshNode mesh = new HelixToolkit.SharpDX.Core.Model.Scene.MeshNode();
            mesh.Geometry = pGeometry;
            mesh.CullMode = SharpDX.Direct3D11.CullMode.Back;
            mesh.IsHitTestVisible = false;
            mesh.Material = ViewportResources.CreateFadeableMaterial(ViewportResources.Color_Clay, smooth);
            return mesh;
        }

        public HelixToolkit.SharpDX.Core.Model.Scene.LineNode CreateLineNode()
        {
            HelixToolkit.SharpDX.Core.Model.Scene.LineNode line = new HelixToolkit.SharpDX.Core.Model.Scene.LineNode();
            line.IsHitTestVisible = false;
            // Every line node gets the same Material_Seam instance, so changing its colour or
            // thickness affects all seams.
            line.Material = Material_Seam;
            return line;
        }

        public HelixToolkit.Wpf.SharpDX.Material CreateFadeableMaterial(Color? color, bool smooth = false)
        {
            return ViewportResources.CreateFadeableMaterial(color, smooth);
        }
    }
}
