/*
 * Connects this application to external programs in both directions. BuildArgsSam turns an order's
 * two jaw scans, its cut planes and its tag into one command line, and Call finds a program's path
 * in the registry and starts it with that command line. HandleArgs works the other way: it waits
 * until customer info is loaded, reads the incoming arguments and turns the Man and Max file paths
 * into scans through JawBonePathsToScans. It then hands them to one of three order handlers. Index
 * 0 means the Max jaw bone and index 1 the Man jaw bone throughout.
 */
using prirotra.DotNet;
using prirotra.HelixSharpDx;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using Ralvirix.Services;
using System.Threading.Tasks;

namespace Ralvirix.EasyModel.Services
{
	public class OrderIntegrationService
	{
		public const string AXIOPRISA_SERVICENAME = "Axioprisa";

		public const string AXIOSNAPMOUNT_SERVICENAME = "AxioSnapMount";

		/// <summary>
		/// Call appends these to a service name to form registry value names, trying them in this
		/// order and stopping at the first one that starts a process.
		/// </summary>
		protected static readonly string[] STABILITY_LEVELS_SUFFIX = new[]
		{
			"_DEV_1",
			"_TESTING_1",
			"__1"
		};

		/// <summary>
		/// Holds a full key path beginning with the current-user hive's name, which is the form
		/// Registry.GetValue expects for its key argument.
		/// </summary>
		protected static readonly string SAM_REGKEY = Path.Combine(Registry.CurrentUser.Name, "Software", "SAM", "Shared");

		private readonly IUserFocusService _UserFocusService;

		private readonly IOrderService _OrderService;

		private readonly IUserUiService _UserUiService;

		private readonly IUserService _UserService;

		private readonly IPushyInteractionsService _PushyInteractionsService;

		private readonly IOrderPersistentSynchronizer _OrderPersistentSynchronizer;

		/// <summary>
		/// Yields one Scan for each non-null entry among the first two slots, and the slot index is
		/// used as the jaw bone type id. For example, [null, "a.stl"] yields a single scan of type
		/// 1. The array needs at least two entries, and First throws if the catalogue has no
		/// matching jaw bone type.
		/// </summary>
		protected IEnumerable<Scan> JawBonePathsToScans(string[] jawBonePaths)
		{
            for (var typeId = 0; typeId < 2; ++typeId)
            {
                if (jawBonePaths[typeId] == null)
                {
                    continue;
                }

                var scan = new Scan(jawBonePaths[typeId])
                {
                    Type = Catalogue.ScanTypes.First(t => t.IsJawBone && (t.JawBoneTypeId == typeId))
                };

                yield return scan;
            }
        }

