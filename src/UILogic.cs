using System;
using RTUI;
using UnityEngine;

/// <summary>
/// The scene's UI root: owns the dialog queue and makes the generic dialogs.
/// </summary>
public class UILogic : MonoBehaviour
{
    public DialogManager DialogManager;
    // Set while a machine is showing; null in the lobby.
    public SlotMachineUI CurrentSlotMachineUI;

    void Awake()
    {
        DialogManager = new DialogManager();
    }

    public bool HasDialogBlock()
    {
        return DialogManager.Current != null;
    }

    public GenericDialog ShowGenericDialog(string title, string message, Action action, bool showCancel, bool showClose)
    {
        return ShowDialog("GenericDialog", title, message, action, showCancel, showClose);
    }

    public GenericDialog ShowGenericTextDialog(string message, string title, Action action, bool showCancel, bool showClose, bool showTitle)
    {
        return ShowDialog("GenericTextDialog", showTitle ? title : null, message, action, showCancel, showClose);
    }

    GenericDialog ShowDialog(string name, string title, string message, Action action, bool showCancel, bool showClose)
    {
        var dialog = DialogManager.CreateDialog<GenericDialog>(name);
        dialog.Init(title, message, action, showCancel, showClose);
        DialogManager.Queue(dialog);
        return dialog;
    }
}
