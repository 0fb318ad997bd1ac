using Avalonia.Controls;
using Avalonia.Interactivity;

namespace UABEANext4.Views.Dialogs;

public partial class AddExternalView : UserControl
{
    public AddExternalView()
    {
        // Loads the controls from AddExternalView.axaml; without this call the view is empty.
        InitializeComponent();
    }
}