        public string BuildArgsSam(OrderPrintCreatable order, Scan[] scans, string workDir)
        {
            // The type 0 scan becomes --fileMax and the type 1 scan becomes --fileMan, matching
            // the bones array indices in HandleArgs.
            var scanMax = scans.FirstOrDefault(t => (t.Type.IsJawBone && (t.Type.JawBoneTypeId == 0)));
            var scanMan = scans.FirstOrDefault(t => (t.Type.IsJawBone && (t.Type.JawBoneTypeId == 1)));

            var s_miParts = new List<string>();
            var s_calleeParts = new List<string>();
            var calleeArgs = new List<string>();
            var miArgs = new List<string>();

            // HandleArgs reads an incoming --orderId argument into miId, and that value takes
            // precedence over every other kind of handling there.
            calleeArgs.Add($"--orderId={order.FixedUniqueIdOnlyNumbers}");
            s_miParts.Add($"--extCallPath=\"{prirotra.DotNet.Abbreviations.ExeInfo.FileName}\"");
            s_miParts.Add($"--extCallArgs=\"{string.Join(';', calleeArgs)}\"");
            s_miParts.Add($"--workDir=\"{workDir}\"");
            s_miParts.Add($"--fileMan=\"{scanMan.PathAbsolute}\"");
            s_miParts.Add($"--fileMax=\"{scanMax.PathAbsolute}\"");
            s_miParts.Add("--extCooSystem=ralvirix");

            s_calleeParts.Add("--extCallAllowAsm");

            miArgs.Add("--printCfgMan=ralvirix");
            miArgs.Add("--printCfgMax=ralvirix");
            miArgs.Add($"--genImprint=\"{order.Tag}\"");

            // Any failure here is only traced, so the string is still built, just without the two
            // cut-plane arguments.
            try //cut plane
            {
                Matrix mToRawMat;
                float padding;

                {
                    // The inverse of the edit jaw's local pose, as a matrix, is the transform
                    // CutPlane applies to each plane's point and normal.
                    var proxy = order.EditJaw.PoseLocal;
                    proxy = proxy.Inverse;
                    mToRawMat = proxy.ToMatrix();
                    // The manufacturing thickness is the clearance CutPlane keeps below the lowest
                    // modifier.
                    padding = (float)order.TheManufacturingSettings.Thickness;
                }

                using (var culSco = new CultureScope(System.Globalization.CultureInfo.InvariantCulture))
                {
                    // Bones[1] supplies the Man plane and Bones[0] the Max plane, the same index
                    // convention as the scan files.
                    miArgs.Add($"--cutPlaneMan={CutPlane(order.EditJaw.Bones[1], mToRawMat, padding)}");
                    miArgs.Add($"--cutPlaneMax={CutPlane(order.EditJaw.Bones[0], mToRawMat, padding)}");
                }
            }
            catch(Exception exc)
            {
                exc.TraceErrorException();
            }

            var s_miArgs = string.Join(';', miArgs);
            // Strips every double quote so the joined list can be wrapped in quotes as a single
            // --asmCallArgs value. For example, --genImprint="T1" becomes --genImprint=T1.
            s_miArgs = new string(s_miArgs.Where(t => t != '"').BuildString());
            s_calleeParts.Add($"--asmCallArgs=\"{s_miArgs}\"");

            // When files are not aligned, the Max, Man and cut-plane arguments are nested inside
            // --asmCallArgs next to the AxioPrisa scan. Otherwise they are appended directly.
            if (!(order.AreAllFilesAligned))
            {
                var axDecl = order.CoreFiles.FirstOrDefault(t => t is Scan scan && scan.Type == Catalogue.ScanTypeAxioPrisa);
                s_calleeParts.Add($"--fileAxp=\"{axDecl.PathAbsolute}\"");

                return string.Join(' ', s_miParts.Concat(s_calleeParts));
            }
            else
            {
                return string.Join(' ', s_miParts.Concat(miArgs));
            }
        }

        /// <summary>
        /// Returns a plane as "point:normal", each written as three '|'-separated numbers. The
        /// point lies on the up axis at y = BaseMinimumY + max(0.1, SocketHeight - 5), lowered if
        /// needed to keep padding below the lowest modifier. For example, SocketHeight 12 and
        /// BaseMinimumY 2 give y = 9, and LowestModifierPositionY 10 with padding 2 lowers it to 8.
        /// </summary>
        protected string CutPlane(JawBone bone, Matrix transform, float padding)
        {
            Vector3 n = Vector3.Up;
            var ellMinHeight = MathF.Max(0.1f, (float)bone.SocketHeight - 5f);
            var y = bone.BaseMinimumY + ellMinHeight;

            try
            {
                // If reading the lowest modifier position throws, the error is reported and y
                // keeps its unclamped value.
                y = Math.Min(y, bone.LowestModifierPositionY - padding);
            }
            catch(Exception exc)
            {
                exc.DealMessageInfo();
            }
            var p = new Vector3(0, y, 0);

            // Type 0 bones get both the point and the normal mirrored in Y before they are
            // transformed.
            if (bone.JawBoneTypeId == 0)
            {
                p.Y = -p.Y;
                n.Y = -n.Y;
            }

            // TransformNormal ignores translation, while TransformCoordinate applies it along with
            // the perspective divide.
            n = Vector3.TransformNormal(n, transform);
            p = Vector3.TransformCoordinate(p, transform);

            // Axes are reordered to X, -Z, Y, so a point (1, 2, 3) is written as "1|-3|2".
            var output = $"{p.X}|{-p.Z}|{p.Y}:{n.X}|{-n.Z}|{n.Y}";
            return output;
        }

