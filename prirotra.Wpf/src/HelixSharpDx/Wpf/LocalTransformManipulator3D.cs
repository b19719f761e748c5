/*
 * Draws a gizmo of arrows, plane handles, rings and scale boxes in a Helix SharpDX scene and turns
 * left-button drags on them into changes of a target matrix. A mouse-down on a handle calls
 * StartTransform, which records the axis and the viewport, builds a drag plane through the hit
 * point and projects the cursor onto that plane. Each mouse move projects the cursor onto the
 * plane again and turns the difference from the previous plane hit into translation, rotation or
 * scale. Those three parts live in separate fields, are recomposed into TargetMatrix after every
 * move, and are rebuilt from TargetMatrix whenever it is set, which also moves the gizmo. Calls
 * must come in the order start, update, stop, because the update methods do nothing until a start
 * has captured.
 */
using prirotra.DotNet;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.SharpDX.Core.Model.Scene;
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using CullMode = SharpDX.Direct3D11.CullMode;
using DiffuseMaterial = HelixToolkit.Wpf.SharpDX.DiffuseMaterial;
using Material = HelixToolkit.Wpf.SharpDX.Material;
using MatrixTransform3D = System.Windows.Media.Media3D.MatrixTransform3D;

namespace prirotra.HelixSharpDx.Wpf
{
    /// <summary>
    /// Group element that holds the gizmo models and reports its own matrix changes through both
    /// dependency properties and INotifyPropertyChanged.
    /// </summary>
    public class LocalTransformManipulator3D : GroupElement3D,
     INotifyPropertyChanged
    {
        private readonly GroupModel3D translationGroup;
        private readonly GroupModel3D dualTranslationGroup;
        private readonly GroupModel3D rotationGroup;
        private readonly GroupModel3D scaleGroup;
        private readonly GroupModel3D ctrlGroup;
        /// <summary>
        /// Decomposed parts of TargetMatrix. TargetMatrixChanged keeps them in step with it, and
        /// ComposeTargetMatrix recombines them as scale, then rotation, then translation.
        /// </summary>
        private SharpDX.Vector3 targetTranslationVector = SharpDX.Vector3.Zero;
        private SharpDX.Matrix targetRotationMatrix = SharpDX.Matrix.Identity;
        private SharpDX.Matrix targetScaleMatrix = SharpDX.Matrix.Identity;
        /// <summary>
        /// Point the drag plane passes through. StartTransform sets it to the plane origin and the
        /// update methods never change it, so the plane stays fixed for the whole drag.
        /// </summary>
        private SharpDX.Vector3 lastHitPosWS; // SS mouse coordinates and hit pos in WS
        /// <summary>
        /// Set once per drag by the plane-normal function passed to StartTransform.
        /// </summary>
        private SharpDX.Vector3 planeNormalWS; // normal of tranformation plane in WS
        private double sizeScale = 1.0f;
        /// <summary>
        /// Axis mask in gizmo-local space, set by ManipulationAxis_set: (1,0,0) for AXIS_X, (1,1,0)
        /// for AXIS_XY.
        /// </summary>
        private SharpDX.Vector3 direction;
        /// <summary>
        /// Last plane hit in world space. Every update measures from it and then replaces it, so
        /// movement is applied step by step rather than from the drag start.
        /// </summary>
        private SharpDX.Vector3 currentHit;
        /// <summary>
        /// True only between a StartTransform that found a plane hit and the next StopTransform.
        /// The update methods return at once while it is false.
        /// </summary>
        private bool isCaptured;
        /// <summary>
        /// Cached inverse of ThisMatrix. Null means it must be recomputed, which OnPropertyChanged
        /// forces whenever a ThisMatrix change is raised.
        /// </summary>
        protected SharpDX.Matrix? _ToTargetSpace = null;
        private readonly Element3D xrayEffect;

        /// <summary>
        /// Axis of the current drag, or AXIS_UNDEFINED when there is none.
        /// </summary>
        private int manipulationAxis = AXIS_UNDEFINED;

        /// <summary>
        /// Single axes 0–2 double as indices into the four model arrays. Plane axes 3–5 map to
        /// dualTranslations by subtracting 3, so AXIS_XZ uses index 0, AXIS_XY index 1 and AXIS_YZ
        /// index 2.
        /// </summary>
        public const int AXES_COUNT = 3;
        public const int AXIS_UNDEFINED = -1;
        public const int AXIS_X = 0;
        public const int AXIS_Y = 1;
        public const int AXIS_Z = 2;
        public const int AXIS_XZ = 3;
        public const int AXIS_XY = 4;
        public const int AXIS_YZ = 5;
        private readonly MeshGeometryModel3D[] translations = new MeshGeometryModel3D[AXES_COUNT];
        private readonly MeshGeometryModel3D[] dualTranslations = new MeshGeometryModel3D[AXES_COUNT];
        private readonly MeshGeometryModel3D[] rotations = new MeshGeometryModel3D[AXES_COUNT];
        private readonly MeshGeometryModel3D[] scales = new MeshGeometryModel3D[AXES_COUNT];
        /// <summary>
        /// One material per axis, shared by that axis's arrow, ring and scale box, so the highlight
        /// applied during a drag tints all three handles of that axis.
        /// </summary>
        private readonly Material[] axesMaterials = new Material[]
        {
            new DiffuseMaterial()
            {
                EnableFlatShading = true,
                DiffuseColor = new SharpDX.Color4(1,0,0,1)
            },
            new DiffuseMaterial()
            {
                EnableFlatShading = true,
                DiffuseColor = new SharpDX.Color4(0,1,0,1)
            },
             new DiffuseMaterial()
            {
                EnableFlatShading = true,
                DiffuseColor = new SharpDX.Color4(0,0,1,1)
            }
        };
        /// <summary>
        /// Half-transparent materials for the plane handles, indexed like dualTranslations.
        /// </summary>
        private readonly Material[] dualAxesMaterials = new Material[]
        {
            new DiffuseMaterial()
            {
                EnableFlatShading = true,
                DiffuseColor = new SharpDX.Color4(1,0,1,0.5f)
            },
            new DiffuseMaterial()
            {
                EnableFlatShading = true,
                DiffuseColor = new SharpDX.Color4(1,1,0,0.5f)
            },
             new DiffuseMaterial()
            {
                EnableFlatShading = true,
                DiffuseColor = new SharpDX.Color4(0,1,1,0.5f)
            }
        };

        /// <summary>
        /// Multiplier that UpdateScale applies to the world-space mouse movement along the axis
        /// before adding it to the scale factor.
        /// </summary>
        public double ScaleSpeed { get; set; } = 1;

        /// <summary>
        /// Raised once when StartTransform captures. A start that has no axis or misses the plane
        /// does not raise it.
        /// </summary>
        public event Action ManipulationStarted;
        /// <summary>
        /// Raised by StopTransform only when a drag had been captured.
        /// </summary>
        public event Action ManipulationFinished;

        /// <summary>
        /// Reports WPF mouse capture, which is tracked separately from the isCaptured flag used by
        /// the drag logic.
        /// </summary>
        public bool IsManipulating
        {
            get
            {
                return IsMouseCaptured;
            }
        }
        /// <summary>
        /// When true, TargetMatrixChanged turns the gizmo with the target's rotation. It is read
        /// only there, so a change shows after the next TargetMatrix update.
        /// </summary>
        public bool IsShowingTargetRotation
        {
            get;
            set;
        }

        /// <summary>
        /// Forwards every dependency property change into the INotifyPropertyChanged path. This is
        /// how DepthBias and TargetMatrix changes reach
        /// OnPropertyChanged(PropertyChangedEventArgs).
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            var name = e.Property.Name;
            RaisePropertyChanged(name);
        }

