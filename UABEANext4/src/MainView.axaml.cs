/*
 * Avalonia user control whose constructor only builds its content from the paired AXAML layout.
 */
using Avalonia;
using Avalonia.Controls;
using UABEANext4.Controls.MessageBox;
using UABEANext4.ViewModels;
using Avalonia.Input;

namespace UABEANext4.Views;

public partial class MainView : UserControl
{
	public MainView()
	{
		InitializeComponent();
	}
}
