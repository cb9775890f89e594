/*
 * Reloads the pending gift requests from FacebookManager each time the dialog is enabled. Message
 * summarizes the first request and the number waiting. Open handles only the first request; once
 * it is accepted, the request is removed, its credits are added, the user is saved and the
 * remaining count goes to the callback given to Init.
 */
using System;
using System.Collections.Generic;
using RTUI;

/// <summary>
/// Lists the pending Facebook gift requests; Open accepts the first one and grants its credits.
/// </summary>
public class FBGiftDialog : DialogView
{
    public string Message = "Loading gifts...";
    private Action<int> onGiftOpened;
    private List<FBRequest> requests = new List<FBRequest>();

    public void Init(Action<int> onGiftOpened)
    {
        this.onGiftOpened = onGiftOpened;
    }

    void OnEnable()
    {
        FacebookManager.Instance.GetRequests(result =>
        {
            // A null result counts as no gifts, giving "No gifts right now."
            requests = result ?? new List<FBRequest>();
            UpdateMessage();
        });
    }

    public void Open()
    {
        // With no requests loaded yet, Open does nothing.
        if (requests.Count == 0)
            return;
        FBRequest request = requests[0];
        FacebookManager.Instance.AcceptRequest(request, done =>
        {
            if (!done)
                return;
            // The request is removed only after the accept succeeds.
            requests.Remove(request);
            UserManager.Instance.User.Credits += request.Credits;
            UserManager.Instance.Save(true);
            UpdateMessage();
            onGiftOpened(requests.Count);
        });
    }

    void UpdateMessage()
    {
        Message = requests.Count == 0 ? "No gifts right now."
            : requests[0].From + " sent you " + requests[0].Credits + " credits (" + requests.Count + " gifts waiting)";
    }
}