        /// <summary>
        /// Mouse-up handler shared by all twelve handles.
        /// </summary>
        private void Manipulation_Mouse3DUp(object sender, MouseUp3DEventArgs e)
        {
            StopTransform();
        }

        /// <summary>
        /// Same flag the update methods check, exposed read-only.
        /// </summary>
        public bool IsSoftwareCaptured
        {
            get
            {
                return this.isCaptured;
            }
        }

        /// <summary>
        /// Maps world space into the gizmo's own space. It inverts the scene node's model matrix
        /// once and reuses the result until ThisMatrix changes.
        /// </summary>
        public SharpDX.Matrix ToTargetSpace
        {
            get
            {
                if (_ToTargetSpace == null)
                {
                    var result = this.ThisMatrix.Inverted();
                    _ToTargetSpace = result;
                    return result;
                }
                return (SharpDX.Matrix)_ToTargetSpace;
            }
        }

        /// <summary>
        /// SharpDX uses row vectors, so the target matrix is applied first and the node's matrix
        /// second, which gives the target's placement in world space.
        /// </summary>
        public SharpDX.Matrix TotalMatrix
        {
            get
            {
                return this.TargetMatrix * this.ThisMatrix;
            }
        }

        /// <summary>
        /// Ignores both arguments and returns the target's world position. The start overloads
        /// without a plane origin therefore drag on a plane through the target's centre.
        /// </summary>
        public SharpDX.Vector3 AutomaticPlaneOriginWS(Viewport3DX viewport, SharpDX.Vector2 ss)
        {
            return TotalMatrix.TranslationVector;
        }

        /// <summary>
        /// Common start for all three modes. While a drag is held, a new start returns false. An
        /// undefined axis clears the axis and returns true without capturing, so mouse-downs that
        /// match no handle are accepted but change nothing. Otherwise the method highlights the
        /// handle, stores the viewport, builds the drag plane, and captures only if the start point
        /// projects onto that plane.
        /// </summary>
        protected bool StartTransform(int axis, Viewport3DX viewport, SharpDX.Vector3 planeOriginWS, SharpDX.Vector2 startSS, Func<int, MaterialGeometryModel3D> modelAxisSelector, Func<SharpDX.Vector3> determinePlaneNormal)
        {
            if (isCaptured)
                return false;

            // Must run before modelAxisSelector and determinePlaneNormal, because both read
            // manipulationAxis or direction.
            ManipulationAxis_set(axis);

            if (axis == AXIS_UNDEFINED)
            {
                isCaptured = false;
                return true;
            }


            var model = modelAxisSelector(axis);

            // Saves the material and its colour so StopTransform can restore them. The handle is
            // then brightened by adding gray to its diffuse colour.
            capturedPreviousMaterial = (DiffuseMaterial)model.Material;
            capturedPreviousColor = capturedPreviousMaterial.DiffuseColor;
            capturedPreviousMaterial.DiffuseColor += (SharpDX.Color4)SharpDX.Color.Gray;
            // Set before determinePlaneNormal runs, because the translation and scale normals read
            // the camera from currentViewport.
            currentViewport = viewport;

            lastHitPosWS = planeOriginWS;
            planeNormalWS = determinePlaneNormal();

            // The first plane hit becomes the reference point for the first update. If the ray
            // misses the plane, nothing is captured and the method returns false.
            if (currentViewport.UnProjectOnPlane(startSS, lastHitPosWS, planeNormalWS, out SharpDX.Vector3 initial))
            {
                currentHit = initial;
                isCaptured = true;
                ManipulationStarted?.Invoke();
                return true;
            }
            else
            {
                capturedPreviousMaterial.DiffuseColor = capturedPreviousColor;
                return false;
            }
        }

