/*
 * Stand-in for the order system's SOAP services, written from the program's callers
 * (Ralvirix.EasyModel.Services: UserService, OutboxService and the request templates in its
 * Assets; the answer shapes from the XmlSerializer classes in Ralvirix.Models: ContactInNavision,
 * ShippingAddressesResponse, OrderInNavision, JobGroupInNavision, and Ralvirix.Environment's
 * ShippingJob). Real work: requests are read as XML (elements by local
 * name), checked against customers.json, orders are recorded in orders.jsonl and calculated from
 * the price list. Answers are SOAP envelopes; a refusal is a SOAP fault with status 500.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Servers {
  public class OrderSystem {
    private static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
    private static readonly XNamespace ContactNs = "urn:microsoft-dynamics-nav/xmlports/x50016";
    private static readonly XNamespace ShipToResponseNs = "http://tempuri.org/OutboundCustShipToAddressIISWebService/";
    private static readonly XNamespace ShipToNs = "urn:microsoft-dynamics-nav/xmlports/x50009";
    private static readonly XNamespace SalesNs = "urn:microsoft-dynamics-nav/xmlports/x5371214";
    private readonly string _DataFolder;
    private static readonly JsonSerializerOptions JsonOptions = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private readonly object _OrdersLock = new();

    public OrderSystem(string dataFolder) {
      _DataFolder = dataFolder;
    }

    public async Task<IResult> Handle(string part, string service, HttpRequest request) {
      XDocument doc;
      try {
        doc = await XDocument.LoadAsync(request.Body, LoadOptions.None, request.HttpContext.RequestAborted);
      } catch (XmlException e) {
        return Fault("request is not well-formed XML: " + e.Message);
      }
      var data = ServerData.Load(_DataFolder);
      Console.WriteLine($"order system: {part}/{service}");
      return service switch {
        "InboundCheckCustDDLIISWebService.svc" => CheckCustomer(doc, data),
        "OutboundCustShipToAddressIISWebService.svc" => ShipToAddresses(doc, data),
        "InboundCreateOrderIISWebService.svc" => CreateOrder(doc, data, part),
        "InboundCalcOrderIISWebService.svc" => CalcOrder(doc, data),
        _ => Results.NotFound()
      };
    }

    /// <summary>
    /// Known customer number with one of its invoice numbers: echoes Customer_No (what the client
    /// checks), then Name, DZ_No and the contact with its shipping agents. Anything else: fault.
    /// </summary>
    private IResult CheckCustomer(XDocument doc, ServerData data) {
      var c = data.Customer(Value(doc, "Customer_No"));
      var invoice = Value(doc, "Invoice_No");
      if (c is null || invoice == "" || !c.Invoices.Contains(invoice)) return Fault("customer number and invoice number do not match");
      var contact = new XElement(ContactNs + "Contact",
        new XElement(ContactNs + "Default_Shipping_Agent_Code", c.DefaultShippingAgent ?? ""),
        new XElement(ContactNs + "Default_Shipping_Agent_Service_Code", c.DefaultShippingAgentService ?? ""),
        new XElement(ContactNs + "Shipping_Agent_Services", c.ShippingAgents.Select(a => new XElement(ContactNs + "Shipping_Agent_Service",
          new XElement(ContactNs + "Shipping_Agent_Code", a.Code ?? ""),
          new XElement(ContactNs + "Shipment_Name", a.Name ?? ""),
          new XElement(ContactNs + "Shipping_Agent_Service_Code", a.Service ?? "")))));
      return Soap(new XElement("CheckCustomer_Result",
        new XElement("Customer_No", c.Number),
        new XElement("Name", c.Name ?? ""),
        new XElement("DZ_No", c.DzNo ?? "0"),
        new XElement("inboundVerifyCustInvCombi", contact)));
    }

    /// <summary>The ship-to addresses of a known customer, in the shape ShippingAddressesResponse reads.</summary>
    private IResult ShipToAddresses(XDocument doc, ServerData data) {
      var c = data.Customer(Value(doc, "Customer_No"));
      if (c is null) return Fault("unknown customer");
      return Soap(new XElement(ShipToResponseNs + "GetShipToAddressesResponse",
        new XElement(ShipToResponseNs + "outboundShiptoAddress", c.ShipTo.Select(a => new XElement(ShipToNs + "Ship_to_Address",
          new XElement(ShipToNs + "Code", a.Code ?? ""),
          new XElement(ShipToNs + "Name", a.Name ?? ""),
          new XElement(ShipToNs + "Street", a.Street ?? ""),
          new XElement(ShipToNs + "City", a.City ?? ""),
          new XElement(ShipToNs + "Post_Code", a.PostCode ?? ""),
          new XElement(ShipToNs + "DefaultShippingAddress", a.Default ? 1 : 0))))));
    }

    /// <summary>Checks the order and appends it to orders.jsonl; answers the new sales order number.</summary>
    private IResult CreateOrder(XDocument doc, ServerData data, string part) {
      var (c, lines, error) = ReadOrder(doc, data);
      if (error != null) return Fault(error);
      string orderNo;
      lock (_OrdersLock) {
        var file = Path.Combine(_DataFolder, "orders.jsonl");
        orderNo = "SO" + ((File.Exists(file) ? File.ReadLines(file).Count() : 0) + 1).ToString("D6");
        var record = new {
          orderNo, received = DateTime.Now, part, customer = c.Number,
          externalDocumentNo = Value(doc, "External_Document_No"), yourReference = Value(doc, "Your_Reference"),
          shippingAgent = Value(doc, "Shipping_Agent_Code"), shippingAgentService = Value(doc, "Shipping_Agent_Service_Code"),
          shipTo = new { code = Value(doc, "Ship_to_Code"), name = Value(doc, "Ship_to_Name"), street = Value(doc, "Ship_to_Address"), postCode = Value(doc, "Ship_to_Post_Code"), city = Value(doc, "Ship_to_City") },
          orderType = Value(doc, "Order_Type"), materials = Value(doc, "Materials"),
          lines = lines.Select(l => new { no = l.No, quantity = l.Quantity }),
          comments = doc.Descendants().Where(e => e.Name.LocalName == "Comment_Line").Select(e => e.Value.Trim()).Where(t => t != "")
        };
        File.AppendAllText(file, JsonSerializer.Serialize(record, JsonOptions) + "\n");
      }
      Console.WriteLine($"order {orderNo} recorded for customer {c.Number}");
      return Soap(new XElement("CreateSalesOrder_Result",
        new XElement("Sales_Order_No", orderNo), new XElement("Customer_No", c.Number), new XElement("Line_Count", lines.Count)));
    }

    /// <summary>
    /// Checks the order, prices each line from the price list (an unknown item is refused) and
    /// answers the sums in the shape OrderInNavision reads; VAT at the data file's rate.
    /// </summary>
    private IResult CalcOrder(XDocument doc, ServerData data) {
      var (_, lines, error) = ReadOrder(doc, data);
      if (error != null) return Fault(error);
      var unknown = lines.FirstOrDefault(l => data.Items.All(i => i.No != l.No));
      if (unknown.No != null) return Fault($"item {unknown.No} is not in the price list");
      var priced = lines.Select(l => (Line: l, Item: data.Items.First(i => i.No == l.No))).ToList();
      var items = priced.Sum(p => p.Item.Price * p.Line.Quantity);
      var total = items;
      var vat = Math.Round(total * data.VatRate, 2);
      return Soap(new XElement("CalcSalesOrder_Result", new XElement("inboundCalcSalesOrder",
        new XElement(SalesNs + "Sales_Lines", priced.Select(p => new XElement(SalesNs + "Sales_Line",
          new XElement(SalesNs + "No", p.Line.No),
          new XElement(SalesNs + "Description", p.Item.Description ?? ""),
          new XElement(SalesNs + "Description_2", ""),
          new XElement(SalesNs + "Quantity", p.Line.Quantity),
          new XElement(SalesNs + "Line_Amount", p.Item.Price * p.Line.Quantity),
          new XElement(SalesNs + "Type", 2)))),
        new XElement(SalesNs + "ItemAmount", items),
        new XElement(SalesNs + "Total_Amount", total),
        new XElement(SalesNs + "VAT_Amount", vat),
        new XElement(SalesNs + "Amount_Incl_VAT", total + vat))));
    }

    /// <summary>
    /// A known customer, at least one sales line (item number, quantity above 0) and, when a
    /// ship-to code is given, one of that customer's codes.
    /// </summary>
    private static (CustomerData, List<(string No, int Quantity)>, string) ReadOrder(XDocument doc, ServerData data) {
      var c = data.Customer(Value(doc, "Sell_to_Customer_No"));
      if (c is null) return (null, null, "unknown customer");
      var lines = new List<(string No, int Quantity)>();
      foreach (var line in doc.Descendants().Where(e => e.Name.LocalName == "Sales_Line")) {
        var no = Value(line, "No");
        if (no == "" || !int.TryParse(Value(line, "Quantity"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var quantity) || quantity <= 0)
          return (null, null, $"sales line {Value(line, "Line_No")} needs an item number and a quantity above 0");
        lines.Add((no, quantity));
      }
      if (lines.Count == 0) return (null, null, "the order has no sales lines");
      var shipTo = Value(doc, "Ship_to_Code");
      if (shipTo != "" && c.ShipTo.All(a => a.Code != shipTo)) return (null, null, $"ship-to code {shipTo} is not one of customer {c.Number}");
      return (c, lines, null);
    }

    private static string Value(XContainer x, string localName) =>
      x.Descendants().FirstOrDefault(e => e.Name.LocalName == localName)?.Value.Trim() ?? "";

    private static IResult Soap(XElement body, int status = 200) {
      var envelope = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S), new XElement(S + "Body", body));
      return Results.Text(envelope.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", statusCode: status);
    }

    private static IResult Fault(string message) {
      Console.WriteLine("order system refused: " + message);
      return Soap(new XElement(S + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", message)), 500);
    }
  }
}
