using System.Windows;
using System.Windows.Controls;

namespace Ralvirix.UiShared.Views
{
    /// <summary>
    /// View of the EmptyViewModel View
    /// </summary>
    public partial class EmptyView : UserControl
    {
        /// <summary>
        /// Constructor of the EmptyView
        /// </summary>
        public EmptyView()
        {
            // Without a running application (design time) the constructor returns early and the
            // XAML content is never loaded.
            if (Application.Current == null)
                return;//be quiet the designer...

            InitializeComponent();
        }
    }
}
