using Avalonia.Controls;
using UABEANext4.ViewModels.Dialogs;

namespace UABEANext4;

public static class DialogHost
{
    public static async Task<T?> Show<T>(DialogViewModelBase<T> vm)
    {
        var window = new Window
        {
            Title = vm.Title,
            Width = vm.Width,
            Height = vm.Height,
            Content = ViewLocator.Create(vm),
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };
        T? result = default;
        vm.RequestClose += r =>
        {
            result = r;
            window.Close();
        };
        await window.ShowDialog(App.MainWindow!);
        return result;
    }
}