        /// <summary>
        /// Moves the target by the mouse movement since the last call. The movement is measured on
        /// the drag plane and limited to the chosen axis or plane.
        /// </summary>
        public void UpdateTranslation(SharpDX.Vector2 ss)
        {
            if (!isCaptured)
                return;

            // get new hit position of mouse in WS using plane transformation
            if (currentViewport.UnProjectOnPlane(ss, lastHitPosWS, planeNormalWS, out SharpDX.Vector3 current))
            {
                var delta = current - currentHit;

                // TransformNormal ignores the translation part of ToTargetSpace, so only the
                // direction and length of the movement are carried into gizmo space.
                var deltaT = SharpDX.Vector3.TransformNormal(delta, ToTargetSpace);

                currentHit = current;

                // Multiplying component by component with direction keeps only the allowed parts.
                // A gizmo-space delta of (0.3, -0.2, 0.5) adds (0.3, 0, 0) for AXIS_X and (0.3,
                // -0.2, 0) for AXIS_XY.
                targetTranslationVector += deltaT * direction;

                ComposeTargetMatrix();
            }
        }

        /// <summary>
        /// Turns the target about the ring's axis by the angle between the previous and current
        /// plane hits, as seen from the target's position.
        /// </summary>
        public void UpdateRotation(SharpDX.Vector2 ss)
        {
            if (!isCaptured)
                return;

            // get new hit position of mouse in WS using plane transformation
            if (currentViewport.UnProjectOnPlane(ss, lastHitPosWS, planeNormalWS, out SharpDX.Vector3 current))
            {
                // n and m are unit vectors from the target's position to the previous and to the
                // current hit, both taken into gizmo space.
                var n = SharpDX.Vector3.Normalize(
                    SharpDX.Vector3.TransformCoordinate(currentHit, ToTargetSpace) - targetTranslationVector);

                var m = SharpDX.Vector3.Normalize(
                            SharpDX.Vector3.TransformCoordinate(current, ToTargetSpace) - targetTranslationVector);

                var aCross = SharpDX.Vector3.Cross(m, n);

                var dir = direction;

                currentHit = current;

                // The length of m × n is the sine of the angle between the two vectors, and its
                // dot product with the axis gives the direction of turn. For AXIS_X with n =
                // (0,1,0) and m = (0,0,1): m × n = (-1,0,0), the dot with (1,0,0) is -1, negating
                // it gives sign +1, and asin(1) gives f = π/2. Because asin never exceeds π/2, a
                // single move adds at most a quarter turn.
                var f = (float)(Math.Sign(-SharpDX.Vector3.Dot(dir, aCross)) * Math.Asin(aCross.Length()));


                // The step is appended to the existing rotation. Plane axes 3–5 match no case and
                // leave the rotation unchanged.
                switch (manipulationAxis)
                {
                    case LocalTransformManipulator3D.AXIS_X:
                        targetRotationMatrix *= SharpDX.Matrix.RotationX(f);
                        break;
                    case LocalTransformManipulator3D.AXIS_Y:
                        targetRotationMatrix *= SharpDX.Matrix.RotationY(f);
                        break;
                    case LocalTransformManipulator3D.AXIS_Z:
                        targetRotationMatrix *= SharpDX.Matrix.RotationZ(f);
                        break;
                }

                ComposeTargetMatrix();
            }
        }

        /// <summary>
        /// Grows or shrinks the target's scale by the world-space mouse movement along the chosen
        /// axis since the last call.
        /// </summary>
        public void UpdateScale(SharpDX.Vector2 ss)
        {
            if (!isCaptured)
                return;

            // get new hit position of mouse in WS using plane transformation
            if (currentViewport.UnProjectOnPlane(ss, lastHitPosWS, planeNormalWS, out SharpDX.Vector3 current))
            {
                // World-space movement of the mouse on the drag plane since the last call.
                var m = current - currentHit;

                currentHit = current;

                var dir = SharpDX.Vector3.Zero;
                float delta = 1.0f;
                dir = direction;
                // Only the world component matching the axis index is used, so for AXIS_Y a move
                // of (0.1, 0.4, 0) gives 0.4. Any other axis keeps the default delta of 1.
                switch (manipulationAxis)
                {
                    case AXIS_X:
                        delta = m.X;
                        break;
                    case AXIS_Y:
                        delta = m.Y;
                        break;
                    case AXIS_Z:
                        delta = m.Z;
                        break;
                }


                delta = delta * (float)this.ScaleSpeed;

                // The target's local axes after its rotation. How closely each lines up with
                // direction decides which scale entries change.
                var unitX = SharpDX.Vector3.TransformNormal(SharpDX.Vector3.UnitX, targetRotationMatrix);
                var unitY = SharpDX.Vector3.TransformNormal(SharpDX.Vector3.UnitY, targetRotationMatrix);
                var unitZ = SharpDX.Vector3.TransformNormal(SharpDX.Vector3.UnitZ, targetRotationMatrix);

                var unitXDot = SharpDX.Vector3.Dot(unitX, dir);
                var unitYDot = SharpDX.Vector3.Dot(unitY, dir);
                var unitZDot = SharpDX.Vector3.Dot(unitZ, dir);

                // Each diagonal entry changes by delta weighted by the absolute alignment, so a
                // flipped axis changes the same way as an aligned one. With no rotation, AXIS_Y,
                // the move above and ScaleSpeed 2, delta is 0.8 and only M22 changes, by +0.8.
                targetScaleMatrix.M11 += delta * Math.Abs(unitXDot);
                targetScaleMatrix.M22 += delta * Math.Abs(unitYDot);
                targetScaleMatrix.M33 += delta * Math.Abs(unitZDot);

                ComposeTargetMatrix();
            }
        }

        /// <summary>
        /// May be called with no drag in progress, in which case it only clears the axis. The
        /// colour is restored and ManipulationFinished raised only when a drag had been captured.
        /// </summary>
        public void StopTransform()
        {
            if (isCaptured)
            {
                capturedPreviousMaterial.DiffuseColor = capturedPreviousColor;
                ManipulationFinished?.Invoke();
            }

            ManipulationAxis_set(AXIS_UNDEFINED);

            isCaptured = false;
        }

