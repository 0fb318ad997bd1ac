/*
 * Backs the asset info dialog: it lists the workspace's loaded files and, when one is selected,
 * builds the general, type tree, externals and scripts panels for it. ExternalsInfo gets the
 * workspace item rather than the file, so its edits can mark the item as changed.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using UABEANext4.AssetWorkspace;
using UABEANext4.Logic.AssetInfo;

namespace UABEANext4.ViewModels.Dialogs;

public partial class AssetInfoViewModel(Workspace workspace) : DialogViewModelBase<bool>
{
    public override string Title => "Asset Info";
    public override int Width => 800;
    public override int Height => 500;
    public ObservableCollection<WorkspaceItem> Items => workspace.RootItems;
    [ObservableProperty] private WorkspaceItem? _selectedItem;
    [ObservableProperty] private GeneralInfo? _generalInfo;
    [ObservableProperty] private TypeTreeInfo? _typeTreeInfo;
    [ObservableProperty] private ExternalsInfo? _externalsInfo;
    [ObservableProperty] private ScriptsInfo? _scriptsInfo;

    partial void OnSelectedItemChanged(WorkspaceItem? value)
    {
        // Clearing the selection keeps the panels of the last file.
        if (value != null)
            (GeneralInfo, TypeTreeInfo, ExternalsInfo, ScriptsInfo) = (new(value.File), new(value.File), new(value), new(value.File));
    }
}
