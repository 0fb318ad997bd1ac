/*
 * Code-behind for the previewer tool view, plus a template selector that chooses a child template
 * by the string form of a preview-type value. Match accepts only PreviewerToolPreviewType values
 * whose ToString names a key in AvailableTemplates, and Build looks up that key and passes
 * construction to the chosen template.
 */
using Avalonia.Controls;
using System;
using System.Collections.Generic;
using UABEANext4.ViewModels.Tools;

namespace UABEANext4.Views.Tools;

public partial class PreviewerToolView : UserControl
{
    public PreviewerToolView()
    {
        InitializeComponent();
    }
}

public class PreviewerTemplateSelector : Avalonia.Controls.Templates.IDataTemplate
{
    /// <summary>
    /// As the XAML content property, templates declared inside the selector fill this dictionary,
    /// and their keys must equal the preview-type names.
    /// </summary>
    [Avalonia.Metadata.Content]
    public Dictionary<string, Avalonia.Controls.Templates.IDataTemplate> AvailableTemplates { get; } = new();

    public Avalonia.Controls.Control Build(object? param)
    {
        if (param == null)
            throw new ArgumentNullException(nameof(param));

        string? templateName = param.ToString();
        if (templateName == null)
            throw new ArgumentNullException(nameof(param));

        // The indexer throws KeyNotFoundException for an unknown name, so this relies on Match
        // having accepted the value first.
        return AvailableTemplates[templateName].Build(param);
    }

    public bool Match(object? data)
    {
        string? templateName = data?.ToString();
        // The type check turns away other objects even when their string form equals a template
        // key.
        return data is PreviewerToolPreviewType && !string.IsNullOrEmpty(templateName) && AvailableTemplates.ContainsKey(templateName);
    }
}