        /// <summary>
        /// For "Axioprisa" this tries "Axioprisa_DEV_1", then "Axioprisa_TESTING_1", then
        /// "Axioprisa__1". A missing or non-string value, a missing file or a thrown exception
        /// moves on to the next suffix. The process handle is disposed at once without waiting for
        /// the process.
        /// </summary>
        public void Call(string serviceName, string args)
        {
            var ok = false;
            foreach (var stabSuffix in STABILITY_LEVELS_SUFFIX)
            {
                try
                {
                    var fullsn = serviceName + stabSuffix;
                    var pathObj = Microsoft.Win32.Registry.GetValue(SAM_REGKEY, fullsn, null);
                    if (!(pathObj is string pathStr))
                    {
                        ErrorHandling.MessageInfo($@"The value ""{fullsn}"" was not found in ""{SAM_REGKEY}"".");
                        continue;
                    }

                    if (!(System.IO.File.Exists(pathStr)))
                    {
                        ErrorHandling.MessageInfo($@"The file ""{pathStr}"" does not exist.");
                        continue;
                    }

                    ErrorHandling.MessageInfo($"starting \"{pathStr}\" with arguments \"{args}\"");

                    Process.Start(pathStr, args)?.Dispose();

                    ok = true;
                }
                catch(Exception exc)
                {
                    exc.DealMessageError(1);
                    continue;
                }

                // Only reached after a successful start, because every other path ends in
                // continue.
                break;
            }

            if (!ok)
            {
                // Thrown only when no suffix produced a started process.
                throw new FileNotFoundException($"It was not possible to call {serviceName}.");
            }
        }

        public OrderIntegrationService(IUserFocusService userFocusService, IOrderService orderService, IUserUiService userUiService, IUserService userService, IPushyInteractionsService pushyInteractionsService, IOrderPersistentSynchronizer orderPersistentSynchronizer)
		{
			_UserFocusService = userFocusService;
			_OrderService = orderService;
			_UserUiService = userUiService;
			_UserService = userService;
			_PushyInteractionsService = pushyInteractionsService;
			_OrderPersistentSynchronizer = orderPersistentSynchronizer;
		}

        /// <summary>
        /// Polls every 200 ms with no timeout, so nothing is parsed until the user service has
        /// customer info.
        /// </summary>
        public async Task HandleArgs(string[] p)
        {
            while (_UserService.CustomerInfo == null)
            {
                await (Task.Delay(200));
            }

            var bones = new string[2];
            var axp = false;
            var anySam = false;
            var ortho = false;
            string miId = null;

            try
            {
                // Chooses the orthodontia order class over the default design class when the
                // common handler runs.
                ortho = p.Any(t => (t.AssignmentVariable() == "--orderClass") && (t.AssignmentValue() == "orthodontia"));
            }
            catch(Exception exc)
            {
                exc.DealMessageInfo();
            }

            try
            {
                // These prefix checks are case-sensitive, unlike the "--sam-" checks below.
                bones[1] = p.FirstOrDefault(t => t.StartsWith("--fileMan="))?.AssignmentValue();
            }
            catch (Exception exc)
            {
                exc.DealMessageInfo();
            }

            try
            {
                bones[0] = p.FirstOrDefault(t => t.StartsWith("--fileMax="))?.AssignmentValue();
            }
            catch (Exception exc)
            {
                exc.DealMessageInfo();
            }

            // Without this license check, axp and anySam stay false and miId stays null, so only
            // the common order path can run.
            if (WupiCached.CheckLicense(2))
            {
                try
                {
                    axp = p.Contains(@"--sam-axp", StringComparer.InvariantCultureIgnoreCase);
                }
                catch (Exception exc)
                {
                    exc.DealMessageInfo();
                }

                try
                {
                    anySam = p.Any(t => t.StartsWith("--sam-", StringComparison.InvariantCultureIgnoreCase));
                }
                catch (Exception exc)
                {
                    exc.DealMessageInfo();
                }

                try
                {
                    miId = p.FirstOrDefault(t => t.StartsWith("--orderId="))?.AssignmentValue();
                }
                catch (Exception exc)
                {
                    exc.DealMessageInfo();
                }
            }

            IList<Scan> scans = JawBonePathsToScans(bones).ToList();

            // Dispatch order: an order id wins first. Next comes two or more scans with --sam-axp.
            // Otherwise any scan goes to the common handler. With no scans and no id, nothing
            // happens.
            if (miId != null)
            {
                SendAxioSnapMountResult(miId, scans);
            }
            else
            {
                // Both operands are plain bools, so the non-short-circuit & gives the same result
                // as &&.
                if ((scans.Count >= 2) & axp)
                {
                    QuickAddOrderFromAxioPrisa(scans, p);
                }
                else
                {
                    if (scans.Count > 0)
                    {
                        if (anySam)
                        {
                            scans = TryHollowResult(scans);
                        }

                        if (ortho)
                        {
                            QuickAddOrderCommon<OrderDesignOrthodontia>(scans, p);
                        }
                        else
                        {
                            QuickAddOrderCommon<OrderDesignDefault>(scans, p);
                        }
                    }

                }
            }
        }

