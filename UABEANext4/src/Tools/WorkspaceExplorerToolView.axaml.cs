/*
 * Code-behind for the workspace explorer view; its constructor only loads the markup.
 */
using Avalonia.Controls;

namespace UABEANext4.Views.Tools;

public partial class WorkspaceExplorerToolView : UserControl
{
    public WorkspaceExplorerToolView() => InitializeComponent();
}
