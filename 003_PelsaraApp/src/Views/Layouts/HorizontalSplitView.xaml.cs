/*
 * Code-behind for a UserControl that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Pelsara.App.Views.Layouts
{
    public partial class HorizontalSplitView : UserControl
    {
        public HorizontalSplitView()
        {
            InitializeComponent();
        }
    }
}
