/*
 * Tracks the active order, the list of edit processes, the one active process and the active edit
 * tool, and keeps the tool in step with the process both ways. Changing the active process loads
 * that process's tool, and a tool change on either side is copied to the other, with IsActive
 * moved from the old tool to the new one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using prirotra.DotNet;

namespace Ralvirix.EasyModel.Models
{
	public class OrderEditing : ModelBase
	{
		/// <summary>
		/// Gets or sets the <see cref="OrderBase"/> that contains the accessible user input.
		/// </summary>
		private OrderBase _ActiveOrder;
		public OrderBase ActiveOrder
		{
			get => _ActiveOrder;
			set => SetProperty(ref _ActiveOrder, value);
		}

		/// <summary>
		/// user input processes of various types
		/// </summary>
		public ObservableCollection<OrderEditProcess> Processes { get; } = new ObservableCollection<OrderEditProcess>();

		private OrderEditProcess _ActiveProcess = null;
		/// <summary>
		/// for now: only one process is simultaneously accessible via gui
		/// </summary>
		public OrderEditProcess ActiveProcess
		{
			get => _ActiveProcess;
			set
			{
				var wasActive = _ActiveProcess;
				if (!Equals(wasActive, value))
				{
					// Fires before the field changes and only when the value differs, so handlers
					// still read the old ActiveProcess.
					ActiveProcessWillChange?.Invoke(wasActive, value);
				}
				if (SetProperty(ref _ActiveProcess, value))
				{
					ActiveProcessChanged?.Invoke(wasActive, value);
				}
			}
		}
		public event Action<OrderEditProcess, OrderEditProcess> ActiveProcessWillChange;
		public event Action<OrderEditProcess, OrderEditProcess> ActiveProcessChanged;

		protected EditToolBase _ActiveEditTool = null;
		public EditToolBase ActiveEditTool
		{
			get => _ActiveEditTool;
			set
			{
				var wasActive = _ActiveEditTool;
				if (!SetProperty(ref _ActiveEditTool, value))
				{ }
				else
				{
					// Flags are toggled only when the value really changed, so assigning the same
					// tool keeps it active.
					if (wasActive != null)
					{
						wasActive.IsActive = false;
					}
					if (value != null)
					{
						value.IsActive = true;
					}
				}
			}
		}

		public OrderEditing()
		{
			ActiveProcessChanged += OnActiveProcessChanged;
		}

		protected override void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ActiveEditTool))
			{
				if (ActiveProcess != null)
				{
					// The process then reports its EditTool change, which sets ActiveEditTool to
					// the same tool, where SetProperty ends the round trip.
					ActiveProcess.EditTool = ActiveEditTool;
				}
			}
			base.OnPropertyChanged(e);
		}

		private void OnActiveProcessChanged(OrderEditProcess arg1, OrderEditProcess arg2)
		{
			// A null new process clears the active tool.
			ActiveEditTool = arg2?.EditTool;

			arg1.SubscribeItemPropertyChanged(arg2, new PropertyChangedEventHandler(OnActiveProcessPropertyChanged));
		}

		private void OnActiveProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ActiveProcess.EditTool))
			{
				ActiveEditTool = ActiveProcess?.EditTool;
			}
		}
	}
}
