/*
 * Base for dialog view models: a title, a default size of 400 by 300, validation, and Close, which
 * hands the result, or null on cancel, to the RequestClose subscribers.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace UABEANext4.ViewModels.Dialogs;

public abstract class DialogViewModelBase<T> : ObservableValidator
{
    public abstract string Title { get; }
    public virtual int Width => 400;
    public virtual int Height => 300;
    public event Action<T?>? RequestClose;

    protected void Close(T? result) => RequestClose?.Invoke(result);
}