        protected IList<Scan> TryHollowResult(IEnumerable<Scan> scans)
        {
            return scans.ToList();
        }

        protected void SendAxioSnapMountResult(string id, IEnumerable<Scan> scans)
        {
        }

        /// <summary>
        /// Creates and registers the order before applying arguments, then applies each recognised
        /// switch in turn. A switch that throws is traced, and the loop continues with the next
        /// one. Unrecognised switches fall through the switch untouched. Defaults, shape and scans
        /// are applied afterwards, and the finished order is handed to the focus service for
        /// editing.
        /// </summary>
        protected T QuickAddOrderCommon<T>(IEnumerable<Scan> scans, string[] otherArgs) where T : OrderConfigurable, new()
        {
            var ord = new T();
            _OrderService.RegisterOrder(ord);

            foreach (var arg in otherArgs)
            {
                try
                {
                    switch (arg.AssignmentVariable())
                    {
                        case "--patient":
                            {
                                ord.ForPatient.FullName = arg.AssignmentValue();
                            }
                            break;
                        case "--dentist":
                            {
                                ord.Doctor.FullName = arg.AssignmentValue();
                            }
                            break;
                        case "--technician":
                            {
                                ord.Technician.FullName = arg.AssignmentValue();
                            }
                            break;
                        case "--tag":

                            {
                                ord.Tag = arg.AssignmentValue();
                            }
                            break;
                        case "--materialModel":
                            // A material the order forces is kept, and the argument is ignored.
                            if (!ord.IsForcingModelMaterial)
                            {
                                // First throws when no material matches the address. The exception
                                // is traced and the material stays unchanged.
                                ord.MaterialModel = Catalogue.PrintMaterials.First(t => t.ProposedPersistentAdress.Equals(arg.AssignmentValue(), StringComparison.InvariantCultureIgnoreCase));
                            }
                            break;
                        case "--materialStump":
                            if (!ord.IsForcingStumpMaterial)
                            {
                                ord.MaterialStump = Catalogue.PrintMaterials.First(t => t.ProposedPersistentAdress.Equals(arg.AssignmentValue(), StringComparison.InvariantCultureIgnoreCase));
                            }
                            break;
                        case "--orderType":
                            {
                                ord.Type = ord.AvailableTypes.First(
                                    t => t.Id.Equals(arg.AssignmentValue(), StringComparison.InvariantCultureIgnoreCase)
                                    );
                            }
                            break;
                        case "--remarksFile":
                            {
                                // A missing or unreadable file throws and is traced, and the
                                // remarks stay as they were.
                                ord.Remarks = File.ReadAllText(arg.AssignmentValue());
                            }
                            break;
                        case "--outputDirectory":
                            {
                                if (ord is OrderPrintCreatable ordfoo)
                                {
                                    ordfoo.OutputDirectoryOverride = arg.AssignmentValue();
                                }
                                else
                                {
                                    Trace.TraceWarning("outputDirectory was specified but order is not a OrderPrintCreatable");
                                }
                            }
                            break;
                    }
                }
                catch(Exception exc)
                {
                    exc.TraceErrorException();
                }
            }

            // Falls back to the upload type only if no --orderType was applied. It stays null if
            // that type is not among AvailableTypes.
            if (ord.Type == null)
            {
                ord.Type = ord.AvailableTypes.FirstOrDefault(t => (t == Catalogue.OrderTypeUpload));
            }


            // Unless the order forces its shape, the shape is always set to the
            // "defaultbone-nomod" model shape.
            if (!(ord.IsForcingModelShape))
            {
                ord.PrintModelShape = Catalogue.ModelShapes.First(t => t.ProposedPersistentAdress == "defaultbone-nomod");
            }

            // Scans are added after all arguments have been processed.
            foreach (var scan in scans)
            {
                ord.Files.Add(scan);
            }

            _UserFocusService.EditOrder(ord);

            return ord;
        }

        protected void QuickAddOrderFromAxioPrisa(IEnumerable<Scan> scans, string[] otherArgs)
        {
        }
	}
}
