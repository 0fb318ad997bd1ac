/*
 * Code-behind for an Avalonia user control; its constructor only loads the control's XAML-defined
 * layout.
 */
using Avalonia.Controls;

namespace UABEANext4.Views.Dialogs
{
    public partial class SelectTypeFilterView : UserControl
    {
        public SelectTypeFilterView()
        {
            InitializeComponent();
        }
    }
}
