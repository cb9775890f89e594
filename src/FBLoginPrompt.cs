using System;
using RTUI;

/// <summary>
/// Asks the user to connect to Facebook.
/// </summary>
public class FBLoginPrompt : DialogView
{
    public string Message;
    public event Action OnLoginFacebook;

    public void Init()
    {
        Message = "Connect to Facebook to save your progress and exchange gifts with friends!";
    }

    public void Login()
    {
        Close();
        if (OnLoginFacebook != null)
            OnLoginFacebook();
    }
}
