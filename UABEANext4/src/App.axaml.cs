using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using CompiledAvaloniaXaml;
using UABEANext4.ViewModels;
using UABEANext4.Views;

namespace UABEANext4;

public partial class App : Application
{
    /// <summary>The window that owns every dialog.</summary>
    public static Window? MainWindow { get; private set; }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        Styles.Add(ThemeStyleBuilder.CreateHeaderedTheme(null!));
        Styles.Add(ThemeStyleBuilder.CreateTabTheme(null!));
        Styles.Add(ThemeStyleBuilder.CreateSliderTheme(null!));
        Styles.Add(ThemeStyleBuilder.CreateDataValidationTheme(null!));
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = CreateMainWindow();
        base.OnFrameworkInitializationCompleted();
    }

    public static Window CreateMainWindow()
    {
        MainWindow = new Window
        {
            Title = "UABEANext4",
            Width = 1280,
            Height = 800,
            Content = new MainView { DataContext = new MainViewModel() },
        };
        return MainWindow;
    }
}
