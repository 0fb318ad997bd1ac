using UABEANext4.AssetWorkspace;

namespace UABEANext4.ViewModels;

/// <summary>Sent when the user selects assets; the Inspector and the Previewer show them.</summary>
public record AssetsSelectedMessage(IReadOnlyList<AssetInst> Assets);
