using UABEANext4.ViewModels.Dialogs;

namespace TexturePlugin.ViewModels;

public class ExportBatchOptionsViewModel : DialogViewModelBase<ExportBatchOptionsViewModel>
{
    public override string Title => "Export textures";
    public List<string> DropdownItems { get; } = new() { "PNG", "TGA", "BMP", "JPG" };
    public int SelectedExportType { get; set; }
    public int Quality { get; set; } = 90;

    public void BtnOk_Click() => Close(this);
    public void BtnCancel_Click() => Close(null);
}
