/*
 * Tests of the order services against a separate server process, and of the order, persistence and
 * editing services in memory. StandInServers starts the built Servers.dll with a copied data
 * folder on a port the system picks, and waits for the line in its output that names the address.
 * It is an xUnit class fixture, so all tests in ServicesWebTests share one process, which is
 * killed after them. The web tests send SOAP requests built from the program's request templates,
 * which ServicesOrderTests finds by walking up to the solution folder. The other tests register
 * orders, write them through a snapshot, restore them, and open and stop edit processes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Environment.Data;
using Ralvirix.Environment.Events;
using Ralvirix.Models;
using Xunit;

namespace Ralvirix.Tests
{
	/// <summary>
	/// The stand-in servers (stubs/Servers, built through the test project's reference) on a free
	/// loopback port, with a copy of their data.
	/// </summary>
	public sealed class StandInServers : IDisposable
	{
		/// <summary>
		/// Kept so that Dispose can kill the process together with its child processes.
		/// </summary>
		private readonly Process _Process;
		public string BaseUri { get; }
		/// <summary>
		/// The server is pointed at this copy, so anything it writes during the tests lands here
		/// and is deleted in Dispose.
		/// </summary>
		public string DataFolder { get; } = Directory.CreateTempSubdirectory().FullName;

		public StandInServers()
		{
			// bin/<configuration>/<framework>/ of this test project
			var configuration = Path.GetFileName(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)));
			var dll = ServicesOrderTests.RepoPath("stubs", "Servers", "bin", configuration, "net10.0", "Servers.dll");
			// Fails at once and names the expected path when the server project has not been
			// built.
			Assert.True(File.Exists(dll), "stand-in servers not built: " + dll);
			foreach (var file in Directory.GetFiles(ServicesOrderTests.RepoPath("stubs", "Servers", "data")))
				File.Copy(file, Path.Combine(DataFolder, Path.GetFileName(file)));

			// Uses the host named by DOTNET_HOST_PATH when that variable is set, and otherwise
			// runs dotnet from the path.
			var start = new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
			// Port 0 lets the system choose a free port; the chosen address is read back from the
			// server's output.
			foreach (var argument in new[] { dll, "--urls", "http://127.0.0.1:0", "--data", DataFolder })
				start.ArgumentList.Add(argument);
			var output = new StringBuilder();
			// Continuations run asynchronously, so the code that waits on this task does not run
			// on the thread that reads the output.
			var listening = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
			_Process = new Process { StartInfo = start, EnableRaisingEvents = true };
			_Process.OutputDataReceived += (s, e) =>
			{
				// Output and error lines can arrive on different threads, so both are appended
				// under one lock; the collected text goes into the failure messages.
				lock (output) output.AppendLine(e.Data);
				var at = e.Data?.IndexOf("Now listening on:") ?? -1;
				if (at >= 0) listening.TrySetResult(e.Data.Substring(at + "Now listening on:".Length).Trim());
			};
			_Process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			// If the process ends before it is listening, the wait fails and reports its output;
			// after a successful start, this TrySetException has no effect.
			_Process.Exited += (s, e) => listening.TrySetException(new InvalidOperationException("stand-in servers ended:\n" + output));
			_Process.Start();
			// Asynchronous reading can only begin after Start, and without it the listening line
			// would never be seen.
			_Process.BeginOutputReadLine();
			_Process.BeginErrorReadLine();
			Assert.True(listening.Task.Wait(TimeSpan.FromSeconds(60)), "stand-in servers did not start:\n" + output);
			// The trailing slash makes relative URIs resolve under the base rather than replace
			// its last segment.
			BaseUri = listening.Task.Result.TrimEnd('/') + "/";
		}

		/// <summary>A service of the order system, addressed as the program addresses it.</summary>
		public string OrderSystem(string service) => new Uri(new Uri(BaseUri), UserGroup.OrderSystemPart + "/" + service).AbsoluteUri;

		public void Dispose()
		{
			// Waits for the process to exit before deleting the folder it was given.
			_Process.Kill(true);
			_Process.WaitForExit();
			_Process.Dispose();
			Directory.Delete(DataFolder, true);
		}
	}

	/// <summary>
	/// The session the order services read: an authenticated customer whose data lie in a
	/// temporary folder.
	/// </summary>
	public class TestUserService : IUserService
	{
		public event PropertyChangedEventHandler PropertyChanged;
		public string DataTransferAcceptanceText => null;
		/// <summary>
		/// The web tests use customer 10001 as the known customer and expect 99999 to be refused.
		/// </summary>
		public Authentication AuthenticationInfo { get; } = new Authentication { CustomerNumber = "10001", InvoiceNumber = "RE-5001", IsAuthenticated = true };
		public Preferences Preferences => null;
		public Customer CustomerInfo { get; } = new Customer { Number = "10001", Name = "Dental Lab Example", PrintingCenter = "0" };
		/// <summary>
		/// Each instance has its own temporary folder; the synchronizer test uses it as the root
		/// for order folders.
		/// </summary>
		public string CustomerDataFolder { get; } = Directory.CreateTempSubdirectory().FullName;
		/// <summary>
		/// The session cannot be changed: login and logout calls throw NotSupportedException.
		/// </summary>
		public Task LoginAsync(Authentication authentication) => throw new NotSupportedException();
		public void SkipLogin(Authentication authentication) => throw new NotSupportedException();
		public void Logout() => throw new NotSupportedException();
		public void MoveAllCustomersData(string to) => throw new NotSupportedException();
	}

	/// <summary>
	/// xUnit creates the StandInServers fixture once for this class and disposes it after the last
	/// test.
	/// </summary>
	public class ServicesWebTests : IClassFixture<StandInServers>
	{
		/// <summary>
		/// The start tag is passed as a literal string, so it must match the answer's element,
		/// namespace included, exactly.
		/// </summary>
		private const string SHIP_TO_START = "<GetShipToAddressesResponse xmlns=\"http://tempuri.org/OutboundCustShipToAddressIISWebService/\">";
		private const string SHIP_TO_END = "</GetShipToAddressesResponse>";
		private readonly StandInServers _Servers;

		public ServicesWebTests(StandInServers servers)
		{
			_Servers = servers;
		}

		/// <summary>
		/// Fills the placeholders of the template by plain string replacement.
		/// </summary>
		private static string CheckCustomer(string customer, string invoice) =>
			ServicesOrderTests.Template("Request_CheckCustomer.xml").Replace("{CustomerNumber}", customer).Replace("{InvoiceNumber}", invoice);

		private static string ShipTo(string customer) =>
			ServicesOrderTests.Template("Request_GetShippingAddresses.xml").Replace("{CustomerNumber}", customer);

		[Fact]
		public async Task WebServiceGetsAKnownCustomersDataAndShipToAddresses()
		{
			using var web = new RalvirixWebService();
			var check = _Servers.OrderSystem("InboundCheckCustDDLIISWebService.svc");

			// GetResponseAsync returns the raw answer text, so the checks look for the customer's
			// elements as substrings.
			var answer = await web.GetResponseAsync(web.CreateRequest(check, CheckCustomer("10001", "RE-5002")));
			Assert.Contains("<Customer_No>10001</Customer_No>", answer);
			Assert.Contains("<Name>Dental Lab Example</Name>", answer);
			Assert.Contains("<DZ_No>0</DZ_No>", answer);

			// The same request, deserialized into ContactInNavision from the text between the
			// Contact tags.
			var contact = await web.PerformCommonSoapRequestAsync<ContactInNavision>(check, CheckCustomer("10001", "RE-5002"),
				"<Contact xmlns=\"urn:microsoft-dynamics-nav/xmlports/x50016\">", "</Contact>", CancellationToken.None);
			Assert.Equal("DPD", contact.Default_Shipping_Agent_Code);
			Assert.Equal(new[] { "STD", "EXPRESS" }, contact.Shipping_Agent_Services.Select(t => t.ServiceCode));

			var addresses = (await web.PerformCommonSoapRequestAsync<ShippingAddressesResponse>(_Servers.OrderSystem("OutboundCustShipToAddressIISWebService.svc"),
				ShipTo("10001"), SHIP_TO_START, SHIP_TO_END, CancellationToken.None)).ShippingAddresses;
			// The addresses keep the order the server lists them in, and only the first is the
			// default.
			Assert.Equal(new[] { "MAIN", "BR2" }, addresses.Select(t => t.Code));
			Assert.True(addresses[0].IsDefaultShippingAddress);
			Assert.False(addresses[1].IsDefaultShippingAddress);
			Assert.Equal("Graz", addresses[1].City);
		}

		/// <summary>
		/// The sales line of a printed scan as OutboxService fills the request templates (they are
		/// read through WPF there); the order system prices it from its price list.
		/// </summary>
		[Fact]
		public async Task MinimumOrderWithACastScanIsPricedByTheOrderSystem()
		{
			var order = new OrderMinimum();
			order.Files.Add(new Scan("cast.stl") { Type = Catalogue.ScanTypes.Single(t => t.ProposedPersistentAdress == "cast") });
			// A single cast scan yields exactly one job group, whose Name and Count fill the sales
			// line.
			var group = Assert.Single(order.JobGroups);
			var line = ServicesOrderTests.Template("Request_CreateSalesOrder_SalesLine.xml").Replace("{LineNumber}", "1").Replace("{Name}", group.Name).Replace("{Quantity}", group.Count.ToString());
			// Placeholders that are still unfilled, for example "{Date}", are replaced with empty
			// text before the request is sent.
			var request = Regex.Replace(ServicesOrderTests.Template("Request_CalcSalesOrder.xml").Replace("{CustomerNumber}", "10001").Replace("{Jobs}", line), "{[A-Za-z]+}", "");
			using var web = new RalvirixWebService();

			var priced = await web.PerformCommonSoapRequestAsync<OrderInNavision>(_Servers.OrderSystem("InboundCalcOrderIISWebService.svc"),
				request, "<inboundCalcSalesOrder>", "</inboundCalcSalesOrder>", CancellationToken.None);
			// The total is computed by the server from its price data, not by the client.
			Assert.Equal(22m, priced.Total_Amount);
		}

		[Fact]
		public async Task WebServiceFailsForAnUnknownCustomer()
		{
			using var web = new RalvirixWebService();

			// An unknown customer on the check service raises WebException, and the server's text
			// ends up in the message.
			var refused = await Assert.ThrowsAsync<WebException>(() =>
				web.GetResponseAsync(web.CreateRequest(_Servers.OrderSystem("InboundCheckCustDDLIISWebService.svc"), CheckCustomer("99999", "RE-5001"))));
			Assert.Contains("do not match", refused.Message);

			// The ship-to service reports an unknown customer through HTTP status 500, which
			// arrives as HttpRequestException.
			var error = await Assert.ThrowsAsync<HttpRequestException>(() =>
				web.PerformCommonSoapRequestAsync<ShippingAddressesResponse>(_Servers.OrderSystem("OutboundCustShipToAddressIISWebService.svc"),
					ShipTo("99999"), SHIP_TO_START, SHIP_TO_END, CancellationToken.None));
			Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
		}
	}

	public class ServicesOrderTests
	{
		public static string RepoPath(params string[] parts)
		{
			var folder = AppContext.BaseDirectory;
			// Walks up from the base directory until it reaches the folder holding Ralvirix.sln;
			// at the file system root GetDirectoryName returns null and the search throws.
			while (!File.Exists(Path.Combine(folder, "Ralvirix.sln")))
				folder = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(folder)) ?? throw new DirectoryNotFoundException("Ralvirix.sln above " + AppContext.BaseDirectory);
			return Path.Combine(new[] { folder }.Concat(parts).ToArray());
		}

		/// <summary>
		/// Templates are read from disk in the services project's Assets folder.
		/// </summary>
		public static string Template(string name) => File.ReadAllText(RepoPath("Ralvirix.EasyModel.Services", "Assets", name));

		[Fact]
		public void RegisterOrderGivesIdsAndSerialNumbers()
		{
			var user = new TestUserService();
			var orders = new OrderService(new EventAggregator(), user);
			var first = new OrderMinimum();
			var second = new OrderMinimum();

			orders.RegisterOrder(first);
			orders.RegisterOrder(second);

			Assert.Equal(new OrderBase[] { first, second }, orders.Orders);
			// Serial numbers count up from 000 in the order in which orders are registered.
			Assert.Equal("000", first.SerialNumber);
			Assert.Equal("001", second.SerialNumber);
			Assert.Matches("^[0-9]{7}$", first.DayUniqueId);
			Assert.Equal(5, first.FixedRandomId.Length);
			// The random ids are compared ignoring case, so two ids that differ only in case would
			// count as a collision.
			Assert.False(string.Equals(first.FixedRandomId, second.FixedRandomId, StringComparison.OrdinalIgnoreCase));
			Assert.NotEqual(first.FixedUniqueId, second.FixedUniqueId);
			Assert.Same(user.CustomerInfo, first.Creator);
			// Registration makes the new order dirty, so the next snapshot writes it.
			Assert.True(first.IsDirty);
			Assert.True(DateTime.Now - first.CreationTime < TimeSpan.FromMinutes(1));
		}

		[Fact]
		public void SynchronizerWritesTheOrderIntoItsFolderAndARestoreReadsItBack()
		{
			var user = new TestUserService();
			var events = new EventAggregator();
			var serialization = new SerializationService(events);
			var orders = new OrderService(events, user);
			var synchronizer = new OrderPersistentSynchronizer(orders, new UserFocusService(events), user, serialization, events);
			var scan = Path.Combine(Directory.CreateTempSubdirectory().FullName, "upper.stl");
			File.WriteAllText(scan, "solid upper");

			var order = new OrderMinimum { Remarks = "by Friday" };
			order.ForPatient.FullName = "Jane Doe";
			orders.RegisterOrder(order);
			var folder = synchronizer.OrderFolderPath(order);
			// The order folder is named by FixedUniqueId under the customer's data folder and is
			// created on registration.
			Assert.Equal(Path.Combine(user.CustomerDataFolder, order.FixedUniqueId), folder);
			Assert.True(Directory.Exists(folder));
			order.Files.Add(new FileMeta(scan));
			// Adding a file copies it into the order folder, with the name prefixed by
			// FixedRandomId and an underscore.
			var collected = Path.Combine(folder, order.FixedRandomId + "_upper.stl");
			Assert.Equal("solid upper", File.ReadAllText(collected));

			// logging out: the snapshot writes the changed orders, then the session is wiped
			serialization.CreateSnapshot(user.CustomerDataFolder);
			events.GetEvent<ObliterateConfidentialData>().Publish();
			// The order file and the snapshot file are both written; the order is no longer dirty,
			// its folder stays, and only the in-memory list is cleared.
			Assert.True(File.Exists(Path.Combine(folder, OrderPersistentSynchronizer.ORDER_EXCHANGE_FILE_NAME)));
			Assert.True(File.Exists(Path.Combine(user.CustomerDataFolder, SerializationService.SNAPSHOT_FILE_NAME)));
			Assert.False(order.IsDirty);
			Assert.Empty(orders.Orders);
			Assert.True(Directory.Exists(folder));

			// the next login of the same customer
			var events2 = new EventAggregator();
			var serialization2 = new SerializationService(events2);
			var orders2 = new OrderService(events2, user);
			var synchronizer2 = new OrderPersistentSynchronizer(orders2, new UserFocusService(events2), user, serialization2, events2);
			// New services built over the same customer folder, as a new login would build them.
			serialization2.RestoreFromSnapshot(user.CustomerDataFolder);

			// The restored order is a new object that carries the ids, serial number, text and
			// file of the one written.
			var restored = Assert.IsType<OrderMinimum>(Assert.Single(orders2.Orders));
			Assert.NotSame(order, restored);
			Assert.Equal(order.FixedUniqueId, restored.FixedUniqueId);
			Assert.Equal(order.FixedRandomId, restored.FixedRandomId);
			Assert.Equal("000", restored.SerialNumber);
			Assert.Equal("by Friday", restored.Remarks);
			Assert.Equal("Jane Doe", restored.ForPatient.FullName);
			// The file points to the copy in the order folder, not to the scan it was added from.
			Assert.Equal(Path.GetFullPath(collected), Assert.Single(restored.Files).PathAbsolute);

			var next = new OrderMinimum();
			orders2.RegisterOrder(next);
			// Numbering continues after the restored 000.
			Assert.Equal("001", next.SerialNumber);
			// The synchronizers are held by nothing but their subscriptions, so they are kept
			// reachable until the test has finished.
			GC.KeepAlive(synchronizer);
			GC.KeepAlive(synchronizer2);
		}

		/// <summary>
		/// The preferences' socket heights as UserService.Logout writes them and its constructor
		/// reads them (UserService and Preferences name their folders by the main module's product
		/// name, which the test host here does not have).
		/// </summary>
		[Fact]
		public void StoredSocketHeightsAreReadBack()
		{
			var folder = Directory.CreateTempSubdirectory().FullName;
			new SerializationService(new EventAggregator()).ObjectToFile(new double[] { 12, 14 }, folder, UserService.PREFERENCES_FILENAME);
			// The value written by ObjectToFile is read back by FileToObject under the same folder
			// and file name.
			Assert.Equal(new double[] { 12, 14 }, SerializationService.FileToObject<double[]>(folder, UserService.PREFERENCES_FILENAME));
		}

		[Fact]
		public void UserFocusServiceOpensSwitchesAndStopsEditProcesses()
		{
			var events = new EventAggregator();
			var orders = new OrderService(events, new TestUserService());
			var focus = new UserFocusService(events);
			var editing = focus.OrderEditingInfo;
			var a = new OrderMinimum();
			var b = new OrderMinimum();
			orders.RegisterOrder(a);
			orders.RegisterOrder(b);
			var switches = new System.Collections.Generic.List<(OrderEditProcess, OrderEditProcess)>();
			// Records each (from, to) pair of an active-process change.
			editing.ActiveProcessWillChange += (from, to) => switches.Add((from, to));

			focus.EditOrder(a);
			var processA = focus.OrderToProcess(a);
			Assert.Same(a, processA.Order);
			Assert.Same(processA, editing.ActiveProcess);
			Assert.Same(a, editing.ActiveOrder);

			focus.EditOrder(b);
			var processB = focus.OrderToProcess(b);
			// Editing an order a second time reuses its process, and processes stay in the order
			// they were opened.
			focus.EditOrder(a);
			Assert.Same(processA, focus.OrderToProcess(a));
			Assert.Equal(new[] { processA, processB }, editing.Processes);
			Assert.Same(processA, editing.ActiveProcess);

			focus.SelectOrder(b);
			Assert.Same(b, editing.ActiveOrder);
			// Selecting an order changes ActiveOrder but leaves ActiveProcess unchanged.
			Assert.Same(processA, editing.ActiveProcess);

			// the editor's save button
			processA.RequestStop();
			Assert.Null(editing.ActiveProcess);
			Assert.Null(editing.ActiveOrder);
			Assert.Null(focus.OrderToProcess(a));
			Assert.Equal(new[] { processB }, editing.Processes);
			// The process of a is already gone, so this stop gets null and adds no switch.
			focus.StopOrderEditProcess(focus.OrderToProcess(a));
			// The pairs trace the calls: edit a (null to A), edit b (A to B), edit a (B to A),
			// stop A (A to null).
			Assert.Equal(new[] { (null, processA), (processA, processB), (processB, processA), (processA, (OrderEditProcess)null) }, switches);

			focus.EditOrder(b);
			// Wiping confidential data ends every edit process, including the one just opened.
			events.GetEvent<ObliterateConfidentialData>().Publish();
			Assert.Empty(editing.Processes);
			Assert.Null(editing.ActiveProcess);
			// Keeps the order service alive, since its subscriptions take part in the test.
			GC.KeepAlive(orders);
		}
	}
}
