using Avalonia.Controls;

namespace UABEANext4.Views.Dialogs;

public partial class OptionsView : UserControl
{
    public OptionsView() => InitializeComponent();
}
