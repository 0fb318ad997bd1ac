/*
 * Avalonia user control whose constructor builds its content from the paired markup.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
namespace TexturePlugin.Views;
public partial class ExportBatchOptionsView : UserControl
{
    public ExportBatchOptionsView()
    {
        // Controls declared in the markup exist only after this call.
        InitializeComponent();
    }
}
