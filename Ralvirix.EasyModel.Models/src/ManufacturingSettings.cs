using prirotra.DotNet;
using prirotra.DotNet.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// manufacturing settings
	/// </summary>
	[DataContract]
	public class ManufacturingSettings : ModelBase, IAffectedByPreferences
	{
		#region model parameters (that depends on the PreferenceSet)

		[DataMember(Name = "areSocketFloorHolesForbidden")]
		bool _AreSocketFloorHolesForbidden = false;

		/// <summary>
		/// are socket floor holes forbidden
		/// </summary>
		public bool AreSocketFloorHolesForbidden
		{
			get => _AreSocketFloorHolesForbidden;
			set => SetProperty(ref _AreSocketFloorHolesForbidden, value);
		}


		[DataMember(Name = "has-abflussloecher")]
		bool _HasAbflussloecher = true;

		/// <summary>
		/// bestimmt, ob Abflussloecher verwendet werden
		/// </summary>
		public bool HasAbflussloecher
		{
			get => _HasAbflussloecher;
			set => SetProperty(ref _HasAbflussloecher, value);
		}

		/// <summary>
		/// available fill methods
		/// </summary>
		public IEnumerable<FillMethod> AvailableFillMethods
		{
			get
			{
				#region determine available fillmethods
				if (Catalogue.FillMethods is null)
					return new FillMethod[] { };

				// Forbidding floor holes wins over licence and change permission: only solid fill
				// methods remain.
				if (AreSocketFloorHolesForbidden)
					return Catalogue.FillMethods.CastSelect<FillMethod_Solid>();

				// All catalogue methods are offered only when change is allowed and the licence
				// check passes; otherwise only hexagon methods.
				if (IsFillMethodChangeAllowed && WupiCached.CheckLicense(1))
					return Catalogue.FillMethods; // user can choose the szenery he / she like

				return Catalogue.FillMethods.CastSelect<FillMethod_Hexagons>();
				#endregion
			}
		}

		/// <summary>
		/// persistent reference to the FillMethod object for soliution generation
		/// </summary>
		[DataMember(Name = "fill-method-ref")]
		protected PersistentReference<FillMethod> _FillMethodRef = new PersistentReference<FillMethod>();

		/// <summary>
		/// the fillmethod to use
		/// </summary>
		public FillMethod TheFillMethod
		{
			get => _FillMethodRef.Data;
			set
			{
				// An unavailable or null value falls back to the first available method, so the
				// stored method always belongs to the current list (null if the list is empty).
				if (!AvailableFillMethods.Contains(value))
					value = AvailableFillMethods.FirstOrDefault();
				_FillMethodRef.Data = value;
				RaisePropertyChanged(nameof(TheFillMethod));
			}
		}

		private bool _IsFillMethodChangeAllowed = true;

		public bool IsFillMethodChangeAllowed
		{
			get => _IsFillMethodChangeAllowed;
			set => SetProperty(ref _IsFillMethodChangeAllowed, value);
		}

		/// <summary>
		///	rib strength in mm - materialstärke
		/// </summary>
		[DataMember(Name = "thickness")]
		public double Thickness
		{
			get
			{
				return _Thickness;
			}
			set
			{
				// While change is not allowed, any assigned thickness is replaced by 2.0 mm.
				if (!IsFillMethodChangeAllowed)
					value = 2.0;

				// Lower bound 0.5 mm: assigning 0.2 stores 0.5.
				SetProperty(ref _Thickness, Math.Max(0.5, value));
			}
		}

		private double _Thickness = 2.0;

		/// <summary>
		/// socket expansion in mm - antiklebelippe
		/// </summary>
		[DataMember(Name = "socket-expansion")]
		public double SocketExpansion
		{
			get
			{
				return _SocketExpansion;
			}
			set
			{
				SetProperty(ref _SocketExpansion, value);
			}
		}

		private double _SocketExpansion = 0.0;

		/// <summary>
		/// 'ausdehnung sockelboden' - Sockelbodenausdehnung
		/// </summary>
		[DataMember(Name = "socket-scale-width")]
		private double _SocketScaleWidth = 115;

		public double SocketScaleWidth
		{
			get => _SocketScaleWidth;
			// Kept within 100 to 200: assigning 250 stores 200, assigning 80 stores 100.
			set => SetProperty(ref _SocketScaleWidth, Math.Clamp(value, min: 100, max: 200));
		}

		[DataMember(Name = "socket-scale-depth")]
		private double _SocketScaleDepth = 100;

		[Obsolete("aspect ratio must be preserved. unused for now")]
		public double SocketScaleDepth
		{
			get => _SocketScaleDepth;
			// Only an upper bound of 150 applies here; there is no minimum.
			set => SetProperty(ref _SocketScaleDepth, Math.Min(value, 150));
		}

		#endregion

		#region constructor

		/// <summary>
		/// constructor
		/// </summary>
		public ManufacturingSettings()
		{
			// Runs after the field initialisers, so the default fill method is chosen from the
			// list for the initial flags (change allowed, floor holes permitted).
			TheFillMethod = AvailableFillMethods.FirstOrDefault();
		}

		#endregion

		#region methods

		#region event handlers / overrides

		#region IAffectedByPreferences

		[DataMember(Name = "parameter-set-considered")]
		protected bool _ParameterSetConsidered = false;

		public void ConsiderPreferences(Preferences source, RemovableParameterSet p)
		{
			// The flag is taken from the parameter set, and _ParameterSetConsidered is passed by
			// reference so it can record that the set has been applied.
			IAffectedByPreferences.ConsiderPreferencesCommon(p, t => HasAbflussloecher = t, false, p.HasAbflussloecher, ref _ParameterSetConsidered);
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs args)
		{
			base.OnPropertyChanged(args);

			if (args.PropertyName == nameof(AreSocketFloorHolesForbidden))
			{
				RaisePropertyChanged(nameof(AvailableFillMethods));
			}

			if (args.PropertyName == nameof(IsFillMethodChangeAllowed))
			{
				RaisePropertyChanged(nameof(AvailableFillMethods));

				// ensure current thickness is greater than the defined minimum
				Thickness = Thickness;
			}

			if (args.PropertyName == nameof(AvailableFillMethods))
			{
				// Self-assignment runs the setter's check: if the current method is no longer in
				// AvailableFillMethods, it is replaced by the first available one, or null when
				// none remain. Reached whenever AreSocketFloorHolesForbidden or
				// IsFillMethodChangeAllowed changes, since both raise AvailableFillMethods.
				TheFillMethod = TheFillMethod; // ensure theFillMethod is set to an available method. quick and dirty, but should do here...
			}

		}
		#endregion
		#endregion

		#endregion
	}
}
