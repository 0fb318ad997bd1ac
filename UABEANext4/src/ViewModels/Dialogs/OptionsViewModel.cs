/*
 * Options dialog that copies the current settings into editable fields and, on OK, closes with a
 * new Settings object, leaving the passed one unchanged. Cancel closes with null, and
 * MainViewModel then saves and applies nothing.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace UABEANext4.ViewModels.Dialogs;

public partial class OptionsViewModel(Settings settings) : DialogViewModelBase<Settings>
{
    public override string Title => "Options";
    [ObservableProperty] private bool _loadContainers = settings.LoadContainers;
    [ObservableProperty] private bool _sortAlphabetically = settings.SortAlphabetically;

    public void BtnOk_Click() => Close(new Settings { LoadContainers = LoadContainers, SortAlphabetically = SortAlphabetically });
    public void BtnCancel_Click() => Close(null);
}
