using Avalonia.Controls;

namespace UABEANext4.Views.Tools;

/// <summary>
/// Tool dockable that shows the GameObject hierarchy.
/// Selecting a row passes the item's asset to the view model.
/// </summary>
public partial class HierarchyToolView : UserControl
{
    public HierarchyToolView()
    {
        InitializeComponent();
    }

    private void HierarchyTreeView_OnSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Without a HierarchyToolViewModel as DataContext the event is ignored.
        ViewModels.Tools.HierarchyToolViewModel? vm = DataContext as ViewModels.Tools.HierarchyToolViewModel;
        if (vm == null)
            return;

        // Only the first newly selected row is used; deselection with nothing added, or a row
        // without an asset, leaves the view model unchanged.
        Logic.Hierarchy.HierarchyItem? item = e.AddedItems.Count > 0 ? e.AddedItems[0] as Logic.Hierarchy.HierarchyItem : null;
        if (item?.Asset == null)
            return;

        vm.SelectedItemsChanged(item.Asset);
    }
}
