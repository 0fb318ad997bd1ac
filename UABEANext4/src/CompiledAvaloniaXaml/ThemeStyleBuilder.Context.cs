using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Core;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml;

/// <summary>The runtime pieces that the theme builders use in place of XAML-compiler output.</summary>
public partial class ThemeStyleBuilder
{
    public static class XamlIlContext
    {
        public class Context<TTarget>(IServiceProvider? parent, object[] staticProviders, string baseUri) : IServiceProvider,
            IRootObjectProvider, IAvaloniaXamlIlEagerParentStackProvider, IProvideValueTarget, IUriContext
        {
            private readonly List<object> _parents = new();
            public TTarget? RootObject;
            public object? IntermediateRoot;
            public object? ProvideTargetProperty;
            public NameScope AvaloniaNameScope = new();

            public void PushParent(object p) => _parents.Add(p);
            public void PopParent() => _parents.RemoveAt(_parents.Count - 1);
            object IRootObjectProvider.RootObject => RootObject!;
            object IRootObjectProvider.IntermediateRootObject => IntermediateRoot!;
            public IEnumerable<object> Parents => Enumerable.Reverse(_parents);
            public IReadOnlyList<object> DirectParentsStack => _parents;
            public IAvaloniaXamlIlEagerParentStackProvider? ParentProvider => null;
            public object TargetObject => _parents[^1];
            public object TargetProperty => ProvideTargetProperty!;
            public Uri BaseUri { get; set; } = new(baseUri);

            public object? GetService(Type type) => type == typeof(INameScope) ? AvaloniaNameScope
                : type.IsInstanceOfType(this) ? this
                : staticProviders.FirstOrDefault(type.IsInstanceOfType) ?? parent?.GetService(type);
        }
    }

    public static class XamlIlHelpers
    {
        public static IPropertyInfo GetSetterValueInfo() =>
            new ClrPropertyInfo(nameof(Setter.Value), o => ((Setter)o).Value, (o, v) => ((Setter)o).Value = v, typeof(object));
    }

    public class Closure<T> where T : new() { public static readonly T Singleton = new(); }
    public sealed class HeaderedThemeClosure : Closure<HeaderedThemeClosure>;
    public sealed class TabThemeClosure : Closure<TabThemeClosure>;
    public sealed class SliderThemeClosure : Closure<SliderThemeClosure>;
    public sealed class DataValidationThemeClosure : Closure<DataValidationThemeClosure>;

    private static T Named<T>(IServiceProvider sp, string name, T control) where T : StyledElement
    {
        ((INameScope)sp.GetService(typeof(INameScope))!).Register(control.Name = name, control);
        return control;
    }

    private static TemplateBinding From(AvaloniaProperty property) => new(property);

    public static class HeaderedThemeTemplates
    {
        public static object BuildControlTemplate(IServiceProvider sp) => new Border
        {
            [!Border.BackgroundProperty] = From(TemplatedControl.BackgroundProperty),
            [!Border.BorderBrushProperty] = From(TemplatedControl.BorderBrushProperty),
            [!Border.BorderThicknessProperty] = From(TemplatedControl.BorderThicknessProperty),
            Child = new DockPanel
            {
                Children =
                {
                    Named(sp, "PART_HeaderPresenter", new ContentPresenter
                    {
                        [DockPanel.DockProperty] = Avalonia.Controls.Dock.Top,
                        [!ContentPresenter.ContentProperty] = From(HeaderedContentControl.HeaderProperty),
                    }),
                    Named(sp, "PART_ContentPresenter", new ContentPresenter
                    {
                        [!ContentPresenter.ContentProperty] = From(ContentControl.ContentProperty),
                        [!ContentPresenter.PaddingProperty] = From(TemplatedControl.PaddingProperty),
                    }),
                },
            },
        };
    }

    public static class SliderThumbTemplates
    {
        public static object BuildControlTemplate(IServiceProvider sp) =>
            new Rectangle { Width = 10, Height = 18, RadiusX = 3, RadiusY = 3, Fill = Brushes.SteelBlue };
    }

    public static class DataValidationTemplates
    {
        public static object BuildControlTemplate(IServiceProvider sp) => new DockPanel
        {
            Children =
            {
                new ItemsControl
                {
                    [DockPanel.DockProperty] = Avalonia.Controls.Dock.Bottom,
                    [!ItemsControl.ItemsSourceProperty] = OwnerErrors("Errors"),
                    [!ItemsControl.ItemTemplateProperty] = From(DataValidationErrors.ErrorTemplateProperty),
                    [!Visual.IsVisibleProperty] = OwnerErrors("HasErrors"),
                },
                Named(sp, "PART_ContentPresenter", new ContentPresenter { [!ContentPresenter.ContentProperty] = From(ContentControl.ContentProperty) }),
            },
        };

        private static Binding OwnerErrors(string property) => new($"Owner.(DataValidationErrors.{property})")
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent),
            TypeResolver = (_, _) => typeof(DataValidationErrors),
        };

        public static object BuildErrorTemplate(IServiceProvider sp) => new TextBlock { Foreground = Brushes.Red, [!TextBlock.TextProperty] = new Binding() };
    }
}
