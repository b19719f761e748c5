/*
 * Defines a button deriving from IconButton, built from its XAML markup.
 */
using Ralvirix.UiShared.Controls;

namespace Ralvirix.ToolBar
{
    /// <summary>
    /// 홈버튼
    /// </summary>
    public partial class HomeButton : IconButton
    {
        public HomeButton()
        {
            // Loads the XAML-defined content.
            InitializeComponent();
        }
    }
}