        /// <summary>
        /// Builds the drag-plane normal in world space. For a plane handle it is the gizmo axis
        /// perpendicular to that plane. For a single axis, the look direction is crossed with the
        /// axis and the result crossed with the axis again. That gives a normal perpendicular to
        /// the axis, so the plane contains the axis and faces the camera as much as it can.
        /// </summary>
        protected SharpDX.Vector3 DeterminePlaneNormalWs_Translation()
        {
            if (manipulationAxis == AXIS_XY)
                return SharpDX.Vector3.TransformNormal(SharpDX.Vector3.UnitZ, ThisMatrix);
            else if (manipulationAxis == AXIS_XZ)
                return SharpDX.Vector3.TransformNormal(SharpDX.Vector3.UnitY, ThisMatrix);
            else if (manipulationAxis == AXIS_YZ)
                return SharpDX.Vector3.TransformNormal(SharpDX.Vector3.UnitX, ThisMatrix);
            else
            {
                SharpDX.Vector3 axis = SharpDX.Vector3.TransformNormal(direction, ThisMatrix);
                return SharpDX.Vector3.Cross(
                    SharpDX.Vector3.Cross(SharpDX.Vector3.Normalize(currentViewport.Camera.CameraInternal.LookDirection)
                        , axis
                        ), axis);
            }
        }

        /// <summary>
        /// The ring's own axis in world space, so the drag plane is the plane of the ring.
        /// </summary>
        protected SharpDX.Vector3 DeterminePlaneNormalWs_Rotation()
        {
            return SharpDX.Vector3.TransformNormal(direction, ThisMatrix);
        }

        /// <summary>
        /// Same construction as the single-axis translation normal, but it uses direction in gizmo
        /// space without transforming it by ThisMatrix.
        /// </summary>
        protected SharpDX.Vector3 DeterminePlaneNormalWs_Scale()
        {
            SharpDX.Vector3 axis = direction;
            return SharpDX.Vector3.Cross(
                SharpDX.Vector3.Cross(SharpDX.Vector3.Normalize(currentViewport.Camera.CameraInternal.LookDirection)
                    , axis
                    ), axis);
        }


        /// <summary>
        /// Row-vector order: scale, then rotate, then translate. Assigning TargetMatrix runs
        /// TargetMatrixChanged, which decomposes the result straight back into the three fields.
        /// </summary>
        private void ComposeTargetMatrix()
        {
            var modelMatrix = this.targetScaleMatrix * this.targetRotationMatrix * SharpDX.Matrix.Translation(targetTranslationVector);
            this.TargetMatrix = modelMatrix;
        }

        /// <summary>
        /// Splits TargetMatrix into scale, rotation and translation so later drags continue from
        /// it. Then it places the gizmo at the target's position, sized by sizeScale and turned
        /// with the target only when IsShowingTargetRotation is set. It runs on every TargetMatrix
        /// set and when the scene node attaches.
        /// </summary>
        protected virtual void TargetMatrixChanged()
        {
            var matrix = this.TargetMatrix;
            matrix.Decompose(out SharpDX.Vector3 scale, out SharpDX.Quaternion rotation, out SharpDX.Vector3 translation);
            targetScaleMatrix = SharpDX.Matrix.Scaling(scale);
            targetRotationMatrix = SharpDX.Matrix.RotationQuaternion(rotation);
            targetTranslationVector = matrix.TranslationVector;

            // The gizmo never takes on the target's scale, so the handles keep their size while
            // the target is resized.
            var cm = (SharpDX.Matrix.Scaling((float)sizeScale) * SharpDX.Matrix.Translation(targetTranslationVector));
            if (IsShowingTargetRotation)
                cm = targetRotationMatrix * cm;
            ctrlGroup.Transform = new MatrixTransform3D(cm.ToMatrix3D());
        }

        /// <summary>
        /// The mouse-down handlers call these overloads, passing the hit point on the handle as the
        /// plane origin.
        /// </summary>
        public bool StartTranslation(int axis, Viewport3DX viewport, SharpDX.Vector3 planeOriginWS, SharpDX.Vector2 startSS)
        {
            return StartTransform(axis, viewport, planeOriginWS, startSS, TranslationModel, DeterminePlaneNormalWs_Translation);
        }

        public bool StartRotation(int axis, Viewport3DX viewport, SharpDX.Vector3 planeOriginWS, SharpDX.Vector2 startSS)
        {
            return StartTransform(axis, viewport, planeOriginWS, startSS, RotationModel, DeterminePlaneNormalWs_Rotation);
        }

        public bool StartScale(int axis, Viewport3DX viewport, SharpDX.Vector3 planeOriginWS, SharpDX.Vector2 startSS)
        {
            return StartTransform(axis, viewport, planeOriginWS, startSS, ScaleModel, DeterminePlaneNormalWs_Scale);
        }

        /// <summary>
        /// Controllary translation
        /// </summary>
        public bool StartTranslation(int axis, Viewport3DX viewport, SharpDX.Vector2 startSS)
        {
            // Uses the target's world position from AutomaticPlaneOriginWS as the plane origin.
            // The overloads below do the same for rotation and scale.
            return StartTranslation(axis, viewport, AutomaticPlaneOriginWS(viewport, startSS), startSS);
        }

        public bool StartRotation(int axis, Viewport3DX viewport, SharpDX.Vector2 startSS)
        {
            return StartRotation(axis, viewport, AutomaticPlaneOriginWS(viewport, startSS), startSS);
        }

