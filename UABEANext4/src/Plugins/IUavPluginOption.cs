/*
 * Defines the plug-in action contract and finds implementations by loading every DLL in a folder
 * and creating an instance of each concrete type that implements it. The document view model asks
 * each loaded option whether it supports the current selection, and its menu items run Execute
 * with that selection.
 */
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
    /// <summary>
    /// A missing folder gives an empty list. Each type needs a public parameterless constructor,
    /// and an exception from loading any assembly or creating any instance propagates out of Load.
    /// </summary>
    public static List<IUavPluginOption> Load(string folder) => !Directory.Exists(folder) ? new() :
        Directory.GetFiles(folder, "*.dll").SelectMany(dll => Assembly.LoadFrom(dll).GetTypes())
            .Where(t => typeof(IUavPluginOption).IsAssignableFrom(t) && t is { IsAbstract: false, IsInterface: false })
            .Select(t => (IUavPluginOption)Activator.CreateInstance(t)!).ToList();
}
