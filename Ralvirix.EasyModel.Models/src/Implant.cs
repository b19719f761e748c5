/*
 * Models a dental implant that carves the shape of its analogue out of a jaw-bone mesh and can add
 * a socket protection cylinder to it. Meshes load lazily from the archive named by the selected
 * System. The analogue loads first, and its bounding box decides whether it and the later abutment
 * mesh are turned into the manufacturing coordinate system. The derived meshes (the reduced and
 * extruded cut analogue, an offset shell around the abutment, three protection cylinders sized
 * from the analogue's lowest and highest holes, a scan body cylinder and the abutment split for
 * registration) stay in fields or LazyCache objects until a related property change or ClearCache
 * drops them. CombineWith subtracts the cut analogue at the jaw's base pose plus this modifier's
 * pose, AttachPre unions the protection cylinder at that same pose, and ConsiderPreferences picks
 * the cut clearance from the system's proposals and then locks it with a persisted flag.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Threading;
using Ralvirix.Models;
using Ralvirix.Models.Operations;
using Ralvirix.Models.Data;
using Ralvirix.Environment.Models;
using Ralvirix.EasyModel.Models.Operations;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using prirotra.Mesh.Sharp.Dental;
using prirotra.Mesh.Sharp.Editing;
using g3;
using SharpDX;
using prirotra.HelixSharpDx;
using prirotra.MeshGeometry3Sharp;
using prirotra.MeshHelixSharpDx;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Mesh properties reach System through MeshArchivePath, so a System must be set before any
	/// mesh is requested; a load error is reported and leaves that cache null, so the next access
	/// tries again.
	/// </summary>
	[DataContract]
	public class Implant : ToothSpotModifierBase, IManufacturable, IAffectedByPreferences
	{
		/// <summary>
		/// Return a pair of lower and upper hole bounds.
		/// </summary>
		public LazyCache<Tuple<BoundingBox, BoundingBox>> AnalogueHolesBounds;

		/// <summary>
		/// Fraction of the abutment's height, measured from its lowest point, that registration
		/// leaves out; values below 0.01 count as no exclusion.
		/// </summary>
		[DataMember(Name = "registration-excluded-fraction")]
		private double _RegistrationExcludedFraction = 0.00;

		/// <summary>
		/// Either 1 or 2, set from the analogue's extents each time the analogue is loaded; 2 makes
		/// FixAxisIfNeeded transform meshes. It is not persisted, so it stays 1 until the analogue
		/// has been loaded.
		/// </summary>
		private int _DominantAxis = 1;

		/// <summary>
		/// Setting Manufacturer also clears the System reference.
		/// </summary>
		[DataMember(Name = "manufacturer-ref")]
		private PersistentReference<ImplantManufacturer> _ManufacturerRef = new PersistentReference<ImplantManufacturer>();
		[DataMember(Name = "system-ref")]
		private PersistentReference<ImplantSystem> _SystemRef = new PersistentReference<ImplantSystem>();
		[DataMember(Name = "socket-protection-ref")]
		private PersistentReference<SocketProtection> _SocketProtectionRef = new PersistentReference<SocketProtection>();

		/// <summary>
		/// Persisted, so an implant loaded from storage keeps the clearance chosen for it instead
		/// of taking the system's proposal again.
		/// </summary>
		[DataMember(Name = "preferencesConsidered")]
		protected bool _PreferencesConsidered = false;

		/// <summary>
		/// Filled on the first read of ManufacturerAbutment; only ClearCache empties it.
		/// </summary>
		private PhysicalGeometry _ManufacturerAbutmentCache;
		/// <summary>
		/// Abutment together with base to be subtracted from jaw bone.
		/// </summary>
		private MeshHandle _AbutmentAnalogueCache;

		/// <summary>
		/// Holds the loaded analogue after the axis transform, with its Geometry positions kept in
		/// step with At2Mesh.
		/// </summary>
		private PhysicalGeometry _ManufacturerAnalogueCache;

		/// <summary>
		/// Dropped whenever CutClearance changes, because the extrusion depends on it.
		/// </summary>
		private MeshHandle _AnalogueCache;

		/// <summary>
		/// These three are built together by PrepareSocketProtectionCaches and cleared together, so
		/// a null in any one of them rebuilds all three.
		/// </summary>
		private MeshHandle _SocketProtectionCache;
		private MeshHandle _SocketProtectionAnalogueCache;
		private MeshHandle _SocketProtectionPotentialAnalogueCache;

		/// <summary>
		/// A percentage. Analogue scales it by 0.01 for the extrusion, so the default 100 passes
		/// 1.0.
		/// </summary>
		private double _CutClearance = 100;

		/// <summary>
		/// Extra margin of the potential protection cylinder; it is added once to the radius and
		/// twice to the height.
		/// </summary>
		private double _SpacingSocketProtection = 0.05;

		/// <summary>
		/// Added to the half-width of the upper analogue hole to give the protection cylinder's
		/// radius.
		/// </summary>
		private double _SocketWidth = 0.5;

		private bool _IsAligned = false;

		private string _CustomSystemDescription;

		/// <summary>
		/// Part of path of mesh archive. May not be independent of Manufacturer/System.
		/// </summary>
		public string MeshArchivePath =>
			"Assets/" + System.MeshArchivePath;

		/// <summary>
		/// True only when both the base mesh and the abutment mesh can be loaded from the archive.
		/// </summary>
		public bool CanBeLoaded => PolyhedronExchange.CanLoadArchiveMesh(MeshArchivePath, System.BasePath) && PolyhedronExchange.CanLoadArchiveMesh(MeshArchivePath, System.AbutmentPath);

		/// <summary>
		/// What fraction of volume from bottom is not considered when positioning implant.
		/// </summary>
		public double RegistrationExcludedFraction
		{
			get => _RegistrationExcludedFraction;
			// Going through SetProperty lets OnPropertyChanged notify
			// IsRegistrationExcludingSomething and invalidate the registration meshes.
			set => SetProperty(ref _RegistrationExcludedFraction, value);
		}

		/// <summary>
		/// For example, 0.005 gives false, so registration uses the whole abutment, while 0.01
		/// gives true.
		/// </summary>
		public bool IsRegistrationExcludingSomething =>
			RegistrationExcludedFraction >= 0.01;

		/// <returns>Mesh representing abutment of implant.</returns>
		public LazyCache<(MeshHandle RegisterConsideringProperty, MeshHandle IgnoringProperty)> ManufacturerAbutmentForRegistration { get; private set; }

		/// <summary>
		/// <para>Cylinder around the upper hole of the analogue for the scan body.</para>
		/// </summary>
		public LazyCache<MeshHandle> ScanbodyBoundsCylinder { get; private set; }

		/// <summary>
		/// True when the analogue's Z extent exceeds its Y extent.
		/// </summary>
		public bool IsFixingCoordinateSystem =>
			_DominantAxis == 2;

		/// <summary>
		/// <para>Preview yet without any modification.</para>
		/// </summary>
		public override HelixToolkit.SharpDX.Core.MeshGeometry3D Agent =>
			ManufacturerAnalogue?.Geometry;

		/// <returns>Mesh representing abutment of implant.</returns>
		public PhysicalGeometry ManufacturerAbutment
		{
			get
			{
				if (_ManufacturerAbutmentCache == null)
				{
					// Reading ManufacturerAnalogue first makes sure _DominantAxis is set before
					// FixAxisIfNeeded runs on the abutment; loading the abutment alone would leave
					// the default axis in place.
					var analogue = ManufacturerAnalogue;
					try
					{
						MeshHandle abutmentMesh;
						abutmentMesh = PolyhedronExchange.LoadArchiveMesh(MeshArchivePath, System.AbutmentPath);
						FixAxisIfNeeded(abutmentMesh);
						_ManufacturerAbutmentCache = new PhysicalGeometry(abutmentMesh);
					}
					catch (Exception e)
					{
						ErrorHandling.DealMessageError(e);
					}
				}
				return _ManufacturerAbutmentCache;
			}
		}

		/// <summary>
		/// <para>Offset surface around the abutment.</para>
		/// <para>Cached.</para>
		/// </summary>
		public MeshHandle AbutmentAnalogue
		{
			get
			{
				// Generation returns null when it cannot build the mesh, and null is not kept, so
				// each later access tries again.
				if (_AbutmentAnalogueCache == null)
					_AbutmentAnalogueCache = GenerateAbutmentAnalogue();
				return _AbutmentAnalogueCache;
			}
		}

		private MeshHandle GenerateAbutmentAnalogue()
		{
			try
			{
				// This one value serves as the field grid spacing, the outward offset and the
				// render cell size.
				var spacing = 0.25;
				// Builds an implicit distance field of the abutment on a grid with this spacing.
				var sdf = ManufacturerAbutment.At2Mesh.ToGeometry3Sharp().ToImplicit(spacing);
				// The offset field's zero level lies one spacing (0.25) outside the abutment
				// surface.
				var shifted = new ImplicitOffset3d() { A = sdf, Offset = spacing };
				// Rendered within the abutment's bounds grown by the offset plus one grid step, so
				// the offset surface stays inside the box.
				var bound = ManufacturerAbutment.Geometry.Bound;
				// Example: a box from (0,0,0) to (4,4,10) becomes (-0.5,-0.5,-0.5) to
				// (4.5,4.5,10.5).
				var margin = new SharpDX.Vector3((float)(spacing * 2));
				var surface = shifted.Render(new BoundingBox(bound.Minimum - margin, bound.Maximum + margin).ToGeometry3Sharp(), spacing, 0.02f);

				return surface;
			}
			catch (Exception e)
			{
				ErrorHandling.DealMessageError(e);
			}
			return null;
		}

		/// <returns>Mesh representing analogue of system.</returns>
		public PhysicalGeometry ManufacturerAnalogue
		{
			get
			{
				if (_ManufacturerAnalogueCache == null)
				{
					try
					{
						MeshHandle analogueMesh;
						analogueMesh = PolyhedronExchange.LoadArchiveMesh(MeshArchivePath, System.BasePath);
						_ManufacturerAnalogueCache = new PhysicalGeometry(analogueMesh);
						// The axis is decided from the mesh as loaded, before any transform, so
						// this must come before FixAxisIfNeeded.
						_DominantAxis = DetermineDominantAxis(_ManufacturerAnalogueCache.Geometry);
						FixAxisIfNeeded(_ManufacturerAnalogueCache.At2Mesh);
						// Copies the transformed At2Mesh positions into Geometry so both reflect
						// the axis transform; the hole bounds and Agent read Geometry.
						_ManufacturerAnalogueCache.SyncFromSource_Positions();
					}
					catch (Exception e)
					{
						ErrorHandling.DealMessageError(e);
					}
				}
				return _ManufacturerAnalogueCache;
			}
		}

		/// <summary>
		/// <para>
		/// Future area of Implant for cutting a tooth hole.
		/// </para>
		/// <para>Cached.</para>
		/// </summary>
		public MeshHandle Analogue
		{
			get
			{
				if (_AnalogueCache == null)
				{
					try
					{
						MeshHandle analogueMesh;
						// Works on a copy, so ManufacturerAnalogue, which Agent shows, stays
						// unreduced.
						analogueMesh = ManufacturerAnalogue.At2Mesh.Copy();
						var factor = 0.02f;
						try
						{
							// A reduction error is only reported; the unreduced copy is still
							// extruded and cached.
							analogueMesh.Reduce(factor, 0.0078125);
						}
						catch (Exception e)
						{
							ErrorHandling.DealMessageError(e);
						}
						// The last argument is CutClearance as a fraction, so 150 percent passes
						// 1.5.
						Implants.ExtrudeModellanalog(analogueMesh, 20, CutClearance * 0.01);
						_AnalogueCache = analogueMesh;
					}
					catch (Exception e)
					{
						ErrorHandling.DealMessageError(e);
					}
				}
				return _AnalogueCache;
			}
		}

		public MeshHandle SocketProtectionCylinder
		{
			get
			{
				if (_SocketProtectionCache == null)
				{
					// A null here rebuilds all three caches at once, so the three cylinders share
					// the same bounds and settings.
					PrepareSocketProtectionCaches();
				}
				return _SocketProtectionCache;
			}
		}

		public MeshHandle SocketProtectionAnalogue
		{
			get
			{
				if (_SocketProtectionAnalogueCache == null)
				{
					PrepareSocketProtectionCaches();
				}
				return _SocketProtectionAnalogueCache;
			}
		}

		public MeshHandle SocketProtectionPotentialAnalogue
		{
			get
			{
				if (_SocketProtectionPotentialAnalogueCache == null)
				{
					PrepareSocketProtectionCaches();
				}
				return _SocketProtectionPotentialAnalogueCache;
			}
		}

		/// <summary>
		/// Rotates coordinates such that x is used as 'main_axis'.
		/// </summary>
		protected void FixAxisIfNeeded(MeshHandle of)
		{
			// Transforms the given mesh in place, so it belongs after each fresh load; calling it
			// again on the same mesh would apply the matrix a second time.
			if (IsFixingCoordinateSystem)
			{
				of.Transform(ManufacturingIndustryCoordinateSystem.ToMatrix.Flatten().ToDoubleArray());
			}
		}

		/// <summary>
		/// Compares two extents and return the axis id of the bigger one.
		/// </summary>
		protected int DetermineDominantAxis(HelixToolkit.SharpDX.Core.MeshGeometry3D of)
		{
			HelixToolkit.SharpDX.Core.Vector3Collection verts = of.Positions;
			int ret = 1;
			var boundingBox = BoundingBox.FromPoints(verts.ToArray());
			// SharpDX Depth is the Z extent and Height the Y extent. For example, extents of 4, 5
			// and 12 in X, Y and Z give 2, and a tie keeps 1.
			if (boundingBox.Depth > boundingBox.Height)
			{
				ret = 2;
			}
			return ret;
		}

		protected void PrepareSocketProtectionCaches()
		{
			// Needs the analogue loaded with at least one hole; with a single hole, low and high
			// are the same box.
			var bounds = AnalogueHolesBounds.Value;
			BoundingBox low = bounds.Item1;
			BoundingBox high = bounds.Item2;
			var tip = high.Center;
			float errorCompensation = 0.001f;
			// X and Z come from the upper hole's center, and Y from just below the lower hole's
			// center.
			SharpDX.Vector3 center = new SharpDX.Vector3(tip.X, low.Center.Y - errorCompensation, tip.Z);
			// Radius
			float radius = MathF.Max(high.Width, high.Depth) * 0.5f;
			// Height
			float height = tip.Y - center.Y + errorCompensation * 2;
			// Example: an upper hole 4 wide and 3.5 deep gives a radius of 2, which the default
			// SocketWidth of 0.5 raises to 2.5. With hole centers at Y 0 and 10, the height is 10
			// + 0.001 + 0.002 = 10.003.
			radius += (float)SocketWidth;
			var offset = (float)SpacingSocketProtection;

			// This is the cylinder that AttachPre unions onto the jaw bone.
			_SocketProtectionCache = GeometryOperationHelpers.GenerateAt2Cylinder(height, radius, subdivideEvenly: true);
			_SocketProtectionCache.Transform(SharpDX.Matrix.Translation(center).ToDoubleArray());

			// Slightly larger than the protection cylinder: 0.001 wider and 0.002 taller.
			_SocketProtectionAnalogueCache = GeometryOperationHelpers.GenerateAt2Cylinder(height + errorCompensation * 2, radius + errorCompensation, subdivideEvenly: true);
			// Move one error compensation length below.
			//  This is to intersection results not being thin walls.
			_SocketProtectionAnalogueCache.Transform(SharpDX.Matrix.Translation(center + SharpDX.Vector3.Down * errorCompensation).ToDoubleArray());

			// With the default spacing of 0.05, this cylinder is 0.05 wider, 0.1 taller and placed
			// 0.05 lower than the protection cylinder.
			_SocketProtectionPotentialAnalogueCache = GeometryOperationHelpers.GenerateAt2Cylinder(height + offset * 2, radius + offset, subdivideEvenly: true);
			// Move one offset length below.
			_SocketProtectionPotentialAnalogueCache.Transform(SharpDX.Matrix.Translation(center + SharpDX.Vector3.Down * offset).ToDoubleArray());
		}

		/// <summary>
		/// Return a pair of lower and upper hole bounds.
		/// </summary>
		private Tuple<BoundingBox, BoundingBox> GenerateAnalogueHolesBounds(CancellationToken cancel)
		{
			// Positions come from Geometry, which already holds the transformed coordinates, so
			// the bounds match the meshes used elsewhere.
			var verts = ManufacturerAnalogue.Geometry.Positions;
			var holes = ManufacturerAnalogue.At2Mesh.TriangleMeshDetectHoles();
			// Holes are described with the first vertex, i.e. order by increasing y.
			Array.Sort(holes, (x, y) => Math.Sign(verts[x.Indices[0]].Y - verts[y.Indices[0]].Y));
			// An analogue without holes makes this index throw, and nothing in this method catches
			// it.
			var lowestHole = holes[0];
			var highestHole = holes[holes.Length - 1];
			// Each box spans only the vertices whose index belongs to that hole's boundary.
			var low = BoundingBox.FromPoints(
				verts.Where((vert, i) => lowestHole.Indices.Contains(i)).ToArray()
			);
			var high = BoundingBox.FromPoints(
				verts.Where((vert, i) => highestHole.Indices.Contains(i)).ToArray()
			);
			return Tuple.Create(low, high);
		}

		/// <param name="cancel">Ignored.</param>
		/// <returns>Cylinder for scan body.</returns>
		private MeshHandle GenerateAlignedScanbodyBoundsCylinder(CancellationToken cancel)
		{
			// Only the upper hole's X and Z extents are used; its position is not, so the
			// cylinder's placement does not follow the hole.
			var vertical = AnalogueHolesBounds.Value.Item2;
			// Radius
			float radius = MathF.Max(vertical.Width, vertical.Depth) * 0.5f + 0.25f;
			// The length is fixed at 40 and the cylinder is shifted down by half of it. The radius
			// is the hole half-width plus 0.25, so 1.5 becomes 1.75.
			float height = 40;
			var position = new SharpDX.Vector3(0, -height * 0.5f, 0);
			var scanbodyCylinderMesh = GeometryOperationHelpers.GenerateAt2Cylinder(height, radius, subdivideEvenly: true);
			scanbodyCylinderMesh.Transform(SharpDX.Matrix.Translation(position).ToDoubleArray());
			return scanbodyCylinderMesh;
		}
		#region boilerplate

		/// <summary>
		/// <para>Gets or sets manufacturer of implant.</para>
		/// </summary>
		public ImplantManufacturer Manufacturer
		{
			get => _ManufacturerRef.Data;
			set
			{
				// Notifies for Manufacturer before the System setter notifies again for System.
				_ManufacturerRef.Data = value;
				RaisePropertyChanged();
				// Switching manufacturer drops the selected system, even when the same
				// manufacturer is set again.
				System = null;
			}
		}

		/// <summary>
		/// <para>
		/// Gets or sets system of implant that is MeshArchiveIdentifier and other
		/// properties like mesh files of analogue.
		/// </para>
		/// </summary>
		public ImplantSystem System
		{
			get => _SystemRef.Data;
			set
			{
				_SystemRef.Data = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// <para>Custom implant system described by free text.</para>
		/// </summary>
		[DataMember(Name = "system-custom-desc")]
		public string CustomSystemDescription
		{
			get
			{
				return _CustomSystemDescription;
			}
			set
			{
				SetProperty(ref _CustomSystemDescription, value);
			}
		}

		/// <summary>
		/// Every implant returns the same shared static Job instance.
		/// </summary>
		public Job JobPrint => StaticJobDefault;
		public static Job StaticJobDefault { get; } = new Job() { Name = "200 206" };

		public SocketProtection TheSocketProtection
		{
			get => _SocketProtectionRef.Data;
			set
			{
				_SocketProtectionRef.Data = value;
				RaisePropertyChanged();
			}
		}

		[DataMember(Name = "cut-clearance-v01")]
		public double CutClearance
		{
			get
			{
				return _CutClearance;
			}
			set
			{
				SetProperty(ref _CutClearance, value);
			}
		}

		[DataMember(Name = "spacing-socket-protection")]
		public double SpacingSocketProtection
		{
			get
			{
				return _SpacingSocketProtection;
			}
			set
			{
				SetProperty(ref _SpacingSocketProtection, value);
			}
		}

		[DataMember(Name = "socket-width")]
		public double SocketWidth
		{
			get
			{
				return _SocketWidth;
			}
			set
			{
				SetProperty(ref _SocketWidth, value);
			}
		}

		[DataMember(Name = "is-aligned")]
		public bool IsAligned
		{
			get
			{
				return _IsAligned;
			}
			set
			{
				SetProperty(ref _IsAligned, value);
			}
		}

		/// <summary>
		/// <para>Default c'tor for persisting purposes only.</para>
		/// </summary>
		public Implant()
		{
			Name = CatalogueTexts.ToothSpotModifier_Implant;
			TheSocketProtection = SocketProtection.Default;
			PostConstruction();
		}

		/// <summary>
		/// <para>Copy c'tor for minimal runtime overhead (Speedup of pushing to locking container etc).</para>
		/// </summary>
		/// <param name="pOriginal"></param>
		protected Implant(Implant pOriginal)
		{
			Name = pOriginal.Name;
			// Manufacturer is set before System, because the Manufacturer setter clears System.
			// Alignment is not copied, so the clone keeps its field default. Whether preferences were
			// considered is not copied either, so the clone takes the clearance proposed for its system.
			_CutClearance = pOriginal._CutClearance;
			// Copying fields directly fires no change notifications; the clone's mesh caches start
			// empty and load lazily.
			_SpacingSocketProtection = pOriginal._SpacingSocketProtection;
			_SocketWidth = pOriginal._SocketWidth;
			// Copying through the property could run OnPropertyChanged, which calls Invalidate on
			// a LazyCache that PostConstruction has not created yet.
			_RegistrationExcludedFraction = pOriginal._RegistrationExcludedFraction;
			Manufacturer = pOriginal.Manufacturer;
			System = pOriginal.System;
			CustomSystemDescription = pOriginal.CustomSystemDescription;
			TheSocketProtection = pOriginal.TheSocketProtection;
			// Runs last in each constructor so that validators and lazy caches exist before the
			// object is used.
			PostConstruction();
		}

		protected void PostConstruction()
		{
			RegisterValidatableProperty(nameof(Manufacturer), Manufacturer_Validate);
			RegisterValidatableProperty(nameof(System), System_Validate);
			RegisterValidatableProperty(nameof(CustomSystemDescription), CustomSystemDescription_Validate);
			// The generators read meshes only when a cache is first queried, so creating the
			// caches here loads nothing.
			ManufacturerAbutmentForRegistration = new LazyCache<(MeshHandle RegisterConsideringProperty, MeshHandle IgnoringProperty)>(ManufacturerAbutmentForRegistration_Generate);
			AnalogueHolesBounds = new LazyCache<Tuple<BoundingBox, BoundingBox>>(AnalogueHolesBounds_Generate);
			ScanbodyBoundsCylinder = new LazyCache<MeshHandle>(AlignedScanbodyBoundsIdealRing_Generate);
			// When the hole bounds change, the scan body cylinder sized from them is invalidated
			// too.
			AnalogueHolesBounds.Subscribe(OnPropertyChanged_AnalogueHolesBounds, false);
		}

		public override ToothSpotModifierBase Clone()
		{
			return new Implant(this);
		}

		/// <param name="currentResult">To be adjusted solid mesh to subtract result from (writeable).</param>
		/// <param name="p">Parent this implant is attached to.</param>
		public override void CombineWith(ref MeshHandle currentResult, JawBone p, OrderPrintCreatable order)
		{
			// Adds the jaw's base pose to this modifier's total pose to get the matrix that places
			// the analogue in the jaw's frame; the current result stays at identity.
			var relativeJawBotonePath = ((p.BasePose + this.PoseTotal()).ToMatrix()).ToDoubleArray();

			// The ref parameter is replaced with the difference, and the previous handle is not
			// kept here.
			currentResult = BooleanOperations.Compute(
				BooleanOperations.OPERATION_DIFFERENCE_A_MINUS_B,
				new BooleanOperations.Parameters(currentResult, Operations.Constants.IDENTITY_ARRAY, Analogue, relativeJawBotonePath, 0.0078125)
			);
		}

		public void ConsiderPreferences(Preferences source, RemovableParameterSet bestParameterSet)
		{
			// Once a clearance has been chosen, later calls never override it, even after System
			// changes.
			if (_PreferencesConsidered)
				return;
			var system = System;
			// These early returns leave the flag unset, so a later call that has a system and a
			// parameter set can still apply a proposal.
			if (system == null)
				return;
			if (bestParameterSet == null)
				return;
			// Setting CutClearance through its property drops the cached cut analogue, so the next
			// Analogue read uses the new value.
			if (bestParameterSet.Id == "ralvirix-au")
			{
				CutClearance = system.ProposedCutClearanceAlt;
			}
			else
			{
				CutClearance = system.ProposedCutClearance;
			}
			_PreferencesConsidered = true;
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnPropertyChanged(args);
			// The derived flag gets its own notification because it has no setter of its own.
			if (args.PropertyName == nameof(RegistrationExcludedFraction))
			{
				RaisePropertyChanged(nameof(IsRegistrationExcludingSomething));
				ManufacturerAbutmentForRegistration.Invalidate();
			}
			if (args.Is(nameof(CutClearance)))
			{
				_AnalogueCache = null;
			}
			// The protection cylinders depend on these two values. The hole bounds and the scan
			// body cylinder do not, so they are kept.
			if (args.Is(nameof(SpacingSocketProtection)) || args.Is(nameof(SocketWidth)))
			{
				// All three caches are cleared, so the next Prepare call recomputes them together.
				_SocketProtectionCache = null;
				_SocketProtectionAnalogueCache = null;
				_SocketProtectionPotentialAnalogueCache = null;
			}
		}

		public override bool AttachPre(ref MeshHandle currentResult, JawBone p, OrderPrintCreatable order)
		{
			// Does nothing and returns false when no protection is set or the protection is not
			// enabled.
			if (TheSocketProtection?.IsAny == true)
			{
				try
				{
					// Reading SocketProtectionAnalogue prepares all three protection caches, so
					// the cylinder used below is built as well.
					ErrorHandling.Require(SocketProtectionAnalogue, nameof(SocketProtectionAnalogue));
					var relativeJawBonePath = ((p.BasePose + this.PoseTotal()).ToMatrix()).ToDoubleArray();
					currentResult = BooleanOperations.Compute(
						BooleanOperations.OPERATION_UNION,
						new BooleanOperations.Parameters(currentResult, Operations.Constants.IDENTITY_ARRAY, SocketProtectionCylinder, relativeJawBonePath, 0.0078125)
						);
					// True only after the union succeeds; a boolean-operation exception and any
					// other exception go to different handlers and both give false.
					return true;
				}
				catch (BooleanOperations.Failed e)
				{
					GeometryOperationHelpers.DealBooleanFailed(e);
					return false;
				}
				catch (Exception e)
				{
					ErrorHandling.DealMessageInfo(e);
					return false;
				}
			}
			return false;
		}

		public override void ClearCache(int variant = 0)
		{
			// Drops every mesh cache, and variant is not used. _DominantAxis stays as it is and is
			// recomputed when the analogue reloads.
			ManufacturerAbutmentForRegistration.Invalidate();
			ScanbodyBoundsCylinder.Invalidate();
			AnalogueHolesBounds.Invalidate();
			_ManufacturerAbutmentCache = null;
			_ManufacturerAnalogueCache = null;
			_AnalogueCache = null;
			_AbutmentAnalogueCache = null;
			_SocketProtectionCache = null;
			_SocketProtectionAnalogueCache = null;
			_SocketProtectionPotentialAnalogueCache = null;
		}

		private string Manufacturer_Validate()
		{
			return BooleanValidation(Manufacturer != null);
		}

		private string System_Validate()
		{
			// For any other manufacturer no catalogue system is needed; a free-text description is
			// required instead.
			if (Manufacturer is AnyOtherManufacturer)
				return null;
			return BooleanValidation(System != null);
		}

		private string CustomSystemDescription_Validate()
		{
			// Checked only for any other manufacturer; for the others there is nothing to validate
			// here.
			if (Manufacturer is AnyOtherManufacturer)
				return BooleanValidation(!string.IsNullOrEmpty(CustomSystemDescription));
			return null;
		}
		#endregion boilerplate
		#region delegates

		private (MeshHandle RegisterConsideringProperty, MeshHandle IgnoringProperty) ManufacturerAbutmentForRegistration_Generate(CancellationToken cancel)
		{
			var exclusionComparison = ManufacturerAbutment.At2Mesh;
			// When excluding, the abutment is split at a horizontal plane; otherwise the whole
			// abutment is used for registration and there is no ignored part.
			if (IsRegistrationExcludingSomething)
			{
				var assymetricVertices = exclusionComparison.ToGeometry3Sharp();
				// The plane's Y is the lowest Y plus the height times the fraction; for example, a
				// minimum Y of 2, a height of 10 and a fraction of 0.2 give 4. Only Y matters
				// because the normal lies along Y.
				var filter = new MeshPlaneCut(assymetricVertices, assymetricVertices.CachedBounds.Min + assymetricVertices.CachedBounds.Height * RegistrationExcludedFraction, -Vector3d.AxisY);
				filter.Cut();
				var neckAndImplant = filter.Mesh.ToPrirotra(releaseMemory: false);
				var forConsidering = neckAndImplant;
				var aa = forConsidering.GetBoundingBox();
				// MeshPlaneCut changes the mesh it was given, so the abutment is converted again
				// for the second cut.
				assymetricVertices = exclusionComparison.ToGeometry3Sharp();
				// Uses the same plane with the opposite normal, so this keeps the other side of
				// the first cut.
				filter = new MeshPlaneCut(assymetricVertices, assymetricVertices.CachedBounds.Min + assymetricVertices.CachedBounds.Height * RegistrationExcludedFraction, Vector3d.AxisY);
				filter.Cut();
				var neck = filter.Mesh.ToPrirotra(releaseMemory: false);
				var forIgnoring = neck;
				return (forConsidering, forIgnoring);
			}
			// Callers get null for the ignored part when nothing is excluded.
			return (exclusionComparison, null);
		}

		/// <param name="cancel">Ignored.</param>
		/// <returns>Smaller object is the beginning or lower axis value (index 0), the bigger one of the oposite end.</returns>
		private Tuple<BoundingBox, BoundingBox> AnalogueHolesBounds_Generate(CancellationToken cancel)
		{
			// The cancellation token is passed on but not used.
			return GenerateAnalogueHolesBounds(cancel);
		}

		private MeshHandle AlignedScanbodyBoundsIdealRing_Generate(CancellationToken cancel)
			=> GenerateAlignedScanbodyBoundsCylinder(cancel);

		/// <summary>
		/// Keeps the scan body cylinder tied to the hole bounds it is sized from.
		/// </summary>
		private void OnPropertyChanged_AnalogueHolesBounds(object s, PropertyChangedEventArgs e) => ScanbodyBoundsCylinder.Invalidate();
		#endregion delegates
	}

}
