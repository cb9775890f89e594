using System;
using RTUI;

/// <summary>
/// A title and message with OK (runs the action) and Cancel.
/// </summary>
public class GenericDialog : DialogView
{
    public string Title;
    public string Message;
    public bool ShowCancel;
    public bool ShowClose;
    private Action action;

    public void Init(string title, string message, Action action, bool showCancel, bool showClose)
    {
        Title = title;
        Message = message;
        this.action = action;
        ShowCancel = showCancel;
        ShowClose = showClose;
    }

    public void Ok()
    {
        if (action != null)
            action();
        Close();
    }

    public void Cancel()
    {
        Close();
    }
}
