using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using Ralvirix.Environment.Models;
using Ralvirix.EasyModel.Localization;
using Ralvirix.Models;
using Ralvirix.Models.Operations;

namespace Ralvirix.EasyModel.Models
{
	/// <summary>
	/// Base order holding files, patient data, remarks and sent time, and validating the files.
	/// </summary>
	[DataContract]
	public class OrderMinimum : OrderBase
	{
		/// <summary>
		/// all files that are relevant for the expected output
		/// </summary>
		public IEnumerable<FileMeta> CoreFiles => Files.Where(pFile => (pFile as Scan)?.Overrides != true);

		/// <summary>
		/// user input about the patient
		/// </summary>
		public Patient ForPatient => _ForPatient;

		[DataMember(Name = "patient")]
		private Patient _ForPatient = new Patient();

		/// <summary>
		/// collection of <see cref="ScanType"/> supported for this <see cref="OrderMinimum"/>
		/// </summary>
		public virtual IEnumerable<ScanType> SupportedScanTypes => Catalogue.ScanTypesUnconfigurable;

		/// <summary>
		/// Jobs are determined and grouped again on every read.
		/// </summary>
		public IEnumerable<JobGroup> JobGroups => OrderJobOperations.GroupJobs(OrderJobOperations.DetermineJobs(this));

		private DateTime _SentTime = new DateTime();
		[DataMember(Name = "sent-time")]
		public DateTime SentTime
		{
			get => _SentTime;
			set => SetProperty(ref _SentTime, value);
		}

		[DataMember(Name = "files")]
		private ObservableCollection<FileMeta> _Files = new ObservableCollection<FileMeta>();
		/// <summary>
		/// Gets or sets the collection of <see cref="FileMeta"/> objects associated with this order.
		/// The array contains deserialized files after the <see cref="OrderMinimum"/> has been deserialized.
		/// </summary>
		public ObservableCollection<FileMeta> Files
		{
			get => _Files;
			set
			{
				if (_Files != null)
				{
					_Files.CollectionChanged -= OnFilesChanged;
					foreach (var pFile in _Files)
					{
						pFile.PropertyChanged -= OnFilePropChanged;
					}
				}
				SetProperty(ref _Files, value);
				if (_Files != null)
				{
					_Files.CollectionChanged += OnFilesChanged;
					foreach (var pFile in _Files)
					{
						pFile.PropertyChanged += OnFilePropChanged;
					}
				}
			}
		}
		public event Action<OrderMinimum, NotifyCollectionChangedEventArgs> FilesChanged;
		
		/// <summary>
		/// This property holds no data. It serves as the validation key for file-content errors and
		/// is raised whenever any file property changes.
		/// </summary>
		public bool FilesContent { get; } = false;

		private string _Remarks = "";
		/// <summary>
		/// Gets or sets the remarks that the user entered with regard to the order.
		/// </summary>
		[DataMember(Name = "remarks")]
		public string Remarks
		{
			get => _Remarks;
			// Input is cut to 10000 characters, then invisible, surrogate and private-use
			// characters are removed. A null value is not guarded.
			set => SetProperty(ref _Remarks, value.Take(10000).RemoveInvisible().RemoveSurrogatesAndPrivateUse().BuildString());
		}

		/// <summary>
		/// information to identify the order <see cref="OrderBase"/> entirely (e.g. used for various IDs, file and folder names)
		/// </summary>
		protected override string ExchangeIdGet_AdditionalInformation()
		{
			return ForPatient.FullName;
		}

		/// <summary>
		/// Handles PropertyChanged events from the patient data.
		/// </summary>
		/// <param name="sender"><see cref="System.Object"/></param>
		/// <param name="e"><see cref="PropertyChangedEventArgs"/></param>
		private void OnPatientPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The display name falls back to the default when the patient name is empty.
			if (e.Is("FullName"))
			{
				var name = string.IsNullOrEmpty(ForPatient.FullName) ? Strings.Shared_OrderConfigurableDisplayNameDefault : ForPatient.FullName;
				Name = name;

				// since this is changeable after the order has been placed, we need to raise the PropertyChanged event
				RaisePropertyChanged(nameof(ExchangeId));
				RaisePropertyChanged(nameof(ExchangeIdNoCreator));
			}
		}

