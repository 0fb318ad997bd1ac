/*
 * Dialog listing type names with a checkbox each, used by the asset document to choose which types
 * it lists.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace UABEANext4.ViewModels.Dialogs;

public partial class TypeFilterEntry : ObservableObject
{
    public string DisplayText { get; init; } = "";
    [ObservableProperty] private bool _isSelected;
}

/// <summary>Closes with the type names to list, or null on Cancel.</summary>
public class SelectTypeFilterViewModel : DialogViewModelBase<HashSet<string>>
{
    public override string Title => "Filter types";
    public List<TypeFilterEntry> FilterTypes { get; }

    /// <summary>
    /// With no current filter, every type starts checked.
    /// </summary>
    public SelectTypeFilterViewModel(IEnumerable<string> types, HashSet<string>? shown) =>
        FilterTypes = types.Select(t => new TypeFilterEntry { DisplayText = t, IsSelected = shown?.Contains(t) ?? true }).ToList();

    public void SelectAll() => FilterTypes.ForEach(e => e.IsSelected = true);
    public void DeselectAll() => FilterTypes.ForEach(e => e.IsSelected = false);
    /// <summary>
    /// Accepting with nothing checked gives an empty set, which makes the document list no assets.
    /// </summary>
    public void Accept() => Close(FilterTypes.Where(e => e.IsSelected).Select(e => e.DisplayText).ToHashSet());
    public void Cancel() => Close(null);
}
