using System.Windows;
using System.Windows.Controls;

namespace Ralvirix.UiShared.Views
{
    /// <summary>
    /// View of the RalvirixLogoBig View
    /// </summary>
    public partial class RalvirixLogoBigView : UserControl
    {
        /// <summary>
        /// Constructor of the RalvirixLogoBigView
        /// </summary>
        public RalvirixLogoBigView()
        {
            // At design time there is no Application, so InitializeComponent is skipped and the
            // view stays empty.
            if (Application.Current == null)
                return;//be quiet the designer...

            InitializeComponent();
        }
    }
}
