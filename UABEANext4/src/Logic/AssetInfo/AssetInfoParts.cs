/*
 * Builds the data panels of the asset info dialog from one loaded file. GeneralInfo reads the
 * file's header values on every get, while ScriptsInfo and the type list of TypeTreeInfo are built
 * once at construction. TypeTreeInfo turns the selected type's tree into display nodes and
 * refreshes every derived property when the selection changes. ExternalsInfo edits the file's
 * external list in place, marks the workspace item as changed and moves the selection to the
 * edited row.
 */
using Avalonia.Controls.Documents;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using UABEANext4.AssetWorkspace;
using UABEANext4.ViewModels.Dialogs;

namespace UABEANext4.Logic.AssetInfo;

/// <summary>
/// Wraps a type tree node, and through the constructor all of its descendants, so building the root
/// converts the whole tree at once.
/// </summary>
public class TypeTreeUINode
{
    public List<TypeTreeUINode> Children { get; }
    public InlineCollection Display { get; }

    public TypeTreeUINode(TypeTreeNode node)
    {
        Children = node.Children.Select(c => new TypeTreeUINode(c)).ToList();
        // Two runs: the type in blue, then a space and the field name.
        Display = new InlineCollection { new Run(node.Type) { Foreground = Brushes.CornflowerBlue }, new Run(" " + node.Name) };
    }
}

public class GeneralInfo(SerializedFile f)
{
    public uint MetadataSize => f.MetadataSize;
    public long FileSize => f.FileSize;
    public uint Format => f.Version;
    public long FirstFileOffset => f.DataOffset;
    public bool Endianness => f.BigEndian;
    public string EngineVersion => f.EngineVersion;
    public uint Platform => f.Platform;
    public bool TypeTreeEnabled => f.TypeTreeEnabled;
}

public record TypeInfoLine(SerializedType Type)
{
    public override string ToString() => $"{Type.Name} ({Type.ClassId})";
}

public partial class TypeTreeInfo(SerializedFile f) : ObservableObject
{
    /// <summary>
    /// Built once when the object is created, so types added to the file later do not appear.
    /// </summary>
    public List<TypeInfoLine> TypeTreeTypeInfos { get; } = f.Types.Select(t => new TypeInfoLine(t)).ToList();
    [ObservableProperty] private TypeInfoLine? _selectedType;
    private SerializedType? T => SelectedType?.Type;
    /// <summary>
    /// Each read returns a fresh one-element list holding the root node, or an empty list when
    /// nothing is selected or the type has no tree.
    /// </summary>
    public List<TypeTreeUINode> TypeTreeNodes => T?.Root is { } root ? new() { new TypeTreeUINode(root) } : new();
    public string SelectedTypeName => T?.Name ?? "";
    public string SelectedTypeId => T?.ClassId.ToString() ?? "";
    public string SelectedScriptId => T?.ScriptTypeIndex.ToString() ?? "";
    /// <summary>
    /// With no selection both hash fields become an empty string, because the hex of an empty array
    /// is empty.
    /// </summary>
    public string SelectedTypeHash => Convert.ToHexString(T?.TypeHash ?? Array.Empty<byte>());
    public string SelectedMonoHash => Convert.ToHexString(T?.ScriptIdHash ?? Array.Empty<byte>());
    public string SelectedAligned => T?.Root?.Aligned.ToString() ?? "";

    /// <summary>
    /// An empty property name tells listeners that every property changed, so all the Selected…
    /// values and TypeTreeNodes are read again.
    /// </summary>
    partial void OnSelectedTypeChanged(TypeInfoLine? value) => OnPropertyChanged(string.Empty);
}

public partial class ExternalsInfo(WorkspaceItem item) : ObservableObject
{
    /// <summary>
    /// This is the file's own list, so every edit below changes the loaded file directly.
    /// </summary>
    private List<AssetExternal> Externals => item.File.Externals;
    public List<string> ExternalsDisplay => Externals.Select(e => $"{e.PathName} (type {e.Type}) {Convert.ToHexString(e.Guid)}").ToList();
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAssetSelected), nameof(CanSelectedAssetMoveUp), nameof(CanSelectedAssetMoveDown))]
    private int _selectedExternIndex = -1;
    public bool IsAssetSelected => SelectedExternIndex >= 0;
    public bool CanSelectedAssetMoveUp => SelectedExternIndex > 0;
    /// <summary>
    /// Example: with three externals only indexes 0 and 1 can move down, and -1 fails through
    /// IsAssetSelected.
    /// </summary>
    public bool CanSelectedAssetMoveDown => IsAssetSelected && SelectedExternIndex < Externals.Count - 1;

    /// <summary>
    /// Shared tail of every edit: it marks the item dirty, has the display list rebuilt, then
    /// selects the given row, or clears the selection when given -1.
    /// </summary>
    private void Changed(int select)
    {
        item.Changed = true;
        OnPropertyChanged(nameof(ExternalsDisplay));
        SelectedExternIndex = select;
    }

    /// <summary>
    /// Passing the current count selects the row the new external will take, e.g. 3 for a list of
    /// three.
    /// </summary>
    public Task Add_Click() => Edit(Externals.Count, null);
    public Task Edit_Click() => Edit(SelectedExternIndex, Externals[SelectedExternIndex]);

    private async Task Edit(int index, AssetExternal? old)
    {
        // A cancelled dialog yields null and leaves the list untouched.
        if (await DialogHost.Show(new AddExternalViewModel(old)) is not { } external)
            return;
        if (old == null)
            Externals.Add(external);
        else
            Externals[index] = external;
        Changed(index);
    }

    public void Remove_Click()
    {
        Externals.RemoveAt(SelectedExternIndex);
        Changed(-1);
    }

    public void MoveUp_Click() => Move(-1);
    public void MoveDown_Click() => Move(1);

    /// <summary>
    /// Swaps the selected external with its neighbour and keeps it selected; e.g. index 2 moving up
    /// swaps 2 and 1 and selects 1.
    /// </summary>
    private void Move(int by)
    {
        int i = SelectedExternIndex;
        (Externals[i], Externals[i + by]) = (Externals[i + by], Externals[i]);
        Changed(i + by);
    }
}

public class ScriptsInfo(SerializedFile f)
{
    public List<string> ScriptsDisplay { get; } = f.Scripts.Select(s => $"file index {s.FileIndex}, path id {s.PathId}").ToList();
}
