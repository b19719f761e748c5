/*
 * Drives the order list and dental notation view models against real order, focus, synchronizer
 * and serialization services, with a scripted popup service instead of user dialogs. NewOrderList
 * builds a fresh service graph and keeps it in fields, so each test can inspect the orders,
 * folders and editing info behind the commands it runs. The order-list tests use WpfFact and are
 * skipped off Windows, while the notation test runs everywhere.
 */
using System;
using System.IO;
using System.Linq;
using Prism.Events;
using Ralvirix.EasyModel.Clients.ViewModels;
using Ralvirix.EasyModel.Models;
using Ralvirix.EasyModel.Services;
using Ralvirix.Models;
using Ralvirix.Services;
using Xunit;

namespace Ralvirix.Tests
{
	public class ClientsTests
	{
		/// <summary>Answers each choice popup with the choice at Index and counts the popups.</summary>
		private class ChoosingPushy : IPushyInteractionsService
		{
			/// <summary>
			/// Index selects which entry of Choices becomes Chosen. Shown counts every interaction,
			/// choice or not, so a test can check how many popups were raised.
			/// </summary>
			public int Index, Shown;
			public void RunInteraction(InteractionBase p)
			{
				Shown++;
				if (p is Choose choose)
					choose.Chosen = choose.Choices.ElementAt(Index);
			}
		}

		private readonly TestUserService _User = new TestUserService();
		private readonly EventAggregator _Events = new EventAggregator();
		private readonly ChoosingPushy _Pushy = new ChoosingPushy();
		private OrderService _Orders;
		private UserFocusService _Focus;
		private OrderPersistentSynchronizer _Synchronizer;

		private OrderListViewModel NewOrderList()
		{
			_Orders = new OrderService(_Events, _User);
			_Focus = new UserFocusService(_Events);
			_Synchronizer = new OrderPersistentSynchronizer(_Orders, _Focus, _User, new SerializationService(_Events), _Events);
			// The same _Pushy instance is passed in, so setting its Index between commands steers
			// the list's next popup.
			return new OrderListViewModel(_Orders, _Focus, _Events, _Pushy, _Synchronizer, _User);
		}

		[WpfFact("OrderListViewModel makes a CollectionViewSource (WPF) in its constructor")]
		public void OrderListAddsOrdersAndOpensThem()
		{
			var list = NewOrderList();
			list.CmdAddOrderConfigurator.Execute();
			list.CmdAddOrderOrthodontia.Execute();
			list.CmdAddOrderMinimum.Execute();
			// Each add command appends one order of its own type, in call order. Each order gets a
			// folder, the last one added becomes active, and three editing processes are then
			// open.
			Assert.Collection(_Orders.Orders, t => Assert.IsType<OrderDesignDefault>(t), t => Assert.IsType<OrderDesignOrthodontia>(t), t => Assert.IsType<OrderMinimum>(t));
			Assert.All(_Orders.Orders, t => Assert.True(Directory.Exists(_Synchronizer.OrderFolderPath(t))));
			Assert.Same(_Orders.Orders[2], list.EditingInfo.ActiveOrder);
			Assert.Equal(3, list.EditingInfo.Processes.Count);
		}

		/// <summary>The orders the list shows (OrdersFiltered.View; its WPF types are not referenced here).</summary>
		private static OrderBase[] Visible(OrderListViewModel list)
		{
			// Reflection avoids naming the WPF collection view source type; its View property is
			// enumerated as a plain IEnumerable of orders.
			var source = typeof(OrderListViewModel).GetProperty("OrdersFiltered").GetValue(list);
			return ((System.Collections.IEnumerable)source.GetType().GetProperty("View").GetValue(source)).Cast<OrderBase>().ToArray();
		}

		[WpfFact("OrderListViewModel makes a CollectionViewSource (WPF) in its constructor")]
		public void OrderListFiltersByRandomIdAndPatientName()
		{
			var list = NewOrderList();
			list.CmdAddOrderMinimum.Execute();
			list.CmdAddOrderMinimum.Execute();
			var (a, b) = ((OrderMinimum)_Orders.Orders[0], (OrderMinimum)_Orders.Orders[1]);
			a.ForPatient.FullName = "Anna Berger";
			b.ForPatient.FullName = "Carl Dorn";

			// The lower-cased random id still finds b, so matching ignores case, and "BERG"
			// matches part of a's patient name only.
			list.OrderFilterQuery = b.FixedRandomId.ToLower();
			Assert.Equal(new OrderBase[] { b }, Visible(list));
			list.OrderFilterQuery = "BERG";
			Assert.Equal(new OrderBase[] { a }, Visible(list));
			list.CmdClearOrderFilterQuery.Execute();
			Assert.Equal(2, Visible(list).Length);
		}

