/*
 * Code-behind for a UserControl whose constructor only loads XAML.
 */
using System.Windows.Controls;

namespace Pelsara.App.Views.Layouts
{
    public partial class VerticalSplitView : UserControl
    {
        public VerticalSplitView()
        {
            InitializeComponent();
        }
    }
}
