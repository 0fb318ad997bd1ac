/*
 * Lets Avalonia build a view for any object whose type name ends in ViewModel, by creating the
 * View type found by name and binding the object to it. For example,
 * UABEANext4.ViewModels.Tools.WorkspaceExplorerToolViewModel maps to
 * UABEANext4.Views.Tools.WorkspaceExplorerToolView.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;

namespace UABEANext4;

/// <summary>Finds a view model's view by name (…ViewModels….XViewModel → …Views….XView) in its assembly.</summary>
public class ViewLocator : IDataTemplate
{
    public static Control Create(object data)
    {
        var name = data.GetType().FullName!.Replace(".ViewModels", ".Views").Replace("ViewModel", "View");
        // The view needs a public parameterless constructor, and a name with no matching type
        // makes CreateInstance throw.
        var view = (Control)Activator.CreateInstance(data.GetType().Assembly.GetType(name)!)!;
        view.DataContext = data;
        return view;
    }

    public Control Build(object? data) => Create(data!);

    public bool Match(object? data) => data?.GetType().Name.EndsWith("ViewModel") == true;
}