        public bool StartScale(int axis, Viewport3DX viewport, SharpDX.Vector2 startSS)
        {
            return StartScale(axis, viewport, AutomaticPlaneOriginWS(viewport, startSS), startSS);
        }
        /// <summary>
        /// Finds which handle was hit. An arrow gives 0–2; otherwise a plane handle gives 3–5 by
        /// adding 3 to its index. A hit on neither leaves AXIS_UNDEFINED, which StartTransform
        /// accepts without capturing.
        /// </summary>
        private void Translation_Mouse3DDown(object sender, MouseDown3DEventArgs e)
        {
            if (!CanBeginTransform(e))
                return;

            var axis = IndexOf(e.HitTestResult.ModelHit, translations);
            if (axis == AXIS_UNDEFINED)
            {
                axis = IndexOf(e.HitTestResult.ModelHit, dualTranslations);
                if (axis != AXIS_UNDEFINED)
                    axis += 3;
            }

            StartTranslation(axis, e.Viewport, e.HitTestResult.PointHit, e.Position.ToVector2());
        }

        /// <summary>
        /// Rings map directly to axes 0–2.
        /// </summary>
        private void Rotation_Mouse3DDown(object sender, MouseDown3DEventArgs e)
        {
            if (!CanBeginTransform(e))
                return;

            var axis = IndexOf(e.HitTestResult.ModelHit, rotations);

            StartRotation(axis, e.Viewport, e.HitTestResult.PointHit, e.Position.ToVector2());
        }

        /// <summary>
        /// Scale boxes map directly to axes 0–2.
        /// </summary>
        private void Scaling_Mouse3DDown(object sender, MouseDown3DEventArgs e)
        {
            if (!CanBeginTransform(e))
                return;

            var axis = IndexOf(e.HitTestResult.ModelHit, scales);

            StartScale(axis, e.Viewport, e.HitTestResult.PointHit, e.Position.ToVector2());
        }

        /// <summary>
        /// Move handlers forward every move. The update methods ignore it unless a drag was
        /// captured.
        /// </summary>
        private void Rotation_Mouse3DMove(object sender, MouseMove3DEventArgs e)
        {
            UpdateRotation(e.Position.ToVector2());
        }

        private void Translation_Mouse3DMove(object sender, MouseMove3DEventArgs e)
        {
            UpdateTranslation(e.Position.ToVector2());
        }

        private void Scaling_Mouse3DMove(object sender, MouseMove3DEventArgs e)
        {
            UpdateScale(e.Position.ToVector2());
        }

        /// <summary>
        /// Maps an axis to its handle: 0–2 to arrows, 3–5 to plane handles at index axis − 3, and
        /// AXIS_UNDEFINED to null.
        /// </summary>
        public MeshGeometryModel3D TranslationModel(int forAxis)
        {
            if (forAxis == AXIS_UNDEFINED)
                return null;

            if (forAxis <= AXIS_Z)
                return translations[forAxis];
            else
                return dualTranslations[forAxis - 3];
        }

        /// <summary>
        /// Accepts 0–2 or AXIS_UNDEFINED. The mouse-down handlers only pass values produced by
        /// IndexOf on the rings.
        /// </summary>
        public MeshGeometryModel3D RotationModel(int forAxis)
        {
            if (forAxis == AXIS_UNDEFINED)
                return null;

            return rotations[forAxis];
        }

        public MeshGeometryModel3D ScaleModel(int forAxis)
        {
            if (forAxis == AXIS_UNDEFINED)
                return null;

            return scales[forAxis];
        }
        [Obsolete("assign TargetMatrix directly")]
        public void Move(Transform3D to)
        {
            TargetMatrix = to.ToMatrix();
        }

        /// <summary>
        /// OnPropertyChanged copies this value to all twelve handle models whenever it changes.
        /// </summary>
        public static readonly DependencyProperty DepthBiasProperty = DependencyProperty.Register("DepthBias", typeof(int), typeof(LocalTransformManipulator3D), new PropertyMetadata(0));

        public int DepthBias
        {
            get { return (int)GetValue(DepthBiasProperty); }
            set { SetValue(DepthBiasProperty, value); }
        }

        private bool[] _IsTranslationAxisEnabled = new bool[] { true, true, true };
        /// <summary>
        /// Each of these setters requires exactly three flags and shows or hides the matching
        /// handles. The array is stored as given, so editing it afterwards changes what the getter
        /// returns but not what is drawn.
        /// </summary>
        public bool[] IsTranslationAxisEnabled
        {
            get
            {
                return _IsTranslationAxisEnabled;
            }
            set
            {
                ErrorHandling.Require(value != null && value.Length == AXES_COUNT, "all 3 axes defined");

                for (int i = 0; i < AXES_COUNT; i++)
                {
                    translations[i].IsRendering = value[i];
                }
                _IsTranslationAxisEnabled = value;
            }
        }

        private bool[] _IsDualTranslationAxisEnabled = new bool[] { true, true, true };
        public bool[] IsDualTranslationAxisEnabled
        {
            get
            {
                return _IsDualTranslationAxisEnabled;
            }
            set
            {
                Preconditions.Require(value != null && value.Length == AXES_COUNT, "all 3 axes defined");

                for (int i = 0; i < AXES_COUNT; i++)
                {
                    dualTranslations[i].IsRendering = value[i];
                }
                _IsDualTranslationAxisEnabled = value;
            }
        }


        private bool[] _IsRotationAxisEnabled = new bool[] { true, true, true };
        public bool[] IsRotationAxisEnabled
        {
            get
            {
                return _IsRotationAxisEnabled;
            }
            set
            {
                Preconditions.Require(value != null && value.Length == AXES_COUNT, "all 3 axes defined");

                for (int i = 0; i < AXES_COUNT; i++)
                {
                    rotations[i].IsRendering = value[i];
                }
                _IsRotationAxisEnabled = value;
            }
        }


