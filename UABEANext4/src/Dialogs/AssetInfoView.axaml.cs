/*
 * Once the view loads, fills the asset combo box from an AssetInfoViewModel and preselects its
 * first item in both the control and the view model.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using System.Linq;
using UABEANext4.ViewModels.Dialogs;

namespace UABEANext4.Views.Dialogs;

public partial class AssetInfoView : UserControl
{
    public AssetInfoView()
    {
        InitializeComponent();

        // DataContext may not be set yet during construction, so binding waits for Loaded.
        Loaded += AssetInfoView_Loaded;
    }

    private void AssetInfoView_Loaded(object? sender, RoutedEventArgs e)
    {
        if (DataContext is AssetInfoViewModel assetInfoViewModel)
        {
            SelectedAssetComboBox.ItemsSource = assetInfoViewModel.Items;
            SelectedAssetComboBox.SelectedIndex = 0;
            // With an empty Items list this sets SelectedItem to null instead of throwing.
            assetInfoViewModel.SelectedItem = assetInfoViewModel.Items.FirstOrDefault();
        }
    }
}
