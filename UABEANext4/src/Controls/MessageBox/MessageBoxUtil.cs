using UABEANext4.ViewModels.Dialogs;

namespace UABEANext4.Controls.MessageBox;

public static class MessageBoxUtil
{
    public static Task<MessageBoxResult> ShowDialog(string title, string text, MessageBoxType type = MessageBoxType.OK,
        string a = "", string b = "", string c = "") =>
        DialogHost.Show(new MessageBoxViewModel(title, text, type, a, b, c));
}
