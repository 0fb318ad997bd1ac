/*
 * Mirrors the asset selection into ActiveAssets so bound inspector views update whenever any
 * sender publishes an AssetsSelectedMessage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.ViewModels.Tools;

public partial class InspectorToolViewModel : ObservableObject
{
    public Workspace Workspace { get; }
    [ObservableProperty] private IReadOnlyList<AssetInst> _activeAssets = new List<AssetInst>();

    public InspectorToolViewModel(Workspace workspace)
    {
        Workspace = workspace;
        // The lambda replaces the list reference wholesale, so the new list is whatever the sender
        // passed.
        WeakReferenceMessenger.Default.Register<AssetsSelectedMessage>(this, (_, m) => ActiveAssets = m.Assets);
    }
}
