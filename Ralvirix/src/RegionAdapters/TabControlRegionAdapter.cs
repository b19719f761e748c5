/*
 * Connects a Prism region to a WPF TabControl and copies views added to or removed from the region
 * into the control's Items; other change kinds are ignored. The region created here lets only one
 * view be active at a time.
 */
using Prism.Regions;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Ralvirix.RegionAdapters
{
	///<inheritdoc cref="RegionAdapterBase{TRegionTarget}"/>
	public class TabControlRegionAdapter : RegionAdapterBase<TabControl>
	{
		///<inheritdoc cref="RegionAdapterBase{TRegionTarget}.RegionAdapterBase(IRegionBehaviorFactory)"/>
		public TabControlRegionAdapter(IRegionBehaviorFactory factory) : base(factory) { }

		///<inheritdoc cref="RegionAdapterBase{TRegionTarget}.Adapt"/>
		protected override void Adapt(IRegion region, TabControl regionTarget)
		{
			if (region is null)
			{ throw new ArgumentNullException(nameof(region)); }
			if (regionTarget is null)
			{ throw new ArgumentNullException(nameof(regionTarget)); }

			region.Views.CollectionChanged += (s, e) =>
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					// Views must already be TabItem instances, because the foreach cast throws
					// InvalidCastException for anything else.
					foreach (TabItem item in e.NewItems)
					{ regionTarget.Items.Add(item); }
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					foreach (TabItem item in e.OldItems)
					{ regionTarget.Items.Remove(item); }
				}
			};
		}

		///<inheritdoc cref="RegionAdapterBase{TRegionTarget}.CreateRegion"/>
		protected override IRegion CreateRegion() => new SingleActiveRegion();
	}
}
