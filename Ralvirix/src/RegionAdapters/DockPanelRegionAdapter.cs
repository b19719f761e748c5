/*
 * Connects a Prism region to a WPF DockPanel, so views added to or removed from the region are
 * added to or removed from the panel's children. Adapt subscribes to the region's view collection
 * and copies only Add and Remove changes; other change kinds, such as Reset, leave the panel as it
 * is. The region created here keeps all of its views active at the same time.
 */
using Prism.Regions;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;


namespace Ralvirix.RegionAdapters
{
	///<inheritdoc cref="RegionAdapterBase{TRegionTarget}"/>
	public class DockPanelRegionAdapter : RegionAdapterBase<DockPanel>
	{
		///<inheritdoc cref="RegionAdapterBase{TRegionTarget}.RegionAdapterBase(IRegionBehaviorFactory)"/>
		public DockPanelRegionAdapter(IRegionBehaviorFactory factory) : base(factory) { }

		///<inheritdoc cref="RegionAdapterBase{TRegionTarget}.Adapt"/>
		protected override void Adapt(IRegion region, DockPanel regionTarget)
		{
			if (region is null)
			{ throw new ArgumentNullException(nameof(region)); }
			if (regionTarget is null)
			{ throw new ArgumentNullException(nameof(regionTarget)); }

			region.Views.CollectionChanged += (s, e) =>
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					// Each new view must be a FrameworkElement, since the foreach cast throws for
					// any other type.
					foreach (FrameworkElement fe in e.NewItems)
					{ regionTarget.Children.Add(fe); }
				}
				else if (e.Action == NotifyCollectionChangedAction.Remove)
				{
					foreach (FrameworkElement fe in e.OldItems)
					{ regionTarget.Children.Remove(fe); }
				}
			};
		}

		///<inheritdoc cref="RegionAdapterBase{TRegionTarget}.CreateRegion"/>
		protected override IRegion CreateRegion() => new AllActiveRegion();
	}
}