		public OrderMinimum()
		{
			Name = Strings.Shared_OrderMinimumDisplayName;

			Files.CollectionChanged += OnFilesChanged;
			// The collection is new at this point and empty. Later items are subscribed through
			// OnFilesChanged.
			foreach (var pFile in Files)
			{
				pFile.PropertyChanged += OnFilePropChanged;
			}

			RegisterValidatableChild(nameof(ForPatient), ForPatient);

			RegisterValidatableProperty(nameof(Files), () => BooleanValidation(Files.Count > 0));
			// With no files, only the Files rule reports an error and this one stays silent.
			RegisterValidatableProperty(nameof(FilesContent), () => { if (!(Files.Count > 0)) return null; return DetermineFilesContentError(); });

			ForPatient.PropertyChanged += OnPatientPropertyChanged;
			new PropertyChangedEventHandler(OnPatientPropertyChanged).Init(null);
		}

		/// <summary>
		/// After files are modified.
		/// </summary>
		/// <param name="sender"><see cref="System.Object"/> who sent the event</param>
		/// <param name="e"><see cref="NotifyCollectionChangedEventArgs"/> event data</param>
		private void OnFilesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			FilesChanged?.Invoke(this, e);
			RaisePropertyChanged(nameof(Files));
			// Keeps handlers attached to added files and detached from removed ones.
			e.SubscribeItemPropertyChanged(OnFilePropChanged);
		}

		public bool IsScansReady
		{
			get => _IsScansReady;
			protected set => SetProperty(ref _IsScansReady, value);
		}

		protected virtual void OnFilePropChanged(object sender, PropertyChangedEventArgs e)
		{
			// A file's validation results are no change of the file (and come while validating).
			if (e.PropertyName == nameof(Error) || e.PropertyName == "Item[]") return;
			RaisePropertyChanged(nameof(FilesContent));
		}

		private bool _IsScansReady;

		protected virtual string DetermineFilesContentError()
		{
			// determine whether all files are valid
			foreach (var pFile in CoreFiles)
			{
				// The first invalid file's error is returned. Later files are not checked.
				pFile.ValidateOnce();
				if (!string.IsNullOrEmpty(pFile.Error))
				{
					return pFile.Error;
				}
			}

			// determine whether the number of files per scan type is valid
			var pCounts = CoreFiles.GroupBy(t => (t as Scan)?.Type);
			foreach (var pGroup in pCounts)
			{
				// Files that are not scans are not limited by count.
				if (pGroup.Key == null)
				{
				}
				else if (pGroup.Key.MaxCountPerOrder < int.MaxValue)
				{
					if (pGroup.Count() > pGroup.Key.MaxCountPerOrder)
					{
						return pGroup.Key.MaxCountExceededError;
					}
				}
			}

			return null;
		}
		protected override void OnStartValidation()
		{
			base.OnStartValidation();

			// File validation starts after the order's own, and stops before the order's own
			// stops, mirroring that order.
			foreach (var pFile in Files)
			{
				pFile.StartValidation();
			}
		}

		protected override void OnStopValidation()
		{
			foreach (var pFile in Files)
			{
				pFile.StopValidation();
			}
			base.OnStopValidation();
		}

		protected override void OnClearValidationResults()
		{
			base.OnClearValidationResults();

			foreach (var pFile in Files)
			{
				pFile.ClearValidationResults();
			}
		}

		private ShippingJob _ShippingJob;
		public ShippingJob ShippingJob
		{
			get => _ShippingJob;
			set => SetProperty(ref _ShippingJob, value);
		}

		private ShippingAddress _ShippingAddress;
		public ShippingAddress ShippingAddress
		{
			get => _ShippingAddress;
			set => SetProperty(ref _ShippingAddress, value);
		}
	}
}
