/*
 * Loads this control's XAML layout when it is constructed, then looks up the element named
 * msgTextBox and keeps it in a field.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace UABEANext4.Views.Dialogs
{
    public class MessageBoxView : UserControl
    {
        internal TextBox? msgTextBox;

        public MessageBoxView()
        {
            InitializeComponent(true);
        }

        [ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                AvaloniaXamlLoader.Load(this);
            }

            msgTextBox = (TextBox?)this.FindNameScope()?.Find("msgTextBox");
        }
    }
}
