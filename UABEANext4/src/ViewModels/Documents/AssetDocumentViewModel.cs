/*
 * View model of one document tab that lists a workspace item's assets, optionally limited to a set
 * of type names. Refresh rebuilds the list from the item whenever the filter or the container
 * setting changes. SelectionChanged rebuilds the plug-in menu for the selected assets and
 * broadcasts them to the other panels.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using UABEANext4.AssetWorkspace;
using UABEANext4.Plugins;
using UABEANext4.ViewModels.Dialogs;

namespace UABEANext4.ViewModels.Documents;

/// <summary>
/// Captures the selection at the time the menu was built, so Run acts on those assets.
/// </summary>
public record PluginMenuItem(IUavPluginOption Option, IReadOnlyList<AssetInst> Selection)
{
    public string Name => Option.Name;
    public Task Run() => Option.Execute(Selection);
}

public partial class AssetDocumentViewModel : ObservableObject
{
    public WorkspaceItem Item { get; }
    public HashSet<string>? Filter { get; private set; }
    public ObservableCollection<AssetInst> Items { get; } = new();
    public ObservableCollection<PluginMenuItem> PluginItems { get; } = new();
    [ObservableProperty] private bool _showContainers;

    public AssetDocumentViewModel(WorkspaceItem item, HashSet<string>? filter, bool showContainers)
    {
        (Item, Filter) = (item, filter);
        // The generated setter runs OnShowContainersChanged only when the value differs from the
        // default false, so containers load only for true, and the explicit Refresh covers false.
        ShowContainers = showContainers;
        Refresh();
    }

    partial void OnShowContainersChanged(bool value)
    {
        if (value)
            Item.LoadContainers();
        Refresh();
    }

    private void Refresh()
    {
        Items.Clear();
        // A null filter lets every asset through.
        foreach (var asset in Item.Assets.Where(a => Filter?.Contains(a.TypeName) ?? true))
            Items.Add(asset);
    }

    public async Task ShowFilter()
    {
        // Offers each distinct type name once, in sorted order.
        var types = Item.Assets.Select(a => a.TypeName).Distinct().Order();
        var chosen = await DialogHost.Show(new SelectTypeFilterViewModel(types, Filter));
        // Cancel keeps the old filter.
        if (chosen == null)
            return;
        Filter = chosen;
        Refresh();
    }

    public void SelectionChanged(IReadOnlyList<AssetInst> selection)
    {
        PluginItems.Clear();
        // An empty selection offers no plug-in items, and SupportsSelection is not called for it.
        foreach (var option in MainViewModel.Plugins.Where(p => selection.Count > 0 && p.SupportsSelection(selection)))
            PluginItems.Add(new PluginMenuItem(option, selection));
        WeakReferenceMessenger.Default.Send(new AssetsSelectedMessage(selection));
    }
}
