/*
 * Models one jaw, maxilla or mandible depending on its type id, as two quadrants of tooth spots
 * plus scan and base meshes held in lazy caches. Both constructors build the quadrants and then
 * wire the caches into a chain: a Scan change invalidates ScanRepaired and AgentCache, a
 * ScanRepaired change invalidates ScanTransformed, which invalidates MeshSegNetSeams, and a Base
 * change invalidates AgentCache and BaseRepaired. Tooth spots are also addressed by one
 * left-to-right index that runs through quadrant 0 in reverse and then through quadrant 1. The
 * agent shown to the viewer is scan, base or base-analogue geometry, chosen by
 * PreferredJawBonePart.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using prirotra.Mesh.Sharp;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;
using prirotra.Wpf;
using prirotra.Wpf.Dental;
using HelixToolkit.SharpDX.Core;
using HelixToolkit.Wpf.SharpDX;
using Prism.Mvvm;
using Ralvirix.Environment.Data;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using Ralvirix.Models.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Numerics;
using System.Runtime.Serialization;
using SharpDX;

using Quaternion = SharpDX.Quaternion;
using Vector3 = SharpDX.Vector3;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// This JawBone is almost a JawBase.  There are a few differences.
	/// a) not a Part Component
	/// b) initialization hard-codes positions as if it were an mandible.  Thus, can't be a Part component
	/// c) quadrant is stored
	/// d) a jaw contains several quadrants's worth of ToothSpots
	/// </summary>
	[DataContract]
	public class JawBone : TeethHolderBase, IHasSurfaceSeam, IHasAsyncAgent
	{
		/// <summary>
		/// Per-tooth seams from MeshSegNet segmentation of ScanTransformed, rebuilt lazily once
		/// ScanTransformed changes.
		/// </summary>
		public LazyCache<SurfaceSeam[]> MeshSegNetSeams;

		private eJawBonePart _PreferredJawBonePart;

		/// <summary>
		/// Index of concrete <see cref="TeethHolderBase"/>
		/// </summary>
		public const int TYPE_ID_MAXILLA = 0;
		public const int TYPE_ID_MANDIBLE = 1;
		public const int TYPE_COUNT = 2;

        /// <summary>
        /// Takes every vertex of each RemovableBase modifier's physical geometry, moves it into
        /// base space with that modifier's ToBase matrix, and returns the smallest Y. A modifier
        /// whose geometry can't be read is logged and skipped. If none remain, Min on the empty
        /// sequence throws.
        /// </summary>
        public float LowestModifierPositionY
	    {
	        get
	        {
	            var results = Enumerable.Empty<float>();
	            var modifiers = ToothSpotModifiers.CastSelect<RemovableBase>().ToArray();
	            if (modifiers.Length == 0) throw new InvalidOperationException("no modifiers to consider");
	            foreach (var rb in modifiers)
	            {
	                try
	                {
	                    var matrix = rb.ToBase.ToMatrix();
	                    // The Positions access happens here, inside the try, but the transform
	                    // inside Select is deferred until Min enumerates it.
	                    results = results.Concat(rb.ComponentsCache.Value.Physical.Geometry.Positions.Select(t =>
	                       Vector3.TransformCoordinate(t, matrix).Y));
	                }
	                catch (Exception e)
	                {
	                    e.TraceInfoException();
	                }
	            }
	            float result = results.Min();
	            return result;
	        }
	    }

        /// <summary>
        /// Pose of Scan converted into coordinates of Base.
        /// 
        /// The Scan is the visual presentation.  There's nothing stopping this from being
        /// invalid.  Knowing the correct transformation is how to show it.
        /// </summary>
        public SharpDxPose ScanToBasePose
	    {
	        // Used by ScanTransformed to place the repaired scan; BaseToScanPose is its inverse.
	        get { return this.BasePose + this.PoseTotal(); }
	    }

	    public SharpDxPose BaseToScanPose
	    {
	        get { return ScanToBasePose.Inverse; }
	    }

	    public Vector3 ScanCenterTotal
		{
			get
			{
				Preconditions.Require(Scan, "Scan");
				var poseTotal = this.PoseTotal();
				// Uses only the accumulated pose on the bounding-box center, not BasePose.
				var result = Vector3.TransformCoordinate(Scan.Geometry.Bound.Center, poseTotal.ToMatrix());
				return result;
			}
		}

		public float BaseMinimumY
		{
			get
			{
				// Stays -1 when Base can't be evaluated; the error is logged at low verbosity.
				var result = -1f;
				try
				{
					result = Base.Value.Geometry.Bound.Minimum.Y;
				}
				catch (Exception e)
				{
					e.DealMessageError(logVerbosity: ErrorHandling.eLogVerbosity.LOW);
				}
				return result;
			}
		}

		// mainly used by Adapter.  Use BoundCenter instead.
		[Obsolete("confusing to use")]
		public float BottomHeight
		{
			// A base whose lowest Y is -8 gives 8.
			get { return -this.BaseMinimumY; }
		}

		/// <summary>
		/// Selects whether the <see cref="AgentCache"/> shows the Scan, the <see cref="Base"/> or the <see cref="BaseAnalogueDifference"/>
		/// </summary>
		public eJawBonePart PreferredJawBonePart
		{
			get { return this._PreferredJawBonePart; }
			set { SetProperty(ref this._PreferredJawBonePart, value); }
		}

		#region IHasAsyncAgent

		public bool IsAgentAvailable
		{
			get { return true; }
		}

		/// <summary>
		/// Built from FetchAgent; invalidated when PreferredJawBonePart, Scan,
		/// BaseAnalogueDifference or Base changes.
		/// </summary>
		public LazyCache<MeshGeometry3D> AgentCache { get; }

		private LazyCache<MeshGeometry3D> ConstructAgentCache()
		{
			return new LazyCache<MeshGeometry3D>(FetchAgent);
		}

		public override MeshGeometry3D Agent
		{
			// Returns the raw scan geometry, not the part chosen by AgentCache.
			get { return Scan?.Geometry; }
		}

		public override bool AgentSmooth
		{
			get { return true; }
		}

		#endregion

		public SharpDxPose BasePose { get; set; }

		private bool _IsJawRidgeReady = false;

		/// <summary>
		/// Set <see cref="true"/> to trigger teeth to fit the jaw metrics and discard the jaw settings
		/// </summary>
		[DataMember(Name = "is-jaw-ridge-ready")]
		public bool IsJawRidgeReady
		{
			get { return this._IsJawRidgeReady; }
			set { SetProperty(ref this._IsJawRidgeReady, value); }
		}

		private bool _IsScanAutoRepaired;

		[DataMember(Name = "is-scan-auto-repaired-v03")]
		public bool IsScanAutoRepaired
		{
			get { return this._IsScanAutoRepaired; }
			set { SetProperty(ref this._IsScanAutoRepaired, value); }
		}

		private double _SocketHeight = 10.0;

		[DataMember(Name = "socket-height")]
		public double SocketHeight
		{
			get { return this._SocketHeight; }
			set { SetProperty(ref this._SocketHeight, value); }
		}

		private double _SocketOffset = 2;

		[DataMember(Name = "socket-offset")]
		public double SocketOffset
		{
			get => this._SocketOffset;
			// Out-of-range input is clamped: 25 is stored as 20, -15 as -10.
			set => SetProperty(ref this._SocketOffset, System.Math.Clamp(value, -10, 20));
		}

		#region Socket / JawRidge

		[DataMember(Name = "ridge")]
		private JawRidge _Ridge = new JawRidge();

		public JawRidge Ridge
		{
			get { return this._Ridge; }
			protected set { SetProperty(ref this._Ridge, value); }
		}

		#endregion

		private SurfaceSeam _TheSurfaceSeam = new SurfaceSeam();

		[DataMember(Name = "socket-seam")]
		public SurfaceSeam TheSurfaceSeam
		{
			get { return this._TheSurfaceSeam; }
			protected set { SetProperty(ref this._TheSurfaceSeam, value); }
		}

		public float ProposedSurfaceSeamThickness => 0.125f;

		/// <summary>
		/// Puts the seams into the quadrant using <see cref="ToothSpot"/> as the identifier
		/// </summary>
		/// <param name="seams">14 entries, left-to-right.</param>
		public void SetAllSeams(SurfaceSeam[] seams, bool overwriteExisting = false)
		{
			// Slot i (1 to 14) receives seams[i - 1] through LocationFromLeftToToothSpot(i). Null
			// seams and spots without a RemovableBase modifier are skipped. Unless
			// overwriteExisting is set, a modifier that already has seam points keeps them. Each
			// slot has its own try, so one failure is logged and the rest still run.
			Preconditions.Require(seams.Length == 14, "seams must have exactly 14 elements (no wisdom teeth)");
			for (int i = 1; i <= seams.Length; i++)
			{
				try
				{
					SurfaceSeam seam = seams[i - 1];
					if (seam == null) continue;
					var toothSpot = LocationFromLeftToToothSpot(i);
					var rb = toothSpot?.Modifier as RemovableBase;
					if (rb == null) continue;
					if (!overwriteExisting)
					{
						if ( rb.TheSurfaceSeam.Points.Count > 0) continue;
					}
					// Clears and refills the modifier's own seam object instead of assigning the
					// incoming one.
					rb.TheSurfaceSeam.Clear();
					foreach (var sample in seam.Points) rb.TheSurfaceSeam.Points.Add(sample);
					rb.TheSurfaceSeam.Closed = seam.Closed;
				}
				catch (Exception e)
				{
					e.TraceErrorException();
				}
			}
		}

		/// <summary>
		/// Quadrant 0 is counted in reverse. With 8 spots per quadrant, quadrant 0 index 0 maps to
		/// 7 and index 7 maps to 0, and quadrant 1 index 0 maps to 8. Returns -1 for a spot in
		/// neither quadrant.
		/// </summary>
		public int ToothSpotLocationFromLeft(ToothSpot p)
		{
			var index = Quadrants[0].ToothSpots.IndexOf(p);
			if (index != -1)
			{
				return Quadrants[0].ToothSpots.Count - 1 - index;
			}
			index = Quadrants[1].ToothSpots.IndexOf(p);
			if (index != -1)
			{
				return Quadrants[0].ToothSpots.Count + index;
			}
			return -1;
		}

		/// <summary>
		/// Inverse of ToothSpotLocationFromLeft. With 8 spots per quadrant, p = 3 gives
		/// Quadrants[0][4] and p = 10 gives Quadrants[1][2]. Negative or past-the-end values give
		/// null.
		/// </summary>
		public ToothSpot LocationFromLeftToToothSpot(int p)
		{
			var leftCount = Quadrants[0].ToothSpots.Count;
			if (p < 0)
			{
				return null;
			}
			else if (p < leftCount)
			{
				return Quadrants[0].ToothSpots[leftCount - 1 - p];
			}

			p -= leftCount;
			if (p < Quadrants[1].ToothSpots.Count) return Quadrants[1].ToothSpots[p];
			return null;
		}

		/// <summary>
		/// Maybe should only be used with a great big null check
		/// </summary>
		public ToothSpot ToothSpotOffset(ToothSpot from, int offset)
		{
			// Returns null whenever the shifted location falls outside both quadrants.
			return LocationFromLeftToToothSpot(ToothSpotLocationFromLeft(from) + offset);
		}

		[DataMember(Name = "quadrants")]
		public List<Quadrant> Quadrants { get; set; } = new List<Quadrant>();

		public bool IsOrtho { get; set; } = false;

		/// <summary>
		/// Builds the quadrants and caches but leaves the type id unset.
		/// </summary>
		private JawBone()
		{
			ConstructQuadrants();

			Construct();

			AgentCache = ConstructAgentCache();
			BaseRepaired = ConstructBaseRepaired();
		}

		private LazyCache<MeshHandle> ConstructBaseRepaired()
		{
			// Works on a copy of Base's mesh and turns it into a closed manifold.
			return new LazyCache<MeshHandle>(cancel => this.Base.Value.At2Mesh.Copy().ToCleanManifold(ManifoldDefinitions.Closed));
		}

		public JawBone(int pTypeId)
		{
			ConstructQuadrants();
			// Set only after ConstructQuadrants, because JawBoneTypeIdChanged indexes Quadrants[0]
			// and Quadrants[1].
			this.JawBoneTypeId = pTypeId;

			Construct();

			AgentCache = ConstructAgentCache();
			BaseRepaired = ConstructBaseRepaired();
		}
		
		/// <summary>
		/// Read synchronously on the app dispatcher. X comes from the middle ridge point, and Z
		/// averages the middle Z with the larger end Z; Y stays 0. With end Z values 4 and 6 and
		/// middle Z 10, Z = (10 + 6) / 2 = 8.
		/// </summary>
		protected System.Numerics.Vector3 RidgeCenter
		{
		    get
		    {
		        System.Numerics.Vector3 result = System.Numerics.Vector3.Zero;
                prirotra.Wpf.Abbreviations.AppDispatcher.Invoke(() =>
                {
                    var l = JawRidge.FromLocalSpace(Ridge.GetPoint(0));
                    var c = JawRidge.FromLocalSpace(Ridge.GetPoint(1));
                    var r = JawRidge.FromLocalSpace(Ridge.GetPoint(2));
                    result.X = c.X;
                    result.Z = (c.Z + MathF.Max(l.Z, r.Z)) * 0.5f;
                });
		        return result;
		    }
		}

		#region Construct

		protected void ConstructQuadrants()
		{
			for (int i = 0; i < 2; i++)
			{
				Quadrants.Add(new Quadrant());
			}
		}

		protected void Construct()
		{
			// ScanRepaired and Base start as unit spheres (32 by 32 segments) until real geometry
			// replaces them.
			ScanRepaired = new LazyCache<PhysicalGeometry>(token =>
			{
				var builder = new MeshBuilder(true, false, false);
				builder.AddSphere(Vector3.Zero, 1, 32, 32);
				return new PhysicalGeometry(builder.ToMeshGeometry3D());
			});
			ScanRepaired.Subscribe(ScanRepairedChanged);
			Base = new LazyCache<PhysicalGeometry>(token =>
			{
				var builder = new MeshBuilder(true, false, false);
				builder.AddSphere(Vector3.Zero, 1, 32, 32);
				return new PhysicalGeometry(builder.ToMeshGeometry3D());
			});
		    Base.Subscribe(BaseChanged);
		    // The repaired scan mesh, moved into base space by ScanToBasePose.
		    ScanTransformed = new LazyCache<MeshHandle>(cancel =>
		    {
		        var pose = this.ScanToBasePose;
		        var result = ScanRepaired.Value.At2Mesh.Transformed(pose.ToMatrix().ToDoubleArray());
		        // Its return value is discarded.
		        result.GetBoundingBox();
		        return result;
		    });
            ScanTransformed.Subscribe(ScanTransformedChanged);
			
			// The BaseToScanPose matrix and the type id are captured when the operation is
			// created, before the cancellable work runs.
			MeshSegNetSeams = new LazyCache<SurfaceSeam[]>(() =>
			{
				SharpDX.Matrix matrix = this.BaseToScanPose.ToMatrix();
				var typeId = this.JawBoneTypeId;
				return new ValueOperation<SurfaceSeam[]>(cancel =>
				{
					// We need to know this from left to right
					// This is where ToothSpots and Seams diverge.  Scan data always starts in the middle and rounds back.
					// seams are N to S.
					var needsPushOut = Enumerable.Range(1, 14).Select(t =>
					{
						if (!(this.LocationFromLeftToToothSpot(t)?.Modifier is RemovableBase rb)) return 0;
						return rb.TheSurfaceSeam.NeedsPushOut;
					}).ToArray();
					// Segments a copy so the cached ScanTransformed handle is not handed to the
					// segmenter.
					return ScanTransformed.Value.Copy().SegmentAllUsingMeshSegNet(matrix, typeId, needsPushOut);
				});
			});
		}

		private void ScanRepairedChanged(object sender, PropertyChangedEventArgs e)
		{
			// First link of the cascade; ScanTransformedChanged then drops the seams.
			ScanTransformed.Invalidate();
		}

		private void ScanTransformedChanged(object sender, PropertyChangedEventArgs e)
		{
			MeshSegNetSeams.Invalidate();
		}

		#endregion

		#region Serialization events

		[OnDeserialized]
		private void JawBone_OnDeserialized(StreamingContext pContext)
		{
			// Keeps only the last two entries, so a longer list is trimmed to the pair that all
			// the Quadrants[0] and Quadrants[1] code expects. A list with fewer than two entries
			// makes GetRange throw.
			Quadrants = Quadrants.GetRange(Quadrants.Count - 2, 2);
		}

		#endregion

		protected override void JawBoneTypeIdChanged(int from, int to)
		{
			base.JawBoneTypeIdChanged(from, to);
			foreach (var quadrant in Quadrants)
			{
				quadrant.JawBoneTypeId = to;
			}
			// Type 0 names the quadrants "1" and "2"; type 1 names them "3" and "4".
			Quadrants[0].Name = (1 + 2*to).ToString();
			Quadrants[1].Name = (2 + 2*to).ToString();

			// The maxilla's base pose is a half turn (π) about Z; the mandible uses the default
			// pose.
			this.BasePose = JawBoneTypeId == TYPE_ID_MANDIBLE
				? SharpDxPose.Default
				: new SharpDxPose(Vector3.Zero, Quaternion.RotationAxis(Vector3.UnitZ, MathUtil.Pi));
		}

		public override IEnumerable<T> _Modifiers<T>()
		{
			// Quadrant 0's modifiers come before quadrant 1's.
			return Quadrants[0]._Modifiers<T>().Concat(Quadrants[1]._Modifiers<T>());
		}

		public override int _CountGingivas()
		{
			return Quadrants[0]._CountGingivas() + Quadrants[1]._CountGingivas();
		}

		#region Scan

		private PhysicalGeometry _OriginalScan;

		public PhysicalGeometry OriginalScan
		{
			get { return this._OriginalScan; }
			set { SetProperty(ref this._OriginalScan, value); }
		}

		private PhysicalGeometry _Scan;

		public PhysicalGeometry Scan
		{
			get { return this._Scan; }
			set { SetProperty(ref this._Scan, value); }
		}

		private PointGeometry3D _ScanColors;

		public PointGeometry3D ScanColors
		{
			get { return this._ScanColors; }
			set
			{
				// The octree is rebuilt before the value is stored and change notification fires.
				if (value != null) value.UpdateOctree(true);
				SetProperty(ref this._ScanColors, value);
			}
		}

		/// <summary>
		/// If the sets holes left by tiny patches, or fills in divots, then it will be different.
		/// </summary>
		public LazyCache<PhysicalGeometry> ScanRepaired { get; private set; }

		public LazyCache<MeshHandle> ScanTransformed { get; private set; }

		#endregion

		#region Base

		public LazyCache<PhysicalGeometry> Base { get; protected set; }

		public readonly LazyCache<MeshHandle> BaseRepaired;

		/// <summary>
		/// May be null. While <see cref="Base"/>, plus <see cref="ToothSpotModifiers"/> will reproduce a valid
		/// at2Mesh, it usually fails some aspect of validation due to the very first impression.
		/// The output of this operation is intended to approximate the finished result using the offsets
		/// of the original impression.
		///
		/// Any update to the input factors should invalidate this field.
		/// </summary>
		private PhysicalGeometry _BaseAnalogueDifference;

		public PhysicalGeometry BaseAnalogueDifference
		{
			get { return this._BaseAnalogueDifference; }
			set { SetProperty(ref this._BaseAnalogueDifference, value); }
		}

		#endregion

		/// <summary>
		/// Removes unmanaged memory from the geometry caches.  The agent should still work, 
		/// as well as the individual markers with the ComponentCache, but backing models won't reset position
		/// </summary>
		public const int CACHE_CLEAR_REPAIRED = 3;
		public const int CACHE_CLEAR_BASE = 1;
		public const int CACHE_CLEAR_BASE_ANALOGUE_DIFFERENCE = 2;

		/// <summary>
		/// Variants nest. 2 only drops BaseAnalogueDifference. 1 also invalidates ScanTransformed
		/// and Base. 3 also invalidates ScanRepaired and every RemovableBase lid cache. Any other
		/// value, including the default 0, also clears each modifier's cache and nulls
		/// OriginalScan, Scan and ScanColors.
		/// </summary>
		public override void ClearCache(int variant=0)
		{
			if (variant != CACHE_CLEAR_BASE_ANALOGUE_DIFFERENCE)
			{
				if (variant != CACHE_CLEAR_BASE)
				{
					if (variant != CACHE_CLEAR_REPAIRED)
					{
						foreach (var toothSpotModifierBase in ToothSpotModifiers)
						{
							((IHasCache)toothSpotModifierBase)?.ClearCache();
						}
						OriginalScan = null;
						Scan = null;
						ScanColors = null;
					}
					ScanRepaired.Invalidate();
					foreach (var removable in ToothSpotModifiers.Where(t => t is RemovableBase).Cast<RemovableBase>())
					{
						removable.LidCache.Invalidate();
					}
				}
				ScanTransformed.Invalidate();
				Base.Invalidate();
			}
			BaseAnalogueDifference = null;
		}

		/// <summary>
		/// Lazy iterator in quadrant order that skips spots with no modifier; it is re-run on each
		/// enumeration.
		/// </summary>
		public IEnumerable<ToothSpotModifierBase> ToothSpotModifiers
		{
			get
			{
				foreach (var quadrant in Quadrants)
				{
					foreach (var spot in quadrant.ToothSpots)
					{
						if (spot.Modifier == null) continue;
						yield return spot.Modifier;
					}
				}
			}
		}


		protected override void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnPropertyChanged(args);
			// Each of these properties feeds FetchAgent, so a change must drop the cached agent.
			if(args.PropertyName == nameof(this.PreferredJawBonePart)) AgentCache.Invalidate();
			if(args.PropertyName == nameof(this.Scan)) {
				// A new scan drops ScanRepaired, which in turn drops ScanTransformed and the
				// seams.
				ScanRepaired.Invalidate();
				AgentCache.Invalidate();
			}
			if(args.PropertyName == nameof(this.BaseAnalogueDifference)) AgentCache.Invalidate();
		}

		/// <summary>
		/// Base feeds both the agent and BaseRepaired, so both are rebuilt after it changes.
		/// </summary>
		private void BaseChanged(object sender, PropertyChangedEventArgs e)
		{
			AgentCache.Invalidate();
			BaseRepaired.Invalidate();
		}

		protected override void OnIsEnabledChanged()
		{
			base.OnIsEnabledChanged();
			foreach (var quadrant in Quadrants)
			{
				// Quadrants follow the jaw's enabled state.
				quadrant.IsEnabled = IsEnabled;
			}
		}

		protected override void InOrderChanged(OrderPrintCreatable arg1, OrderPrintCreatable arg2)
		{
			base.InOrderChanged(arg1, arg2);
			// Changing order invalidates the placed scan and the base.
			ScanTransformed.Invalidate();
			Base.Invalidate();
		}

		/// <summary>
		/// Captures the preferred part, the analogue difference and the scan when the operation is
		/// created. ScanColors and BaseToScanPose are read later, when it runs.
		/// </summary>
		private ValueOperation<MeshGeometry3D> FetchAgent()
		{
			var pp = this.PreferredJawBonePart;
			var bl = this.BaseAnalogueDifference;
			var scan = this.Scan;
			return new ValueOperation<MeshGeometry3D>(cancel =>
            {
                PhysicalGeometry modelHolder = null;
                // A null scan yields no agent, whichever part is preferred.
                if (scan == null) return null;
                if (pp == eJawBonePart.BASE_ANALOGUE_DIFFERENCE)
                {
                    // With no analogue difference yet, modelHolder stays null and the agent is
                    // null.
                    if (bl != null)
                    {
                        modelHolder = bl;
                    }
                }
                else if (pp == eJawBonePart.BASE)
                {
                    modelHolder = Base.Value;
                }
                else
                {
                    // The scan path skips the copy, phong break and painting below.
                    return scan?.Geometry;
                }

                if (modelHolder == null) return null;
                try
                {
                    var copy = modelHolder.At2Mesh.Copy();
                    // Works on a copy so the holder's mesh keeps its own normals.
                    copy.ApplyPhongBreak();
                    MeshGeometry3D result = copy.ToHelixSharpDx();
					// Only the base agent gets an octree.
					if (pp == eJawBonePart.BASE) result.UpdateOctree(true);
					if (ScanColors != null)
					{
						// Scan colours live in scan space, so the base-space mesh is painted
						// through the base-to-scan matrix.
						var bt = BaseToScanPose.ToMatrix();
						result.Paint(ScanColors, ViewportResources.Color_Clay.ToColor4(), bt);
					}
	                return result;
                }
                catch (Exception x)
                {
                    x.DealMessageError();
                }
                // When conversion fails, the error is logged and the holder's unprocessed geometry
                // is shown instead.
                return modelHolder?.Geometry;
            });
		}
	}

	/// <summary>
	/// PhysicalGeometry built from either a Helix mesh or a MeshHandle; it adds only these
	/// constructors.
	/// </summary>
	public class JawObject : PhysicalGeometry
	{
		#region Constructor

		public JawObject(MeshGeometry3D pInitialGeometry) : base(pInitialGeometry)
		{
		}

		public JawObject(MeshHandle pInitialGeometry) : base(pInitialGeometry)
		{}

		#endregion
	}
}
