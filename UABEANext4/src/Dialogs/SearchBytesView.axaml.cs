using Avalonia.Controls;

namespace UABEANext4.Views.Dialogs;

public partial class SearchBytesView : UserControl
{
    public SearchBytesView() => InitializeComponent();
}
