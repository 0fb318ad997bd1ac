using System.Reflection;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.Plugins;

/// <summary>An action a plug-in offers in the asset document's context menu.</summary>
public interface IUavPluginOption
{
    string Name { get; }
    bool SupportsSelection(IReadOnlyList<AssetInst> selection);
    Task Execute(IReadOnlyList<AssetInst> selection);
}

public static class PluginLoader
{
    public static List<IUavPluginOption> Load(string folder)
    {
        var options = new List<IUavPluginOption>();
        if (!Directory.Exists(folder))
            return options;
        foreach (var dll in Directory.GetFiles(folder, "*.dll"))
            options.AddRange(Assembly.LoadFrom(dll).GetTypes()
                .Where(t => typeof(IUavPluginOption).IsAssignableFrom(t) && t is { IsAbstract: false, IsInterface: false })
                .Select(t => (IUavPluginOption)Activator.CreateInstance(t)!));
        return options;
    }
}
