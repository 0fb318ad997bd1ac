/*
 * Code-behind for the inspector tool control, which only loads its XAML-defined layout.
 */
using Avalonia.Controls;

namespace UABEANext4.Views.Tools;

public partial class InspectorToolView : UserControl
{
    public InspectorToolView()
    {
        InitializeComponent();
    }
}
