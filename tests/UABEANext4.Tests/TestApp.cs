/*
 * Global usings and shared helpers for the headless tests: building the app, locating test data,
 * copying the sample, starting a main window with files open, listing visible tool titles and
 * waiting for a dialog.
 */
global using Avalonia.Headless.XUnit;
global using UABEANext4.AssetWorkspace;
global using UABEANext4.ViewModels;
global using UABEANext4.ViewModels.Dialogs;
global using Avalonia.Controls;
global using Avalonia.Threading;
global using Avalonia.VisualTree;
global using Xunit;
global using static UABEANext4.Tests.TestApp;
using Avalonia;
using Avalonia.Headless;
using Dock.Model.Controls;
using Dock.Model.Core;

[assembly: AvaloniaTestApplication(typeof(UABEANext4.Tests.TestApp))]

namespace UABEANext4.Tests;

public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp()
    {
        // Set before the app is built so that anything resolved from this variable lands in a new
        // temp folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory().FullName);
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
    }

    public static string Data(string name) => Path.Combine(AppContext.BaseDirectory, "data", name);

    public static readonly string Sample = Data("sample.assets");

    public static string CopySample()
    {
        // GetTempFileName has already created an empty file, which is why the copy overwrites.
        var path = Path.GetTempFileName();
        File.Copy(Sample, path, true);
        return path;
    }

    public static async Task<MainViewModel> Start(params string[] files)
    {
        var window = App.CreateMainWindow();
        window.Show();
        var vm = (MainViewModel)((Control)window.Content!).DataContext!;
        await vm.OpenFiles(files);
        // With no files opened, the selection is null.
        vm.ExplorerTool.SelectedItem = vm.Workspace.RootItems.FirstOrDefault();
        return vm;
    }

    /// <summary>
    /// Docks recurse into their visible children, tools give their title and anything else gives
    /// nothing.
    /// </summary>
    public static IEnumerable<string?> ToolTitles(IDockable d) =>
        d is IDock dock ? dock.VisibleDockables!.SelectMany(ToolTitles) : d is ITool ? new[] { d.Title } : Array.Empty<string>();

    public static T Dialog<T>()
    {
        // Pumps UI jobs for up to 500 tries of 10 ms each until the main window owns a window; if
        // none appears, the indexing below throws.
        for (int i = 0; i < 500 && App.MainWindow!.OwnedWindows.Count == 0; i++)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(10);
        }
        // Returns the newest owned window's view model.
        return (T)((Control)App.MainWindow!.OwnedWindows[^1].Content!).DataContext!;
    }

    /// <summary>
    /// First throws when no asset in the first open file has that name.
    /// </summary>
    public static AssetInst Asset(MainViewModel vm, string name) => vm.Workspace.RootItems[0].Assets.First(a => a.Name == name);
}
