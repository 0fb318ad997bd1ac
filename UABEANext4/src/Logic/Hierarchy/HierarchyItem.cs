/*
 * Turns a file's assets into trees of GameObject names by following the father and child path ids
 * stored in their fields. BuildRoots indexes the assets by path id, builds each tree recursively
 * starting from the entries whose father id is 0, and returns one item per root.
 */
using UABEANext4.AssetWorkspace;

namespace UABEANext4.Logic.Hierarchy;

public class HierarchyItem
{
    public string Name { get; init; } = "";
    public List<HierarchyItem> Children { get; init; } = new();
    public bool Expanded { get; set; }
    public AssetInst? Asset { get; init; }

    /// <summary>The GameObject trees of a file: roots are the transforms without a father.</summary>
    public static List<HierarchyItem> BuildRoots(WorkspaceItem file)
    {
        // ToDictionary throws if two assets share a path id.
        var byPathId = file.Assets.ToDictionary(a => a.PathId);
        // Only assets with class id 4 or 224 count as tree nodes, and their base fields are read
        // once here.
        var transforms = file.Assets.Where(a => a.ClassId is 4 or 224)
            .ToDictionary(a => a.PathId, a => a.GetBaseField()!);

        // This is recursive: each call builds the whole subtree below the given node, and child
        // ids not found among the tree nodes are skipped.
        HierarchyItem Build(AssetField transform)
        {
            // A missing GameObject leaves the item with an empty name and a null Asset.
            byPathId.TryGetValue(transform["m_GameObject"]!["m_PathID"]!.AsLong, out var go);
            return new HierarchyItem
            {
                Name = go?.Name ?? "",
                Asset = go,
                Children = transform["m_Children"]!.Children
                    .Select(c => transforms.GetValueOrDefault(c["m_PathID"]!.AsLong))
                    .Where(t => t != null).Select(t => Build(t!)).ToList(),
            };
        }

        return transforms.Values.Where(t => t["m_Father"]!["m_PathID"]!.AsLong == 0).Select(Build).ToList();
    }
}
