/*
 * Exposes the workspace and holds the explorer's current selection, which stays null until an item
 * is chosen.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.ViewModels.Tools;

public partial class WorkspaceExplorerToolViewModel(Workspace workspace) : ObservableObject
{
    public Workspace Workspace => workspace;
    [ObservableProperty] private WorkspaceItem? _selectedItem;
}
