/*
 * Holds the editing session for one order: its stage, a persistent reference to the order, the
 * previewed file and tool, cached helper geometries and command processors keyed by object.
 * Returning to the overview stage clears the processors, the helper geometries and the order's own
 * cache, and switching the print-creation navigation clears the processors.
 * PrepareAlignmentHelpers fills the geometry dictionary from occlusion and abutment files, and
 * OcclusionCombinedObject merges the cached occlusion entries into one mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using HelixToolkit.SharpDX.Core;
using SharpDX;
using Ralvirix.Models;
using Ralvirix.Models.Operations;

namespace Ralvirix.EasyModel.Models
{
	[DataContract]
	public class OrderEditProcess : ModelBase, IHasCache
	{
		public const int STAGE_OVERVIEW = 0;
		public const int STAGE_PRINT_CREATION = 1;

		private int _Stage = STAGE_OVERVIEW;
		public int Stage
		{
			get => _Stage;
			set => SetProperty(ref _Stage, value, StageChanged);
		}
		private void StageChanged(int from, int to)
		{
			// Only the move to the overview stage discards caches; moving to print creation keeps
			// them.
			if(to == STAGE_OVERVIEW)
            {
				ClearCache();
				CommandProcessors.Clear();
            }
		}
		

		/// <summary>
		/// Only this reference is serialized; Order always resolves through it.
		/// </summary>
		[DataMember(Name = "order-ref")]
		private PersistentReference<OrderBase> _OrderRef = new PersistentReference<OrderBase>();
		public OrderBase Order => _OrderRef.Data;

		public event Action<OrderEditProcess> StopRequest;
		public void RequestStop()
		{
			StopRequest?.Invoke(this);
		}

		public OrderEditProcess(OrderBase order)
		{
			_OrderRef.Data = order;
		}

		private FileMeta _PreviewedFile;
		public FileMeta PreviewedFile
		{
			get => _PreviewedFile;
			set => SetProperty(ref _PreviewedFile, value);
		}

		private EditToolBase _EditTool;
		public EditToolBase EditTool
		{
			get => _EditTool;
			set
			{
				if (!SetProperty(ref _EditTool, value))
				{ }
			}
		}

		/// <summary>
		/// collection of geometries which can accessed during editing
		/// </summary>
		public IDictionary<FileMeta, PhysicalGeometry> AlignmentHelperObjects { get; } = new Dictionary<FileMeta, PhysicalGeometry>();

		public PhysicalGeometry OcclusionCombinedObject
		{
			get
			{
				// Returns null when the order is not configurable or has no occlusion files.
				var pOcclusionFiles = (Order as OrderConfigurable)?.OcclusionFiles.ToArray();
				if (pOcclusionFiles == null) return null;
				else if (pOcclusionFiles.Length == 0) return null;
				else
				{
					MeshBuilder pBuilder = new MeshBuilder(true, false, false);
					foreach (var pFile in pOcclusionFiles)
					{
						// Files not yet imported by PrepareAlignmentHelpers are skipped, so the
						// mesh can come out empty.
						if (!AlignmentHelperObjects.TryGetValue(pFile, out var pGeo)) continue;
						// Normals are computed from the geometry when the cached mesh has none.
						pBuilder.Append(pGeo.Geometry.Positions, pGeo.Geometry.TriangleIndices, pGeo.Geometry.Normals ?? MeshGeometryHelper.CalculateNormals(pGeo.Geometry));
					}
					return new PhysicalGeometry(pBuilder.ToMeshGeometry3D());
				}
			}
		}

		public void PrepareAlignmentHelpers()
		{
			if(Order is OrderPrintCreatable pOrder)
            {
				var pRegisterFiles = pOrder.OcclusionFiles.Concat(pOrder.AbutmentFiles).ToArray();
				foreach (var pFile in pRegisterFiles)
				{
					var pHelper = PolyhedronExchange.Import(pFile);
					// The indexer replaces an existing entry, so a second call re-imports instead
					// of duplicating.
					AlignmentHelperObjects[pFile] = new PhysicalGeometry(pHelper);
				}
			}
		}

		public void ClearCache(int variant = 0)
		{
			AlignmentHelperObjects.Clear();
			if (Order is OrderConfigurable pOrderConfigurable)
			{
				// The helper geometries are already gone, but an order that is being sent keeps
				// its own cache.
				if (pOrderConfigurable.IsBeingSent) return;
				pOrderConfigurable.ClearCache();
			}
		}

		public EditToolBase PrintCreationNavigation
		{
			get => _PrintCreationNavigation;
			set => SetProperty(ref _PrintCreationNavigation, value, OnPrintCreationNavigationChanged);
		}

		private void OnPrintCreationNavigationChanged()
        {
			CommandProcessors.Clear();
        }

		private EditToolBase _PrintCreationNavigation;

		private IDictionary<object, CommandProcessor> _CommandProcessors = new Dictionary<object, CommandProcessor>();
		public IDictionary<object, CommandProcessor> CommandProcessors 
		{ 
			get => _CommandProcessors;
			protected set => SetProperty(ref _CommandProcessors, value);
		}
	}
}
