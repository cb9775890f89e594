using System.Collections;
using RTUI;

/// <summary>
/// Shows an active special offer.
/// </summary>
public class SpecialOfferDialog : DialogView
{
    public string Title;
    public string Message;

    public static IEnumerator LoadSpecialOfferDialog(SpecialOffer offer)
    {
        // Runs on UnityRunner, so the lobby's own Start has finished by the next frame.
        yield return null;
        var ui = FindObjectOfType<UILogic>();
        if (ui == null)
            yield break;
        var dialog = ui.DialogManager.CreateDialog<SpecialOfferDialog>("SpecialOfferDialog");
        dialog.Title = offer.Title;
        dialog.Message = offer.Message;
        ui.DialogManager.Queue(dialog);
    }
}
