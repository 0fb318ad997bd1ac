/*
 * Keeps the hierarchy panel's root list in step with the workspace. Every change to the loaded
 * files rebuilds all trees on a worker thread and keeps them in file order in _fileOrder.
 * ShowRoots then shows them in that order or sorted by name. Loading holds the latest rebuild so
 * that callers can await it.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using UABEANext4.AssetWorkspace;
using UABEANext4.Logic.Hierarchy;

namespace UABEANext4.ViewModels.Tools;

public partial class HierarchyToolViewModel : ObservableObject
{
    private readonly Workspace _workspace;
    private List<HierarchyItem> _fileOrder = new();
    public ObservableCollection<HierarchyItem> RootItems { get; } = new();
    [ObservableProperty] private HierarchyItem? _selectedItem;
    [ObservableProperty] private bool _sortAlphabetically;
    [ObservableProperty] private bool _isLoadingNewItems;
    public Task Loading { get; private set; } = Task.CompletedTask;

    public HierarchyToolViewModel(Workspace workspace)
    {
        _workspace = workspace;
        workspace.RootItems.CollectionChanged += (_, _) => Loading = Rebuild();
    }

    private async Task Rebuild()
    {
        IsLoadingNewItems = true;
        // A snapshot is taken before leaving the calling thread, so the worker does not enumerate
        // the live collection.
        var files = _workspace.RootItems.ToList();
        _fileOrder = await Task.Run(() => files.SelectMany(HierarchyItem.BuildRoots).ToList());
        IsLoadingNewItems = false;
        ShowRoots();
    }

    partial void OnSortAlphabeticallyChanged(bool value) => ShowRoots();

    private void ShowRoots()
    {
        RootItems.Clear();
        // OrderBy is stable, so equal names keep their file order.
        foreach (var item in SortAlphabetically ? _fileOrder.OrderBy(i => i.Name) : _fileOrder.AsEnumerable())
            RootItems.Add(item);
    }

    /// <summary>
    /// Broadcasts the asset of the chosen tree item on its own.
    /// </summary>
    public void SelectedItemsChanged(AssetInst asset) =>
        WeakReferenceMessenger.Default.Send(new AssetsSelectedMessage(new[] { asset }));
}
