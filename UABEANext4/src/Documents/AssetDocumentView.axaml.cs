using Avalonia.Controls;
using UABEANext4.AssetWorkspace;
using UABEANext4.ViewModels.Documents;

namespace UABEANext4.Views.Documents;

public partial class AssetDocumentView : UserControl
{
    public AssetDocumentView() => InitializeComponent();

    private void AssetList_OnSelectionChanged(object? sender, SelectionChangedEventArgs e) =>
        (DataContext as AssetDocumentViewModel)?.SelectionChanged(AssetList.SelectedItems!.OfType<AssetInst>().ToList());
}
