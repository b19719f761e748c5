/*
 * Models a gingiva cut on a jaw. It holds a surface seam, shape parameters, and four derived
 * meshes (keep shape, kept part, analogue and lid) that are generated on first read and dropped
 * when the seam or cache changes. The generators here all return null, so derived classes supply
 * the geometry. CombineWith uses these meshes to change a given result mesh: it carves implant
 * socket protections out of the analogue and keep shape, records the part of the result inside the
 * keep shape, then removes the analogue from the result. Start and End stay ordered while
 * StartEndDefined is set.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.MeshHelixSharpDx;
using Ralvirix.EasyModel.Models.Operations;
using HelixToolkit.SharpDX.Core;
using Ralvirix.Models;
using Ralvirix.Models.Data;
using Ralvirix.Environment.Models;
using prirotra.Mesh.Sharp;
using prirotra.HelixSharpDx;

namespace Ralvirix.EasyModel.Models
{
    [DataContract]
    public class GingivaCut : PhysicalObjectBase, IHasSurfaceSeam
    {
        private PhysicalGeometry _KeepShape;
        private double _Spacing = 0.05;
        private PhysicalGeometry _Kept;
        /// <summary>
        /// Serialized copy of JawBoneTypeId, kept in step by JawBoneTypeIdChanged and written back
        /// after deserialization; it stays -1 until a jaw type is set.
        /// </summary>
        [DataMember(Name = "jaw-bone-type-id")]
        protected int _SavedJawBoneTypeId = -1;

        protected MeshHandle _Analogue;
        private MeshHandle _Lid;

        #region Debugging Assistance
        /// <summary>
        /// Shows the kept part when one can be generated, as a Phong-broken copy so the stored mesh
        /// is left as it is, and otherwise falls back to the keep shape. Reading this triggers
        /// generation of Kept and possibly KeepShape. If building the copy fails, the error is
        /// reported and Kept's own geometry is returned.
        /// </summary>
        public override MeshGeometry3D Agent
        {
            get
            {
                var geometry = Kept ?? KeepShape;
                if (ReferenceEquals(geometry, Kept))
                {
                    // assuming that Keep "contains" KeepShape
                    try
                    {
                        var result = geometry.At2Mesh.Copy();
                        result.ApplyPhongBreak();
                        return result.ToHelixSharpDx();
                    }
                    catch (Exception e)
                    {
                        e.DealMessageError(true);
                    }
                }
                return geometry?.Geometry;
            }
        }
        public override bool AgentSmooth => true;
        #endregion

        public PhysicalGeometry KeepShape
        {
            // A generation error is reported and swallowed, so the getter returns null and tries
            // to generate again on the next read.
            get
            {
                try
                {
                    if (_KeepShape == null) _KeepShape = GenerateKeepShape();
                }
                catch (Exception e)
                {
                    e.DealMessageError(true);
                }
                return _KeepShape;
            }
            set
            {
                // Setting null, as ClearCache does, makes the next read regenerate the shape.
                _KeepShape = value;
                RaisePropertyChanged(nameof(KeepShape));
                // raise additional notifications via OnPropertyChanged below
            }
        }

        /// <summary>
        /// Kept, Analogue and Lid regenerate on each read while null; unlike KeepShape, errors from
        /// their generators reach the caller.
        /// </summary>
        public PhysicalGeometry Kept { get => _Kept ?? (_Kept = GenerateKept()); set => SetProperty(ref _Kept, value); }
        public MeshHandle Analogue { get => _Analogue ?? (_Analogue = GenerateAnalogue()); set => SetProperty(ref _Analogue, value); } // not serialized, not a PhyiscalGeometry
        public MeshHandle Lid { get => _Lid ?? (_Lid = GenerateLid()); set => SetProperty(ref _Lid, value); } // not serialized, not a PhysicalGeometry

        [DataMember(Name = "spacing")]
        public double Spacing
        {
            get
            {
                return _Spacing;
            }
            set
            {
                SetProperty(ref _Spacing, value);
            }
        }

        [DataMember(Name = "start")]
        public double Start
        {
            get
            {
                return _Start;
            }
            set
            {
                SetProperty(ref _Start, value, () =>
                {
                    OnStartChanged();
                });
            }
        }

        [DataMember(Name = "end")]
        public double End
        {
            get
            {
                return _End;
            }
            set
            {
                SetProperty(ref _End, value, () =>
                {
                    OnEndChanged();
                });
            }
        }

        [DataMember(Name = "start-end-defined")]
        public bool StartEndDefined
        {
            get
            {
                return _StartEndDefined;
            }
            set
            {
                SetProperty(ref _StartEndDefined, value);
            }
        }

        [DataMember(Name = "start-angle")]
        public double StartAngle
        {
            get
            {
                return _StartAngle;
            }
            set
            {
                SetProperty(ref _StartAngle, value);
            }
        }

        [DataMember(Name = "end-angle")]
        public double EndAngle
        {
            get
            {
                return _EndAngle;
            }
            set
            {
                SetProperty(ref _EndAngle, value);
            }
        }

        [DataMember(Name = "start-roll-angle")]
        public double StartRollAngle
        {
            get
            {
                return _StartRollAngle;
            }
            set
            {
                SetProperty(ref _StartRollAngle, value);
            }
        }

        [DataMember(Name = "end-roll-angle")]
        public double EndRollAngle
        {
            get
            {
                return _EndRollAngle;
            }
            set
            {
                SetProperty(ref _EndRollAngle, value);
            }
        }

        [DataMember(Name = "floor-angle")]
        public double FloorAngle
        {
            get
            {
                return _FloorAngle;
            }
            set
            {
                SetProperty(ref _FloorAngle, value);
            }
        }

        [DataMember(Name = "floor-angle-along")]
        public double FloorAngleAlong
        {
            get
            {
                return _FloorAngleAlong;
            }
            set
            {
                SetProperty(ref _FloorAngleAlong, value);
            }
        }

        [DataMember(Name = "width-in")]
        public double WidthIn
        {
            get
            {
                return _WidthIn;
            }
            set
            {
                SetProperty(ref _WidthIn, value);
            }
        }

        [DataMember(Name = "width-out")]
        public double WidthOut
        {
            get
            {
                return _WidthOut;
            }
            set
            {
                SetProperty(ref _WidthOut, value);
            }
        }

        [DataMember(Name = "height")]
        public double Height
        {
            get
            {
                return _Height;
            }
            set
            {
                SetProperty(ref _Height, value);
            }
        }

        [DataMember(Name = "rounded")]
        public bool Rounded
        {
            get
            {
                return _Rounded;
            }
            set
            {
                SetProperty(ref _Rounded, value);
            }
        }

        /// <summary>
        /// The obsolete type is kept through a persistent reference serialized under type; the
        /// constructor sets the flat default.
        /// </summary>
        [DataMember(Name = "type")]
        private PersistentReference<GingivaCutType> _TypeRef = new PersistentReference<GingivaCutType>();

        [Obsolete("use inheritance")]
        public GingivaCutType Type
        {
            get
            {
                return _TypeRef.Data;
            }

            set
            {
                _TypeRef.Data = value;
                RaisePropertyChanged(nameof(Type));
            }
        }

        /// <summary>
        /// Minimum gap kept between Start and End while StartEndDefined is true.
        /// </summary>
        protected const double LIMIT_SPACING = 0.001;
        /// <summary>
        /// Passed to ClearCache, this keeps the lid while the other derived meshes are dropped.
        /// </summary>
        public const int CACHE_CLEAR_KEEP_LID = 1;

        private double _Start;
        private double _End;
        private bool _StartEndDefined;
        private double _StartAngle;
        private double _EndAngle;
        private double _StartRollAngle;
        private double _EndRollAngle;
        private double _FloorAngle;
        private double _FloorAngleAlong;        
        private double _WidthIn = 5.0;
        private double _WidthOut = 5.0;
        private double _Height = 10.0;
        private bool _Rounded = true;

        [DataMember(Name = "surface-seam")]
        private SurfaceSeam _TheSurfaceSeam = new SurfaceSeam();
        public SurfaceSeam TheSurfaceSeam => _TheSurfaceSeam;
        public float ProposedSurfaceSeamThickness => 1f / 32f;

        #region Construction
        /// <summary>
        /// Subscribing here means a seam change clears the derived meshes through UpdateCutMesh.
        /// </summary>
        public GingivaCut()
        {
            Type = GingivaCutType.Default;
            Name = "Gingiva";

            TheSurfaceSeam.PropertyChanged += SeamPropChanged;
        }

        /// <summary>
        /// Change events named * are ignored; every other seam property change clears the derived
        /// meshes.
        /// </summary>
        protected virtual void SeamPropChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "*") // I'm not sure why this issue with {"*"} arises, but very often it does. Characteristic of editing XAML? WPF bug?
            {
                UpdateCutMesh();
            }
        }
        #endregion

        #region Serialization Proper
        [OnDeserialized()]
        private void GingivaCut_OnDeserialized(StreamingContext streamingContext)
        {
            JawBoneTypeId = _SavedJawBoneTypeId;            
        }
        #endregion

        #region Generation Proper
        /// <summary>
        /// The base generators produce no geometry; derived classes override them to build the
        /// actual meshes.
        /// </summary>
        protected virtual MeshHandle GenerateAnalogue()
        {
            return null;
        }
        protected virtual PhysicalGeometry GenerateKeepShape()
        {
            return null;
        }
        protected virtual PhysicalGeometry GenerateKept()
        {
            return null;
        }
        protected virtual MeshHandle GenerateLid()
        {
            return null;
        }

        /// <summary>
        /// Does nothing while InOrder is null; otherwise clears the cached meshes, with
        /// cacheClearOp read as in ClearCache.
        /// </summary>
        protected void UpdateCutMesh(int cacheClearOp = 0)
        {
            if (InOrder == null)
                return;

            ClearCache(cacheClearOp);
        }
        #endregion
        #region Fundamental Operations
        /// <summary>
        /// Changes to KeepShape or Kept also announce Agent, since the agent mesh is derived from
        /// them.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.Is(nameof(KeepShape)))
            {
                RaisePropertyChanged(nameof(Agent));
            }
            if (args.Is(nameof(Kept)))
            {
                RaisePropertyChanged(nameof(Agent));
            }
        }

        /// <summary>
        /// Lid is dropped unless the variant is CACHE_CLEAR_KEEP_LID, while keep shape, kept part
        /// and analogue are dropped in every case and regenerate on the next read.
        /// </summary>
        public override void ClearCache(int variant = 0)
        {
            if (variant != CACHE_CLEAR_KEEP_LID)
                Lid = null;
            KeepShape = null;
            Kept = null;
            Analogue = null;
            RaisePropertyChanged(nameof(Agent));
        }
        #endregion

        /// <summary>
        /// Works only for a jaw of the same type and changes currentResult in place. Each implant's
        /// socket protection is placed with the jaw base pose combined with the implant's total
        /// pose, then subtracted from the analogue and keep shape. Kept is taken from currentResult
        /// before the final subtraction, because it needs the unmodified result.
        /// </summary>
        public void CombineWith(ref MeshHandle currentResult, JawBone p, OrderPrintCreatable order, ToothSpotModifierBase[] modifiers)
        {
            // do not combine with the other jaw: not only don't they mismatch, but also we currently don't know the print intensity (Context)
            if (JawBoneTypeId!=p.JawBoneTypeId)
                return; // do not combine with the other Jaw

            ErrorHandling.Require(Analogue, nameof(Analogue));
            ErrorHandling.Require(KeepShape, nameof(KeepShape));

            var gingivaAnalogue = Analogue;
            var gingivaKeepShape = KeepShape.At2Mesh;

            foreach (var modifier in modifiers)
                if (modifier is Implant implant)
                {
                    // Implants without socket protection, or with none set, leave both meshes
                    // unchanged.
                    if (implant.TheSocketProtection?.IsAny != true)
                        continue;
                    try
                    {
                        ErrorHandling.Require(implant.SocketProtectionAnalogue, nameof(implant.SocketProtectionAnalogue));
                        ErrorHandling.Require(implant.SocketProtectionPotentialAnalogue, nameof(implant.SocketProtectionPotentialAnalogue));
                        var operationColumnToJawTransformation = (p.BasePose + implant.PoseTotal()).ToMatrix().ToDoubleArray();  // the tricky part
                        gingivaAnalogue = BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
                            new BooleanOperations.Parameters(gingivaAnalogue, Constants.IDENTITY_ARRAY, implant.SocketProtectionAnalogue, operationColumnToJawTransformation, 0.0078125));

                        gingivaKeepShape = BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
                            new BooleanOperations.Parameters(gingivaKeepShape, Constants.IDENTITY_ARRAY, implant.SocketProtectionPotentialAnalogue, operationColumnToJawTransformation, 0.0078125));
                    }
                    catch (BooleanOperations.Failed e)
                    {
                        // A failed Boolean operation goes to the helper; any other exception is
                        // ignored, and if the second subtraction threw, the analogue still keeps
                        // the first.
                        GeometryOperationHelpers.DealBooleanFailed(e);
                    }
                    catch (Exception)
                    {
                        //assumed intersection-free scans where "socket protection" might both exist but have no (fatal) intersection
                        //rare condition, allow it to pass
                    }

                }

            EditOperations.BooleanCleanup(ref gingivaAnalogue, false);
            EditOperations.BooleanCleanup(ref gingivaKeepShape, false);
            // save for display
            var kept = BooleanOperations.Compute(BooleanOperations.OPERATION_INTERSECTION,
                new BooleanOperations.Parameters(currentResult, Constants.IDENTITY_ARRAY, gingivaKeepShape, Constants.IDENTITY_ARRAY, 0.0078125));
            Kept = new PhysicalGeometry(kept);

            currentResult = BooleanOperations.Compute(BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
                new BooleanOperations.Parameters(currentResult, Constants.IDENTITY_ARRAY, gingivaAnalogue, Constants.IDENTITY_ARRAY, 0.0078125));
        }

        /// <summary>
        /// Keeps the name and the serialized id in step with every jaw type change.
        /// </summary>
        protected override void JawBoneTypeIdChanged(int from, int to)
        {
            base.JawBoneTypeIdChanged(from, to);                        
            UpdateName();
            _SavedJawBoneTypeId = to;            
        }

        protected virtual void UpdateName()
        {
        }

        /// <summary>
        /// With StartEndDefined set, an End below Start + LIMIT_SPACING is raised to that value:
        /// Start 3.0 and End set to 2.0 gives End 3.001.
        /// </summary>
        private void OnEndChanged()
        {
            UpdateName();

            if (!StartEndDefined)
                return;

            var first = Start + LIMIT_SPACING;

            if (End < first)
            {
                End = first;
            }
        }

        /// <summary>
        /// The mirror rule moves Start, not End: End 3.0 and Start set to 5.0 gives Start 2.999, so
        /// the bound that just changed is always the one clamped.
        /// </summary>
        private void OnStartChanged()
        {
            UpdateName();

            if (!StartEndDefined)
                return;

            var first = End - LIMIT_SPACING;

            if (Start > first)
            {
                Start = first;
            } 
        }
    }

    /// <summary>
    /// Older type object for gingiva cuts; Default is the flat type that each new GingivaCut is
    /// given in its constructor.
    /// </summary>
    [Obsolete("use inheritance")]
    public class GingivaCutType : NamedBase, IProposesPersistentAdress
    {
        public static readonly GingivaCutType Default = new GingivaCutType()
        {
            Name = CatalogueTexts.GingivaType_Flat,
            ProposedPersistentAdress = "flat",
            IsFlat = true
        };

        public string ProposedPersistentAdress
        {
            get; set;
        }

        public bool IsFlat
        {
            get; set;
        } = false;
    }
}