        /// <summary>
        /// Starts all false, matching the scale boxes that the constructor hides.
        /// </summary>
        private bool[] _IsScaleAxisEnabled = new bool[AXES_COUNT];
        public bool[] IsScaleAxisEnabled
        {
            get
            {
                return _IsScaleAxisEnabled;
            }
            set
            {
                Preconditions.Require(value != null && value.Length == AXES_COUNT, "all 3 axes defined");

                for (int i = 0; i < AXES_COUNT; i++)
                {
                    scales[i].IsRendering = value[i];
                }
                _IsScaleAxisEnabled = value;
            }
        }

        private DiffuseMaterial capturedPreviousMaterial;
        private SharpDX.Color4 capturedPreviousColor;

        private Viewport3DX currentViewport;

        /// <summary>
        /// Meshes built once in the static constructor and shared by every instance.
        /// </summary>
        private static readonly HelixToolkit.SharpDX.Core.Geometry3D TranslationXGeometry;
        private static readonly HelixToolkit.SharpDX.Core.Geometry3D TranslationXZGeometry;
        private static readonly HelixToolkit.SharpDX.Core.Geometry3D RotationXGeometry;
        private static readonly HelixToolkit.SharpDX.Core.Geometry3D ScalingGeometry;

        public static readonly DependencyProperty TargetMatrixProperty = DependencyProperty.Register("TargetMatrix", typeof(SharpDX.Matrix), typeof(LocalTransformManipulator3D), new PropertyMetadata(SharpDX.Matrix.Identity));

