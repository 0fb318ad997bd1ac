/*
 * Searches the raw data of every asset in every loaded file for a byte sequence typed as hex and
 * lists each matching asset once. It broadcasts the asset chosen from the results so that the
 * other panels show it.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.ViewModels.Dialogs;

public record SearchResult(AssetInst Asset)
{
    public override string ToString() => $"{Asset.Item.Name}: {Asset.Name} ({Asset.TypeName}, {Asset.PathId})";
}

public partial class SearchBytesViewModel(Workspace workspace) : DialogViewModelBase<bool>
{
    public override string Title => "Search Bytes";
    public override int Width => 500;
    [ObservableProperty] private string _hexText = "";
    [ObservableProperty] private string _errorText = "";
    [ObservableProperty] private SearchResult? _selectedResult;
    public ObservableCollection<SearchResult> Results { get; } = new();

    public void Search()
    {
        Results.Clear();
        byte[] needle;
        try
        {
            // Whitespace is stripped first; an odd digit count or a non-hex character throws
            // FormatException, e.g. "48 6" becomes "486".
            needle = Convert.FromHexString(string.Concat(HexText.Where(c => !char.IsWhiteSpace(c))));
        }
        catch (FormatException)
        {
            ErrorText = "Not hex bytes (e.g. 48 65 6C 6C 6F)";
            return;
        }
        ErrorText = "";
        // An empty pattern finds nothing, because an empty span would match at index 0 in every
        // asset.
        foreach (var asset in workspace.RootItems.SelectMany(i => i.Assets).Where(a => needle.Length > 0 && a.Data.AsSpan().IndexOf(needle) >= 0))
            Results.Add(new SearchResult(asset));
    }

    partial void OnSelectedResultChanged(SearchResult? value)
    {
        // A null selection sends nothing.
        if (value != null)
            WeakReferenceMessenger.Default.Send(new AssetsSelectedMessage(new[] { value.Asset }));
    }
}
