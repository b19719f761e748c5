/*
 * Checks model classes on their own: how login input is cleaned and validated, how a customer's
 * printing centre selects a parameter set, how external XML answers read back through
 * XmlSerializer, STL import in both encodings, and the warning raised when a scan info file names
 * a tooth that has no matching spot.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using prirotra.Mesh.Sharp;
using Ralvirix.EasyModel.Localization;
using Ralvirix.EasyModel.Models;
using Ralvirix.Models;
using Ralvirix.Models.Operations;
using Xunit;

namespace Ralvirix.Tests
{
	public class ModelsTests
	{
		[Fact]
		public void AuthenticationCutsTheCustomerNumberAndValidatesThePair()
		{
			// From nine digits plus a zero-width space, the customer number keeps only the first
			// seven digits. An empty invoice number then fails validation.
			var login = new Authentication { CustomerNumber = "123456789\u200B", InvoiceNumber = "" };
			Assert.Equal("1234567", login.CustomerNumber);
			login.ValidateOnce();
			Assert.NotNull(login[nameof(Authentication.InvoiceNumber)]);

			login.InvoiceNumber = "RE-5001";
			// With both numbers set and IsAuthenticated true, the pair is valid. Emptying the
			// customer number afterwards flags only that field.
			login.IsAuthenticated = true;
			login.ValidateOnce();
			Assert.Null(login.Error);

			login.CustomerNumber = "";
			login.ValidateOnce();
			Assert.NotNull(login[nameof(Authentication.CustomerNumber)]);
			Assert.Null(login[nameof(Authentication.InvoiceNumber)]);
		}

		[Fact]
		public void CustomerPrintingCentreGivesParameterSetAndMinimumOrders()
		{
			// Centres "0" and "1" map to two different parameter sets, and only "0" allows minimum
			// orders. An unknown centre such as "7" gives no parameter set.
			Assert.Equal("ralvirix", new Customer { PrintingCenter = "0" }.PreferredParameterSetId);
			Assert.True(new Customer { PrintingCenter = "0" }.AreOrderMinimumAllowed);
			Assert.Equal("ralvirix-au", new Customer { PrintingCenter = "1" }.PreferredParameterSetId);
			Assert.False(new Customer { PrintingCenter = "1" }.AreOrderMinimumAllowed);
			Assert.Null(new Customer { PrintingCenter = "7" }.PreferredParameterSetId);
		}

		/// <summary>
		/// Deserializes the string with a serializer for T, so each read checks how T's members map
		/// to the XML elements and namespaces.
		/// </summary>
		private static T Read<T>(string xml) => (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));

		[Fact]
		public void NavisionAnswersReadBackWithXmlSerializer()
		{
			var addresses = Read<ShippingAddressesResponse>(@"<GetShipToAddressesResponse xmlns=""http://tempuri.org/OutboundCustShipToAddressIISWebService/"">
  <outboundShiptoAddress><Ship_to_Address xmlns=""urn:microsoft-dynamics-nav/xmlports/x50009"">
    <Code>A1</Code><Name>Lab</Name><Street>S 1</Street><City>Wien</City><Post_Code>1010</Post_Code>
    <DefaultShippingAddress>1</DefaultShippingAddress></Ship_to_Address></outboundShiptoAddress></GetShipToAddressesResponse>");
			var address = Assert.Single(addresses.ShippingAddresses);
			// The value 1 in DefaultShippingAddress reads as true.
			Assert.Equal(("A1", "Wien", "1010", true), (address.Code, address.City, address.Post_Code, address.IsDefaultShippingAddress));

			var order = Read<OrderInNavision>(@"<inboundCalcSalesOrder><Sales_Lines xmlns=""urn:microsoft-dynamics-nav/xmlports/x5371214""><Sales_Line>
  <Description/><Description_2/><No>ITEM1</No><Line_Amount>10.5</Line_Amount><Quantity>2</Quantity><Type>2</Type></Sales_Line></Sales_Lines>
  <ItemAmount xmlns=""urn:microsoft-dynamics-nav/xmlports/x5371214"">21</ItemAmount><Total_Amount xmlns=""urn:microsoft-dynamics-nav/xmlports/x5371214"">25</Total_Amount>
  <VAT_Amount xmlns=""urn:microsoft-dynamics-nav/xmlports/x5371214"">5</VAT_Amount><Amount_Incl_VAT xmlns=""urn:microsoft-dynamics-nav/xmlports/x5371214"">30</Amount_Incl_VAT></inboundCalcSalesOrder>");
			var line = Assert.Single(order.Sales_Lines);
			// Price holds Line_Amount unchanged, 10.5, and is not divided by Quantity 2.
			// ModifierAmount 4 equals Total_Amount 25 minus ItemAmount 21.
			Assert.Equal(("ITEM1", 10.5m, 2), (line.Name, line.Price, line.Count));
			Assert.Equal(4m, order.ModifierAmount);
			Assert.Equal(30m, order.Amount_Incl_VAT);

			var contact = Read<ContactInNavision>(@"<Contact xmlns=""urn:microsoft-dynamics-nav/xmlports/x50016""><Default_Shipping_Agent_Code>DPD</Default_Shipping_Agent_Code>
  <Default_Shipping_Agent_Service_Code>STD</Default_Shipping_Agent_Service_Code><Shipping_Agent_Services>
  <Shipping_Agent_Service><Shipping_Agent_Code>DPD</Shipping_Agent_Code><Shipment_Name>DPD Standard</Shipment_Name>
  <Shipping_Agent_Service_Code>STD</Shipping_Agent_Service_Code></Shipping_Agent_Service></Shipping_Agent_Services></Contact>");
			Assert.Equal("STD", contact.Default_Shipping_Agent_Service_Code);
			var service = Assert.Single(contact.Shipping_Agent_Services);
			// Shipping_Agent_Code, Shipment_Name and Shipping_Agent_Service_Code land in Name,
			// Summary and ServiceCode.
			Assert.Equal(("DPD", "DPD Standard", "STD"), (service.Name, service.Summary, service.ServiceCode));
		}

		// one triangle (0,0,0) (1,0,0) (0,0,2) in the file's Z-up axes
		private const string ASCII_STL = "solid t\nfacet normal 0 -1 0\nouter loop\nvertex 0 0 0\nvertex 1 0 0\nvertex 0 0 2\nendloop\nendfacet\nendsolid t\n";

		/// <summary>
		/// Writes the same triangle as binary STL. That is an 80-byte header, a uint32 triangle
		/// count of 1, twelve floats for the normal and three corners, and then a 16-bit attribute
		/// field.
		/// </summary>
		private static byte[] BinaryStl()
		{
			var memory = new MemoryStream();
			using (var writer = new BinaryWriter(memory, Encoding.ASCII, true))
			{
				writer.Write(new byte[80]);
				writer.Write(1u);
				foreach (float value in new float[] { 0, -1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 2 })
					writer.Write(value);
				writer.Write((ushort)0);
			}
			return memory.ToArray();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void StlImportYieldsTheTrianglesInProgramAxes(bool binary)
		{
			var bytes = binary ? BinaryStl() : Encoding.ASCII.GetBytes(ASCII_STL);
			// The "stl" argument picks the format. Both encodings must give three indices, which
			// is one triangle.
			using var mesh = PolyhedronExchange.Import(new MemoryStream(bytes), "stl");
			Assert.Equal(3, mesh.GetIndicesCopy().Length);
			var positions = mesh.GetPositionsCopy();
			// (x, y, z) in the file becomes (x, z, -y): the Z-up corner (0, 0, 2) is Y-up (0, 2, 0)
			Assert.Contains(Enumerable.Range(0, 3), i => positions[3 * i] == 0 && positions[3 * i + 1] == 2 && positions[3 * i + 2] == 0);
			// With new y = z and new z = -y, the corners become (0,0,0), (1,0,0) and (0,2,0). The
			// six values therefore read as min (0,0,0) and max (1,2,0).
			Assert.Equal(new double[] { 0, 0, 0, 1, 2, 0 }, mesh.ReadBoundingBox());
		}

		[Fact]
		public void ScaninfoImportWarningNamesTheSkippedTooth()
		{
			// The file lists tooth 14 and no tooth spots are passed in, so nothing can match. The
			// import throws an info exception whose description names 14.
			var path = Path.GetTempFileName();
			File.WriteAllText(path, "<ScanInfo><Teeth><ScanTooth><Number>14</Number></ScanTooth></Teeth></ScanInfo>");
			var warning = Assert.Throws<AggregateInfoExceptionBase>(() => ExocadIo.ImportImplantsFromScaninfo(new ToothSpot[0], path));
			File.Delete(path);
			Assert.Contains(string.Format(Strings.ImportScaninfoCommon_NoMatchingToothHere, "14"), (string)warning.Info.Description);
		}
	}
}