        private SharpDX.Matrix _TargetMatrix = SharpDX.Matrix.Identity;
        /// <summary>
        /// Setting through this property also runs TargetMatrixChanged. The value itself lives in
        /// the dependency property.
        /// </summary>
        public SharpDX.Matrix TargetMatrix
        {
            get
            {
                return (SharpDX.Matrix)GetValue(TargetMatrixProperty);
            }
            set
            {
                SetValue(TargetMatrixProperty, value);
                TargetMatrixChanged();
            }
        }
        /// <summary>
        /// The gizmo node's own model matrix. Setting it raises a change that clears the cached
        /// inverse used by ToTargetSpace.
        /// </summary>
        public SharpDX.Matrix ThisMatrix
        {
            get
            {
                return this.SceneNode.ModelMatrix;
            }
            set
            {
                this.SceneNode.ModelMatrix = value;

                RaisePropertyChanged(nameof(ThisMatrix));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Keeps derived state current. ThisMatrix and TargetMatrix changes also announce
        /// TotalMatrix, a ThisMatrix change drops the cached inverse, and a DepthBias change is
        /// pushed to every handle.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);

            if (args.PropertyName == nameof(ThisMatrix))
            {
                RaisePropertyChanged(nameof(TotalMatrix));

                _ToTargetSpace = null;
            }

            if (args.PropertyName == nameof(TargetMatrix))
            {
                RaisePropertyChanged(nameof(TotalMatrix));
            }

            if (args.PropertyName == nameof(DepthBias))
            {
                for (int i = 0; i < AXES_COUNT; i++)
                {
                    translations[i].DepthBias = DepthBias;
                    dualTranslations[i].DepthBias = DepthBias;
                    rotations[i].DepthBias = DepthBias;
                    scales[i].DepthBias = DepthBias;
                }
            }
        }


        /// <summary>
        /// The callback switches the X-ray post effect on or off directly.
        /// </summary>
        public static readonly DependencyProperty EnableXRayGridProperty = DependencyProperty.Register("EnableXRayGrid", typeof(bool), typeof(LocalTransformManipulator3D), new PropertyMetadata(true, (d, e) =>
        {
            (d as LocalTransformManipulator3D).xrayEffect.IsRendering = (bool)e.NewValue;
        }));

        public bool EnableXRayGrid
        {
            get { return (bool)GetValue(EnableXRayGridProperty); }
            set { SetValue(EnableXRayGridProperty, value); }
        }

        /// <summary>
        /// The callback only stores the value in sizeScale. TargetMatrixChanged reads it the next
        /// time it positions the gizmo.
        /// </summary>
        public static readonly DependencyProperty SizeScaleProperty = DependencyProperty.Register("SizeScale", typeof(double), typeof(LocalTransformManipulator3D), new PropertyMetadata(1.0d, (d, e) =>
        {
            (d as LocalTransformManipulator3D).sizeScale = (double)e.NewValue;
        }));

        public double SizeScale
        {
            get { return (double)GetValue(SizeScaleProperty); }
            set { SetValue(SizeScaleProperty, value); }
        }

        /// <summary>
        /// Builds the four meshes once, all along or around the local X axis. Each instance turns
        /// copies of them onto Y and Z.
        /// </summary>
        static LocalTransformManipulator3D()
        {
            #region Prepare Geometry

            var realTransformBuilder = new HelixToolkit.SharpDX.Core.MeshBuilder();
            float planeAxisLength = 1.5f;
            // Arrow: a shaft from the origin to 1.5 and a head from 1.5 to 1.8 along X, both 0.1
            // across.
            realTransformBuilder.AddArrow(SharpDX.Vector3.UnitX * planeAxisLength,
                new SharpDX.Vector3(1.2f * planeAxisLength, 0, 0), 0.1, 3, 12);
            realTransformBuilder.AddCylinder(SharpDX.Vector3.Zero,
                SharpDX.Vector3.UnitX * planeAxisLength, 0.1, 12);
            TranslationXGeometry = realTransformBuilder.ToMesh();
            // A small minimum octant size lets the octree subdivide around these thin meshes.
            // UpdateOctree rebuilds the octree with that setting.
            TranslationXGeometry.OctreeParameter.MinimumOctantSize = 0.01f;
            TranslationXGeometry.UpdateOctree();

            var planeTransformBuilder = new HelixToolkit.SharpDX.Core.MeshBuilder();
            // Plane handle: a 0.5 by 0.5 square, 0.01 thick, centred at (0.25, 0, 0.25), so it
            // fills the corner between the X and Z arms.
            planeTransformBuilder.AddBox(new SharpDX.Vector3(planeAxisLength, 0, planeAxisLength) / 6,
                planeAxisLength / 3, 0.01, planeAxisLength / 3);
            TranslationXZGeometry = planeTransformBuilder.ToMesh();
            TranslationXZGeometry.OctreeParameter.MinimumOctantSize = 0.01f;
            TranslationXZGeometry.UpdateOctree();


            var rotationBuilder = new HelixToolkit.SharpDX.Core.MeshBuilder();
            // Ring: a closed circle of 32 points placed in the YZ plane, so it turns about X.
            var pos = HelixToolkit.SharpDX.Core.MeshBuilder.GetCircle(32, true)
                .Select(x => new SharpDX.Vector3(0, x.X, x.Y)).ToArray();
            rotationBuilder.AddTube(pos, 0.1, 8, true, false, false);
            RotationXGeometry = rotationBuilder.ToMesh();
            RotationXGeometry.OctreeParameter.MinimumOctantSize = 0.01f;
            RotationXGeometry.UpdateOctree();


            var scaleBuilder = new HelixToolkit.SharpDX.Core.MeshBuilder();
            // Scale handle: a 0.15 cube at 0.8 along X, joined to the origin by a thin four-sided
            // stem.
            scaleBuilder.AddBox(SharpDX.Vector3.UnitX * 0.8f, 0.15, 0.15, 0.15);
            scaleBuilder.AddCylinder(SharpDX.Vector3.Zero, SharpDX.Vector3.UnitX * 0.8f, 0.02, 4);
            ScalingGeometry = scaleBuilder.ToMesh();
            ScalingGeometry.OctreeParameter.MinimumOctantSize = 0.01f;
            ScalingGeometry.UpdateOctree();
            #endregion Prepare Geometry
        }
        /// <summary>
        /// Builds the X-ray effect and twelve handle models, wires each model's mouse events to its
        /// mode's handlers, and turns the Y and Z copies into place.
        /// </summary>
        public LocalTransformManipulator3D()
        {
            const string fxcEffectNames = "ManipulatorXRayGrid";
            xrayEffect = new PostEffectMeshXRayGrid
            {
                EffectName = fxcEffectNames,
                DimmingFactor = 0.8,
                BlendingFactor = 0,
                GridDensity = 4,
                GridColor = Colors.Gray
            };

            // π/2 radians.
            const float degreesAre90 = (float)Math.PI / 2;

            ctrlGroup = new GroupModel3D();

            // t2 turns +X onto +Y and t3 turns +X onto +Z, so index 1 and index 2 of each array
            // use the X-aligned meshes along Y and Z.
            var t2 = SharpDX.Matrix.RotationZ(degreesAre90) * SharpDX.Matrix.RotationY(degreesAre90);
            var t3 = SharpDX.Matrix.RotationY(-degreesAre90) * SharpDX.Matrix.RotationZ(-degreesAre90);

            translationGroup = new GroupModel3D();
            dualTranslationGroup = new GroupModel3D();
            rotationGroup = new GroupModel3D();

            scaleGroup = new GroupModel3D();

            #region create 3 group model

            // Every handle in one mode shares the same down and move handlers. The handler tells
            // the axes apart by finding the hit model in the array.
            for (int i = AXIS_X; i < AXES_COUNT; i++)
            {
                translations[i] = new MeshGeometryModel3D
                {
                    Geometry = TranslationXGeometry,
                    Material = axesMaterials[i],
                    CullMode = CullMode.Back,
                    PostEffects = fxcEffectNames
                };
                translationGroup.Children.Add(translations[i]);

                translations[i].Mouse3DDown += Translation_Mouse3DDown;
                translations[i].Mouse3DMove += Translation_Mouse3DMove;
                translations[i].Mouse3DUp += Manipulation_Mouse3DUp;
            }

            for (int i = AXIS_X; i < 3; i++)
            {
                dualTranslations[i] = new MeshGeometryModel3D
                {
                    Geometry = TranslationXZGeometry,
                    Material = dualAxesMaterials[i],
                    CullMode = CullMode.Back,
                    PostEffects = fxcEffectNames
                };
                dualTranslationGroup.Children.Add(dualTranslations[i]);

                dualTranslations[i].Mouse3DDown += Translation_Mouse3DDown;
                dualTranslations[i].Mouse3DMove += Translation_Mouse3DMove;
                dualTranslations[i].Mouse3DUp += Manipulation_Mouse3DUp;
            }

            for (int i = AXIS_X; i <= AXIS_Z; i++)
            {
                rotations[i] = new MeshGeometryModel3D
                {
                    Geometry = RotationXGeometry,
                    Material = axesMaterials[i],
                    CullMode = CullMode.Back,
                    PostEffects = fxcEffectNames
                };
                rotationGroup.Children.Add(rotations[i]);

                rotations[i].Mouse3DDown += Rotation_Mouse3DDown;
                rotations[i].Mouse3DMove += Rotation_Mouse3DMove;
                rotations[i].Mouse3DUp += Manipulation_Mouse3DUp;
            }

            for (int i = AXIS_X; i <= AXIS_Z; i++)
            {
                scales[i] = new MeshGeometryModel3D
                {
                    Geometry = ScalingGeometry,
                    Material = axesMaterials[i],
                    CullMode = CullMode.Back,
                    PostEffects = fxcEffectNames
                };
                scaleGroup.Children.Add(scales[i]);

                scales[i].Mouse3DDown += Scaling_Mouse3DDown;
                scales[i].Mouse3DMove += Scaling_Mouse3DMove;
                scales[i].Mouse3DUp += Manipulation_Mouse3DUp;

                // Scale boxes start hidden, in step with _IsScaleAxisEnabled.
                scales[i].IsRendering = false;
            }
            #endregion

            #region apply transform for vertical and horizontal group model
            {
                var t2t = new MatrixTransform3D(t2.ToMatrix3D());
                var t3t = new MatrixTransform3D(t3.ToMatrix3D());

                translations[1].Transform = t2t;
                translations[2].Transform = t3t;

                dualTranslations[1].Transform = t2t;
                dualTranslations[2].Transform = t3t;

                rotations[1].Transform = t2t;
                rotations[2].Transform = t3t;

                scales[1].Transform = t2t;
                scales[2].Transform = t3t;
            }
            #endregion

            // All four groups sit under ctrlGroup, whose transform TargetMatrixChanged sets, so
            // they move together.
            ctrlGroup.Children.Add(translationGroup);
            ctrlGroup.Children.Add(dualTranslationGroup);
            ctrlGroup.Children.Add(rotationGroup);
            ctrlGroup.Children.Add(scaleGroup);

            Children.Add(ctrlGroup);

            ((xrayEffect.SceneNode) as NodePostEffectXRayGrid).XRayDrawingPassName = "EffectMeshDiffueXRayGridP3";
            Children.Add(xrayEffect);

            // When the node attaches, the gizmo is repositioned from the current TargetMatrix.
            base.SceneNode.Attached += SceneNode_OnAttached;
            base.SceneNode.Detached += SceneNode_OnDetached;
        }


        /// <summary>
        /// Sets the axis and the direction mask. AXIS_UNDEFINED keeps the previous direction; no
        /// update reads it then because nothing is captured.
        /// </summary>
        protected void ManipulationAxis_set(int to)
        {
            manipulationAxis = to;
            switch (to)
            {
                case AXIS_X:
                    direction = SharpDX.Vector3.UnitX;
                    break;
                case AXIS_Y:
                    direction = SharpDX.Vector3.UnitY;
                    break;
                case AXIS_Z:
                    direction = SharpDX.Vector3.UnitZ;
                    break;
                case AXIS_XY:
                    direction = SharpDX.Vector3.UnitX + SharpDX.Vector3.UnitY;
                    break;
                case AXIS_XZ:
                    direction = SharpDX.Vector3.UnitX + SharpDX.Vector3.UnitZ;
                    break;
                case AXIS_YZ:
                    direction = SharpDX.Vector3.UnitY + SharpDX.Vector3.UnitZ;
                    break;
            }
        }

        private void SceneNode_OnDetached(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Compares by reference against the first three entries and returns AXIS_UNDEFINED when
        /// none match.
        /// </summary>
        protected int IndexOf(object modelHit, MeshGeometryModel3D[] potential)
        {
            for (int i = LocalTransformManipulator3D.AXIS_X; i < LocalTransformManipulator3D.AXES_COUNT; i++)
            {
                if (modelHit == potential[i])
                    return i;
            }
            return LocalTransformManipulator3D.AXIS_UNDEFINED;
        }

        private void SceneNode_OnAttached(object sender, EventArgs e)
        {

            // the scenenode has been created and bound to a viewport, combine matrices
            TargetMatrixChanged();
        }

        /// <summary>
        /// Allows a drag only for mouse input with the left button pressed. Derived classes can
        /// tighten this.
        /// </summary>
        protected virtual bool CanBeginTransform(MouseDown3DEventArgs e)
        {
            if (!(e.OriginalInputEventArgs is MouseEventArgs me))
                return false;

            // starts transform regardless of modifier keys
            if (me.LeftButton != MouseButtonState.Pressed)
                return false;

            return true;
        }

        /// <summary>
        /// Replaces the default group node with one that treats hits on the gizmo's own handles
        /// specially.
        /// </summary>
        protected override SceneNode OnCreateSceneNode()
        {
            return new AlwaysHitGroupNode(this);
        }

        /// <summary>
        /// Scene node that records the twelve handle models when it attaches. When its children are
        /// hit, it singles out the nearest hit on one of those models.
        /// </summary>
        private sealed class AlwaysHitGroupNode : GroupNode
        {
            private readonly LocalTransformManipulator3D manipulator;
            private readonly HashSet<object> models = new HashSet<object>();

            public AlwaysHitGroupNode(LocalTransformManipulator3D manipulator)
            {
                this.manipulator = manipulator;
            }

            protected override bool OnAttach(HelixToolkit.SharpDX.Core.IRenderHost host)
            {
                for (int i = LocalTransformManipulator3D.AXIS_X; i < LocalTransformManipulator3D.AXES_COUNT; i++)
                {
                    models.Add(manipulator.translations[i]);
                    models.Add(manipulator.dualTranslations[i]);
                    models.Add(manipulator.rotations[i]);
                    models.Add(manipulator.scales[i]);
                }
                return base.OnAttach(host);
            }
            /// <summary>
            /// When there are hits, it picks the closest one whose model is a handle and sets that
            /// result's Distance to 0. If no handle was hit, the placeholder with float.MaxValue is
            /// the one set to 0. It returns whatever the base hit test returned.
            /// </summary>
            protected override bool OnHitTest(HelixToolkit.SharpDX.Core.HitTestContext context, SharpDX.Matrix totalModelMatrix, ref List<HelixToolkit.SharpDX.Core.HitTestResult> hits)
            {
                if (base.OnHitTest(context, totalModelMatrix, ref hits))
                {
                    if (hits.Count > 0)
                    {
                        var result = new HelixToolkit.SharpDX.Core.HitTestResult
                        {
                            Distance = float.MaxValue
                        };
                        foreach (var item in hits)
                        {
                            if (models.Contains(item.ModelHit) && item.Distance < result.Distance)
                            {
                                result = item;
                            }
                        }
                        result.Distance = 0;
                    }
                    return true;
                }
                return false;
            }
        }
    }

}
