/*
 * Sends an order to the server. It builds a details text and, where removable scans exist, one
 * combined mesh file. It also serializes the order with the patient name replaced by the order's
 * random id. Every file is uploaded to SharePoint under the order's numeric id, and then a
 * create-sales-order request built from XML templates is posted. SendOrderAsync wraps this with
 * the IsBeingSent and IsSent flags. CalcOrderAsync shares the template generation to fetch a
 * priced order, and progress counts one step per file plus one before the uploads and one after
 * placing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using prirotra.DotNet;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Environment.Data;
using Ralvirix.Environment.Models;
using Ralvirix.Environment.WpfExtensions;
using Ralvirix.Models;
using Ralvirix.Models.Operations;
using Ralvirix.Services;
using Trace = System.Diagnostics.Trace;

namespace Ralvirix.EasyModel.Services
{
	public class OutboxService : IOutboxService
	{
		protected ISerializationService _SerializationService;
		protected IUserService _UserService;
		protected IOrderPersistentSynchronizer _OrderPersistentSynchronizer;
		private readonly IRalvirixWebService _RalvirixWebService;
		private readonly IPushyInteractionsService _PushyInteractionsService;
		private readonly ISharePointService _SharePointService;
		private readonly CatalogueUpdateService _CatalogueUpdateService;

		public OutboxService(ISerializationService serializationService, IUserService userService, IOrderPersistentSynchronizer orderPersistentSynchronizer, IRalvirixWebService ralvirixWebService, IPushyInteractionsService pushyInteractionsService, ISharePointService sharePointService, CatalogueUpdateService catalogueUpdateService)
		{
			_OrderPersistentSynchronizer = orderPersistentSynchronizer;
			_RalvirixWebService = ralvirixWebService;
			_PushyInteractionsService = pushyInteractionsService;
			_SharePointService = sharePointService;
			_CatalogueUpdateService = catalogueUpdateService;
			_UserService = userService;
			_SerializationService = serializationService;
		}

		/// <summary>
		/// The order counts as being sent while this runs, and as sent once its sales order is
		/// placed.
		/// </summary>
		public async Task SendOrderAsync(OrderMinimum order, IEnumerable<TargetFile> targetFiles, IProgress<prirotra.DotNet.ProgressUpdate> progress)
		{
			// IsBeingSent is cleared in the finally block, so it resets even when sending throws;
			// IsSent is only set once uploading and placing both finish without an exception.
			order.IsBeingSent = true;
			try
			{
				await UploadAndPlaceOrderAsync(order, targetFiles, progress);
			}
			finally
			{
				order.IsBeingSent = false;
			}
			order.IsSent = true;
		}

		/// <summary>
		/// Sends the order's own files (those on disk).
		/// </summary>
		public Task SendOrderWithFilesAsync(OrderMinimum order, IProgress<prirotra.DotNet.ProgressUpdate> progress)
		{
			// Virtual-only files are skipped, and each remaining meta is wrapped so its content is
			// read from disk when opened.
			return SendOrderAsync(order, order.Files.Where(t => !t.IsVirtualOnly).Select(t => new TargetFileFromMetaFile(t)), progress);
		}

		protected async Task UploadAndPlaceOrderAsync(OrderMinimum order, IEnumerable<TargetFile> targetFiles, IProgress<prirotra.DotNet.ProgressUpdate> progress)
		{
			// Set before the order is serialized further down, so the value exists when
			// exchange.json is written.
			order.SentTime = DateTime.Now;

			var documentText = OrderToRalvirixStaff.CreateDocumentText(order, _UserService, _CatalogueUpdateService);

			const string documentName = "Details.txt";
			// Append returns a new sequence, so targetFiles must be reassigned; the same text is
			// also saved to the order folder below.
			targetFiles = targetFiles.Append(new TargetFileFromString(new FileMeta(documentName), documentText));

			try
			{
				File.WriteAllText(Path.Combine(_OrderPersistentSynchronizer.OrderFolderPath(order), documentName), documentText);
			}
			catch (Exception e)
			{
				// A failed local copy is only reported and does not stop the upload.
				e.DealMessageError();
			}
			if (order is OrderConfigurable orderConfigurable)
			{
				try
				{
					// Only the metas selected as Scan that are not virtual-only and whose type is
					// removable go into the combined mesh.
					var scans = targetFiles
						.Select(t => t.Meta)
						.CastSelect<Scan>()
						.Where(t => !t.IsVirtualOnly && t.Type?.IsRemoveable == true);
					var handles = scans.Select(t => PolyhedronExchange.Import(t)).ToArray();
					if (handles.Length > 0)
					{
						// If any removable in the tooth spot modifier is manufactured twice, each
						// handle is repeated, so 3 scans give 6 handles to Assemble.
						var allTwice = ((System.Collections.IEnumerable)orderConfigurable.EditJaw.ToothSpotModifier).CastSelect<RemovableBase>().Any(t => t.IsManufacturedTwice);
						var combined = RemovableBase.Assemble(handles.SelectMany(t => Enumerable.Repeat(t, allTwice ? 2 : 1)).ToArray(), 0.5f);
						var virtualPartFileName = orderConfigurable.MaterialStump.ShortName.Replace(' ', '_');
						// The name has the form "<FixedRandomId>_<StumpGroup>_<short name with
						// spaces as underscores>.stl".
						var file = new FileMeta(orderConfigurable.FixedRandomId + "_" + Strings.StumpGroup + "_" + virtualPartFileName + ".stl");
						targetFiles = targetFiles.Append(new TargetFileFromMesh(file, combined));
					}
				}
				catch (Exception e)
				{
					// A failure building the mesh is only traced, and the order is still sent
					// without the combined file.
					e.TraceError();
				}
			}

			// These hold the original values so the finally block can restore them after
			// serialization.
			var orderInfo = "";
			var outputDirectoryOverride = "";
			try
			{
				orderInfo = order.ForPatient.FullName;
				// While serializing, the patient name is swapped for FixedRandomId and
				// OutputDirectoryOverride is cleared, so exchange.json carries neither; the
				// finally block puts both back even if serialization throws.
				order.ForPatient.FullName = order.FixedRandomId;
				if (order is OrderPrintCreatable orderPrintCreatable)
				{
					outputDirectoryOverride = orderPrintCreatable.OutputDirectoryOverride;
					orderPrintCreatable.OutputDirectoryOverride = "";
				}

				var stream = new MemoryStream();
				_SerializationService.ObjectToStream(order, stream);
				// Rewound so the upload reads the serialized order from its start.
				stream.Position = 0;
				targetFiles = targetFiles.Append(new TargetFileFromOpenStream(new FileMeta("exchange.json"), stream));
			}
			finally
			{
				order.ForPatient.FullName = orderInfo;
				if (order is OrderPrintCreatable orderPrintCreatable)
					orderPrintCreatable.OutputDirectoryOverride = outputDirectoryOverride;
			}

			var targetFilesArray = targetFiles.ToArray();
			// The array is built once, and its length sets the step count: with 4 files that is 6
			// steps, one done now, one per upload and one after placing.
			using var progressReporter = new ProgressReporter(progress, targetFilesArray.Length + 2);

			progressReporter.StepDone(1);

			var filenameOnlyOrderId = order.FixedUniqueIdOnlyNumbers;

			foreach (var t in targetFilesArray)
			{
				var filename = t.Meta.FileName;
				// For upload-type configurable orders, scan files get manufacturing info added to
				// the uploaded name; the meta's own FileName is left unchanged.
				if (order is OrderConfigurable orderConfigurable2 && orderConfigurable2.Type == Catalogue.OrderTypeUpload)
				{
					var type = (t.Meta as Scan)?.Type;
					if (type != null)
						filename = orderConfigurable2.AppendAppropriateManufacturingInfoToFileName(filename, type);
				}
				
				// Each stream is disposed after its upload, and files are sent one at a time.
				await using var stream = t.Open();
				await _SharePointService.UploadOrderFile(filenameOnlyOrderId, filename, stream, progressReporter.Substep(true, 1f));
				progressReporter.StepDone(1);
			}

			// The order is placed only after every upload succeeds; an upload exception ends the
			// method before placement.
			await TryPlaceOrderAsync(order);
			
			progressReporter.StepDone(1);
		}

		protected static string OrderSystemPart => UserGroup.OrderSystemPart;

		/// <summary>
		/// The two actions differ only in the template they load as the outer document.
		/// </summary>
		public static readonly OrderRequestActionInfo ORDER_REQUEST_ACTION_CREATE = new OrderRequestActionInfo("Assets/Request_CreateSalesOrder.xml");
		public static readonly OrderRequestActionInfo ORDER_REQUEST_ACTION_CALC = new OrderRequestActionInfo("Assets/Request_CalcSalesOrder.xml");

		/// <summary>
		/// pIn is an in-out-parameter because the number of characters can change.
		/// </summary>
		public static void ReplaceToken(ref string pIn, string pToken, string pWith)
		{
			// A null value is treated as empty, so a missing field removes its token. pIn must not
			// be null and pToken must not be empty, or string.Replace throws.
			pWith ??= "";
			pIn = pIn.Replace(pToken, pWith);
		}

		public static string GenerateOrderRequestContent(OrderMinimum p, OrderRequestActionInfo orderRequestActionInfo, string customerNumber)
		{
			var result = ResourceAccess.ReadString(ResourceAccess.PackUri(orderRequestActionInfo.DocumentPath));
			// The sales line and comment line templates come from the create-sales-order assets
			// for both actions.
			var lineTemplate = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Request_CreateSalesOrder_SalesLine.xml"));
			var commentLineTemplate = ResourceAccess.ReadString(ResourceAccess.PackUri("Assets/Request_CreateSalesOrder_CommentLine.xml"));

			ReplaceToken(ref result, "{CustomerNumber}", customerNumber);
			ReplaceToken(ref result, "{FixedUniqueIdOnlyNumbers}", p.FixedUniqueIdOnlyNumbers);
			ReplaceToken(ref result, "{FixedRandomId}", p.FixedRandomId);

			// Shipping values have invisible, surrogate and private-use characters removed and XML
			// characters replaced; a missing job or address yields an empty value.
			ReplaceToken(ref result, "{ShippingAgent}", p.ShippingJob?.Name?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{ShippingAgentServiceCode}", p.ShippingJob?.ServiceCode?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{ShippingAddressCode}", p.ShippingAddress?.Code?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{ShippingAddressName}", p.ShippingAddress?.Name?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{ShippingAddressStreet}", p.ShippingAddress?.Street?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{ShippingAddressPostCode}", p.ShippingAddress?.Post_Code?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{ShippingAddressCity}", p.ShippingAddress?.City?.RemoveInvisible().RemoveSurrogatesAndPrivateUse().ReplaceXmlCharacters().BuildString());

			try
			{
				var jobs = new StringBuilder();
				var lineNumber = 0;
				foreach (var jobGroup in p.JobGroups)
				{
					var finalLine = lineTemplate;
					lineNumber++;
					ReplaceToken(ref finalLine, "{LineNumber}", lineNumber.ToString());
					ReplaceToken(ref finalLine, "{Name}", jobGroup.Name?.ReplaceXmlCharacters().BuildString());
					ReplaceToken(ref finalLine, "{Quantity}", jobGroup.Count.ToString());
					jobs.Append(finalLine);
				}
				ReplaceToken(ref result, "{Jobs}", jobs.ToString());
			}
			catch (Exception e)
			{
				// A failure while building the lines is reported and generation continues.
				e.DealMessageError();
			}

			var o = p as OrderConfigurable;

			// For orders that are not OrderConfigurable, o is null and both tokens become empty.
			ReplaceToken(ref result, "{Type}", o?.Type?.Name.ReplaceXmlCharacters().BuildString());
			ReplaceToken(ref result, "{MaterialsCombinedNames}", o?.MaterialsCombinedNames?.ReplaceXmlCharacters().BuildString());

			// Remarks are broken to lines of limited length, and each line after the split on '\n'
			// becomes its own comment line from the template.
			var finalRemarks = p.Remarks.LimitLineLengthBreak(80).ReplaceXmlCharacters().BuildString();
			{
				var finalRemarksBuilder = new StringBuilder();
				foreach (var line in finalRemarks.Split('\n'))
				{
					var finalLine = commentLineTemplate;
					ReplaceToken(ref finalLine, "{CommentLine}", line);
					finalRemarksBuilder.Append(finalLine);
				}
				ReplaceToken(ref result, "{Remarks}", finalRemarksBuilder.ToString());
			}
			return result;
		}

		public async Task<OrderInNavision> CalcOrderAsync(OrderMinimum p, CancellationToken cancellationToken)
		{
			// The SOAP reply between the inboundCalcSalesOrder tags is read into OrderInNavision;
			// the user's customer number must be set.
			var result = await _RalvirixWebService.PerformCommonSoapRequestAsync<OrderInNavision>(
					Environment.Properties.Settings.ServerAddress(Environment.Properties.Settings.Default.OrderServer, OrderSystemPart + "/InboundCalcOrderIISWebService.svc").AbsoluteUri,
					GenerateOrderRequestContent(p, ORDER_REQUEST_ACTION_CALC, _UserService.AuthenticationInfo!.CustomerNumber!),
					"<inboundCalcSalesOrder>",
					"</inboundCalcSalesOrder>",
					cancellationToken,
					"CalcOrder"
				);
			// For creators whose PrintingCenter is "1", VAT is recomputed at 20%: a total of 100
			// gives a VAT of 20 and 120 including VAT.
			if (p.Creator?.PrintingCenter == "1")
			{
				var vat = 0.2M;
				result.VAT_Amount = result.Total_Amount * vat;
				result.Amount_Incl_VAT = result.Total_Amount + result.VAT_Amount;
			}

			return result;
		}
		protected async Task TryPlaceOrderAsync(OrderMinimum p)
		{
			Trace.TraceInformation("Trying to place order " + p.FixedUniqueId);

			var content = GenerateOrderRequestContent(p, ORDER_REQUEST_ACTION_CREATE, _UserService.AuthenticationInfo!.CustomerNumber!);
			Trace.TraceInformation("Request content:\n" + content);
			// The create request cannot be cancelled. HandleCommon processes the reply, and the
			// response is disposed when the method ends.
			using var response = await _RalvirixWebService.PerformRequestAsync(Environment.Properties.Settings.ServerAddress(Environment.Properties.Settings.Default.OrderServer, OrderSystemPart + "/InboundCreateOrderIISWebService.svc").AbsoluteUri,
				content, CancellationToken.None);
			await response.HandleCommon();
		}
	}
}
