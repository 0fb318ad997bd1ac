/*
 * Dialog that creates or edits one external reference and closes with a new AssetExternal. When
 * ExternalType is 0, the original name and GUID are neither shown nor checked, and the result gets
 * an empty original name and 16 zero bytes. For any other type the GUID text must be 32 hex
 * digits.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using UABEANext4.AssetWorkspace;

namespace UABEANext4.ViewModels.Dialogs;

public partial class AddExternalViewModel : DialogViewModelBase<AssetExternal>
{
    public override string Title => "Add External";
    [ObservableProperty] private string _fileName = "";
    [ObservableProperty] private string _originalFileName = "";
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasOriginalName), nameof(HasGuid))]
    private int _externalType;
    /// <summary>
    /// Starts as 32 zeros so that a new entry passes the pattern.
    /// </summary>
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [RegularExpression("^[0-9a-fA-F]{32}$", ErrorMessage = "32 hex digits")]
    private string _guidString = new('0', 32);

    public bool HasOriginalName => ExternalType != 0;
    public bool HasGuid => ExternalType != 0;

    public AddExternalViewModel(AssetExternal? external)
    {
        // A new entry keeps the defaults; an existing one is copied in, with its GUID as
        // upper-case hex.
        if (external == null)
            return;
        (FileName, OriginalFileName, ExternalType, GuidString) = (external.PathName, external.OriginalPathName, external.Type, Convert.ToHexString(external.Guid));
    }

    public void BtnOk_Click()
    {
        ValidateAllProperties();
        // Errors block closing only when the GUID is used, so a bad GUID text is ignored for type
        // 0.
        if (HasGuid && HasErrors)
            return;
        // 32 hex digits decode to the 16 GUID bytes.
        Close(new AssetExternal
        {
            PathName = FileName,
            OriginalPathName = HasOriginalName ? OriginalFileName : "",
            Type = ExternalType,
            Guid = HasGuid ? Convert.FromHexString(GuidString) : new byte[16],
        });
    }

    public void BtnCancel_Click() => Close(null);
}
