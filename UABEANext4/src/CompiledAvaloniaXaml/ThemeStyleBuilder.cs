/*
 * Builds Avalonia style collections in code for four themes: a headered content control, tab
 * controls, slider thumbs and data-validation errors. Each Populate method opens a context rooted
 * at the caller's Styles. For every style it pushes the style as the current parent, adds setters
 * (fixed values, dynamic-resource bindings, or control templates whose content is built later
 * through a function pointer), pops it and appends it to the collection. Finish then pops the root
 * and completes the name scope. The helpers share the context's parent stack and must push and pop
 * in matching order, and each Create method runs Populate on a fresh Styles.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Markup.Xaml.XamlIl.Runtime;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace CompiledAvaloniaXaml {
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public partial class ThemeStyleBuilder {
        public static unsafe void PopulateHeaderedTheme(IServiceProvider serviceProvider, Styles styles) {
            // The closure singleton and resource URI passed here go into the context; the root is
            // pushed inside CreateContext, so Finish must stay the last call.
            XamlIlContext.Context<Styles> context = CreateContext(serviceProvider, HeaderedThemeClosure.Singleton, "avares://UABEANext4/Themes/HeaderedContentControlTheme.axaml", styles);
            // Put straight into the collection's own resource dictionary rather than into a style,
            // with equal 4-unit padding on every side.
            styles.Resources.Add("GroupBoxHeaderThemePadding", new Thickness(4d, 4d, 4d, 4d));

            // A null parent selector means the selector matches every HeaderedContentControl
            // wherever it sits.
            Style headeredStyle = BeginStyle(context, Selectors.OfType(null, typeof(HeaderedContentControl)));
            AddDynamicResourceSetter(context, headeredStyle, TemplatedControl.BackgroundProperty, "ThemeAccentBrush");
            AddDynamicResourceSetter(context, headeredStyle, TemplatedControl.BorderBrushProperty, "ThemeAccentBrush");
            AddSetter(headeredStyle, TemplatedControl.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d));
            AddDynamicResourceSetter(context, headeredStyle, TemplatedControl.FontSizeProperty, "FontSizeNormal");
            AddDynamicResourceSetter(context, headeredStyle, TemplatedControl.ForegroundProperty, "ThemeForegroundBrush");
            AddSetter(headeredStyle, TemplatedControl.PaddingProperty, new Thickness(4d, 4d, 4d, 4d));
            AddSetter(headeredStyle, Layoutable.MarginProperty, new Thickness(1d, 1d, 1d, 1d));
            AddSetter(headeredStyle, ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            // Passes the address of the template builder, so the template's visual tree is not
            // created while the style is being populated.
            AddControlTemplateSetter(context, headeredStyle, &HeaderedThemeTemplates.BuildControlTemplate);
            // EndStyle pops the parent before adding, which keeps the stack balanced for the next
            // style.
            EndStyle(context, styles, headeredStyle);

            Finish(context);
        }

        public static Styles CreateHeaderedTheme(IServiceProvider serviceProvider) {
            Styles styles = new Styles();
            PopulateHeaderedTheme(serviceProvider, styles);
            return styles;
        }

        public static void PopulateTabTheme(IServiceProvider serviceProvider, Styles styles) {
            XamlIlContext.Context<Styles> context = CreateContext(serviceProvider, TabThemeClosure.Singleton, "avares://UABEANext4/Themes/TabTheme.axaml", styles);

            Style tabControlStyle = BeginStyle(context, Selectors.OfType(null, typeof(TabControl)));
            AddDynamicResourceSetter(context, tabControlStyle, TemplatedControl.BackgroundProperty, "TabViewBackgroundBrush");
            EndStyle(context, styles, tabControlStyle);

            // Matches any WrapPanel nested anywhere below a TabControl; the -4 top margin shifts
            // the panel up by 4 units.
            Style wrapPanelStyle = BeginStyle(context, Selectors.OfType(Selectors.Descendant(Selectors.OfType(null, typeof(TabControl))), typeof(WrapPanel)));
            AddDynamicResourceSetter(context, wrapPanelStyle, Panel.BackgroundProperty, "ThemeBackgroundBrush");
            AddSetter(wrapPanelStyle, Layoutable.MarginProperty, new Thickness(0d, -4d, 0d, 0d));
            EndStyle(context, styles, wrapPanelStyle);

            Style tabItemStyle = BeginStyle(context, Selectors.OfType(null, typeof(TabItem)));
            // Font size and height are plain double literals, so unlike the resource setters they
            // do not follow resource changes.
            AddSetter(tabItemStyle, TemplatedControl.FontSizeProperty, 12d);
            AddSetter(tabItemStyle, Layoutable.HeightProperty, 30d);
            AddDynamicResourceSetter(context, tabItemStyle, TemplatedControl.BackgroundProperty, "ThemeBackgroundBrush");
            AddDynamicResourceSetter(context, tabItemStyle, TemplatedControl.ForegroundProperty, "DockThemeForegroundBrush");
            AddSetter(tabItemStyle, ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            AddSetter(tabItemStyle, Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d));
            AddSetter(tabItemStyle, TemplatedControl.PaddingProperty, new Thickness(10d, 0d, 10d, 0d));
            // A fixed brush rather than a dynamic resource, so this border colour stays the same
            // whatever resources are loaded.
            AddSetter(tabItemStyle, TemplatedControl.BorderBrushProperty, new ImmutableSolidColorBrush(0xFF119EDAu));
            EndStyle(context, styles, tabItemStyle);

            // Built directly instead of through BeginStyle, so this style is never pushed on the
            // context's stack. That works only because its single setter comes from AddSetter,
            // which does not use the context. The selector reaches the ContentPresenter named
            // PART_ContentPresenter inside the template of a TabItem that has the pointerover
            // pseudo-class.
            Style pointerOverStyle = new Style() {
                Selector = Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":pointerover")), typeof(ContentPresenter)), "PART_ContentPresenter")
            };
            AddSetter(pointerOverStyle, ContentPresenter.BackgroundProperty, new ImmutableSolidColorBrush(0xFF33AEEAu));
            // Added by hand, since EndStyle would pop a parent this style never pushed.
            styles.Add(pointerOverStyle);

            // Applies while a TabItem holds focus and resets only the foreground.
            Style focusStyle = BeginStyle(context, Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":focus"));
            AddDynamicResourceSetter(context, focusStyle, TemplatedControl.ForegroundProperty, "DockThemeForegroundBrush");
            EndStyle(context, styles, focusStyle);

            // Selected tabs get their own background resource; the margin and padding repeat the
            // base TabItem values.
            Style selectedStyle = BeginStyle(context, Selectors.Class(Selectors.OfType(null, typeof(TabItem)), ":selected"));
            AddDynamicResourceSetter(context, selectedStyle, TemplatedControl.ForegroundProperty, "DockThemeForegroundBrush");
            AddDynamicResourceSetter(context, selectedStyle, TemplatedControl.BackgroundProperty, "TabViewSelectedBackgroundBrush");
            AddSetter(selectedStyle, Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d));
            AddSetter(selectedStyle, TemplatedControl.PaddingProperty, new Thickness(10d, 0d, 10d, 0d));
            EndStyle(context, styles, selectedStyle);

            Finish(context);
        }

        public static Styles CreateTabTheme(IServiceProvider serviceProvider) {
            Styles styles = new Styles();
            PopulateTabTheme(serviceProvider, styles);
            return styles;
        }

        public static unsafe void PopulateSliderTheme(IServiceProvider serviceProvider, Styles styles) {
            XamlIlContext.Context<Styles> context = CreateContext(serviceProvider, SliderThemeClosure.Singleton, "avares://UABEANext4/Themes/SliderTheme.axaml", styles);

            // The Or selector lets one style cover the Thumb named "thumb" inside both horizontal
            // and vertical slider templates.
            Style thumbStyle = BeginStyle(context, Selectors.Or(new List<Selector>() {
                Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(Slider)), ":horizontal")), typeof(Thumb)), "thumb"),
                Selectors.Name(Selectors.OfType(Selectors.Template(Selectors.Class(Selectors.OfType(null, typeof(Slider)), ":vertical")), typeof(Thumb)), "thumb")
            }));
            AddControlTemplateSetter(context, thumbStyle, &SliderThumbTemplates.BuildControlTemplate);
            EndStyle(context, styles, thumbStyle);

            Finish(context);
        }

        public static Styles CreateSliderTheme(IServiceProvider serviceProvider) {
            Styles styles = new Styles();
            PopulateSliderTheme(serviceProvider, styles);
            return styles;
        }

        public static unsafe void PopulateDataValidationTheme(IServiceProvider serviceProvider, Styles styles) {
            XamlIlContext.Context<Styles> context = CreateContext(serviceProvider, DataValidationThemeClosure.Singleton, "avares://UABEANext4/Themes/DataValidationStyle.axaml", styles);

            Style validationStyle = BeginStyle(context, Selectors.OfType(null, typeof(DataValidationErrors)));
            AddControlTemplateSetter(context, validationStyle, &DataValidationTemplates.BuildControlTemplate);

            // Written out inline because the value is a DataTemplate rather than a
            // ControlTemplate. It follows the same order as AddControlTemplateSetter: push the
            // setter, push the template, pop the template, assign the value, then pop the setter.
            Setter errorTemplateSetter = new Setter();
            context.PushParent(errorTemplateSetter);
            errorTemplateSetter.Property = DataValidationErrors.ErrorTemplateProperty;
            DataTemplate errorTemplate = new DataTemplate();
            context.PushParent(errorTemplate);
            // Setting DataType to object lets the template accept any error value.
            errorTemplate.DataType = typeof(object);
            // The function pointer is cast to nint because the deferred factory takes the
            // builder's address as a native integer.
            errorTemplate.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)(delegate*<IServiceProvider, object>)(&DataValidationTemplates.BuildErrorTemplate), context);
            context.PopParent();
            errorTemplateSetter.Value = errorTemplate;
            context.PopParent();
            // Added after the control-template setter, so this style holds two setters.
            validationStyle.Add(errorTemplateSetter);

            EndStyle(context, styles, validationStyle);

            Finish(context);
        }

        public static Styles CreateDataValidationTheme(IServiceProvider serviceProvider) {
            Styles styles = new Styles();
            PopulateDataValidationTheme(serviceProvider, styles);
            return styles;
        }

        private static XamlIlContext.Context<Styles> CreateContext(IServiceProvider serviceProvider, object closure, string uri, Styles root) {
            // The closure is wrapped in a one-element array and the URI is stored with the
            // context.
            XamlIlContext.Context<Styles> context = new XamlIlContext.Context<Styles>(serviceProvider, new object[] { closure }, uri);
            context.RootObject = root;
            context.IntermediateRoot = root;
            // The root is the first entry on the parent stack; Finish pops it after every style
            // has been popped.
            context.PushParent(root);
            return context;
        }

        private static void Finish(XamlIlContext.Context<Styles> context) {
            context.PopParent();
            // Completing the name scope only after all styles and templates are registered means
            // names are final before anything reads them.
            context.AvaloniaNameScope.Complete();
        }

        private static Style BeginStyle(XamlIlContext.Context<Styles> context, Selector selector) {
            Style style = new Style();
            // Pushed before the selector is assigned; the style stays on the stack until EndStyle
            // pops it.
            context.PushParent(style);
            style.Selector = selector;
            return style;
        }

        private static void EndStyle(XamlIlContext.Context<Styles> context, Styles styles, Style style) {
            // Callers must pair each BeginStyle with exactly one EndStyle, or later pops would
            // remove the wrong parent.
            context.PopParent();
            styles.Add(style);
        }

        private static void AddSetter(Style style, AvaloniaProperty property, object value) {
            // No context is needed because the value is a ready object and no markup extension
            // runs.
            style.Add(new Setter() { Property = property, Value = value });
        }

        private static void AddDynamicResourceSetter(XamlIlContext.Context<Styles> context, Style style, AvaloniaProperty property, string resourceKey) {
            Setter setter = new Setter();
            context.PushParent(setter);
            setter.Property = property;
            DynamicResourceExtension resource = new DynamicResourceExtension(resourceKey);
            // ProvideTargetProperty tells the extension it is providing a setter's value. It is
            // cleared straight after so a later provision does not see a stale target.
            context.ProvideTargetProperty = XamlIlHelpers.GetSetterValueInfo();
            IBinding binding = resource.ProvideValue(context);
            context.ProvideTargetProperty = null;
            setter.Value = binding;
            context.PopParent();
            style.Add(setter);
        }

        private static unsafe void AddControlTemplateSetter(XamlIlContext.Context<Styles> context, Style style, delegate*<IServiceProvider, object> build) {
            Setter setter = new Setter();
            context.PushParent(setter);
            setter.Property = TemplatedControl.TemplateProperty;
            ControlTemplate template = new ControlTemplate();
            context.PushParent(template);
            // The factory holds the builder address and the context, so build runs only when the
            // template content is requested, not during population.
            template.Content = XamlIlRuntimeHelpers.DeferredTransformationFactoryV3<Control>((nint)build, context);
            context.PopParent();
            setter.Value = template;
            context.PopParent();
            style.Add(setter);
        }
    }
}
