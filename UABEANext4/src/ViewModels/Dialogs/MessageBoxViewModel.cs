/*
 * Message box dialog whose three buttons close it with results A, B or C. A template selector
 * picks the button layout by the MessageBoxType name. Unknown is the enum default, and
 * MainViewModel treats it like C, that is, like cancel.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Metadata;

namespace UABEANext4.ViewModels.Dialogs;

public enum MessageBoxType { OK, OKCancel, YesNo, YesNoCancel, Custom }

public enum MessageBoxResult { Unknown, A, B, C }

public class MessageBoxViewModel(string title, string text, MessageBoxType type, string a = "", string b = "", string c = "")
    : DialogViewModelBase<MessageBoxResult>
{
    public override string Title => title;
    public string MsgText => text;
    public MessageBoxType MsgType => type;
    public string ButtonTextA => a;
    public string ButtonTextB => b;
    public string ButtonTextC => c;

    public void BtnA_Click() => Close(MessageBoxResult.A);
    public void BtnB_Click() => Close(MessageBoxResult.B);
    public void BtnC_Click() => Close(MessageBoxResult.C);
}

public class MessageBoxTemplateSelector : IDataTemplate
{
    [Content]
    public Dictionary<string, IDataTemplate> AvailableTemplates { get; } = new();

    /// <summary>
    /// Indexes by the enum name, e.g. "YesNo", and throws when no template has that key; Match
    /// returns false for such values.
    /// </summary>
    public Control? Build(object? param) => AvailableTemplates[param!.ToString()!].Build(param);

    public bool Match(object? data) => data is MessageBoxType && AvailableTemplates.ContainsKey(data.ToString()!);
}