		[WpfFact("OrderListViewModel makes a CollectionViewSource (WPF) in its constructor")]
		public void OrderListCopiesAnOrderIntoANewOne()
		{
			var list = NewOrderList();
			list.CmdAddOrderOrthodontia.Execute();
			var source = (OrderPrintCreatable)_Orders.Orders[0];
			source.ForPatient.FullName = "Anna Berger";
			source.Remarks = "by Friday";

			// The copy is appended as a new order with its own random id and becomes the active
			// order.
			list.CmdCopyOrder.Execute(source);
			Assert.Equal(2, _Orders.Orders.Count);
			var copy = Assert.IsType<OrderDesignDefault>(_Orders.Orders[1]);
			Assert.NotEqual(source.FixedRandomId, copy.FixedRandomId);
			Assert.Same(copy, list.EditingInfo.ActiveOrder);
		}

		[WpfFact("OrderListViewModel makes a CollectionViewSource (WPF) in its constructor")]
		public void OrderListDeletesAnOrderOnlyWhenTheUserChoosesTo()
		{
			var list = NewOrderList();
			list.CmdAddOrderMinimum.Execute();
			var order = _Orders.Orders[0];
			var folder = _Synchronizer.OrderFolderPath(order);

			// Choice 1 keeps the order, while choice 0 deletes it, closes its editing process and
			// removes its folder. Each delete command raises one popup, which makes Shown 2.
			_Pushy.Index = 1;
			list.CmdDeleteOrder.Execute(order);
			Assert.Single(_Orders.Orders);

			_Pushy.Index = 0;
			list.CmdDeleteOrder.Execute(order);
			Assert.Empty(_Orders.Orders);
			Assert.Empty(list.EditingInfo.Processes);
			Assert.False(Directory.Exists(folder));
			Assert.Equal(2, _Pushy.Shown);
		}

		[Fact]
		public void DentalNotationSetsReplacesAndRemovesAStump()
		{
			var notation = new DentalNotationViewModel(null) { Model = PhysicalTests.NewJaw() };
			var spot = notation.Model.Bones[0].Quadrants[0].ToothSpots[2];
			var stumpPrefab = notation.AvailableToothSpotModifier.OfType<Stump>().Single();

			// Setting a modifier takes two commands: start on a spot, then pick a prefab. The spot
			// receives a clone that is linked back to it, not the prefab itself.
			notation.CmdStartSetModifier.Execute(spot);
			notation.CmdSetModifier.Execute(stumpPrefab);
			var stump = Assert.IsType<Stump>(spot.Modifier);
			Assert.NotSame(stumpPrefab, stump);
			Assert.Same(spot, stump.Spot);
			Assert.Equal(new ToothSpotModifierBase[] { stump }, notation.Model.ToothSpotModifier);

			// another modifier takes the stump's place
			notation.CmdStartSetModifier.Execute(spot);
			notation.CmdSetModifier.Execute(notation.AvailableToothSpotModifier.OfType<Neighbouring>().Single());
			Assert.IsType<Neighbouring>(spot.Modifier);
			// Replacing unlinks the old stump and drops it from the model's list, leaving only the
			// new modifier.
			Assert.Null(stump.Spot);
			Assert.Single(notation.Model.ToothSpotModifier);

			notation.CmdRemoveModifier.Execute(spot);
			Assert.Null(spot.Modifier);
			Assert.Empty(notation.Model.ToothSpotModifier);

			notation.CmdCutGingiva.Execute(spot);
			Assert.True(spot.CutGingiva);
			notation.CmdKeepGingiva.Execute(spot);
			Assert.False(spot.CutGingiva);

			// Turning implants off removes the Implant prefab from the available choices.
			notation.AreImplantsEnabled = false;
			Assert.DoesNotContain(notation.AvailableToothSpotModifier, t => t is Implant);
		}
	}
}
