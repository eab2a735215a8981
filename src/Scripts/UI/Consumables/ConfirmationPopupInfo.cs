/*
 * Parameters that ConfirmationPopup.Factory reads to build a popup.
 */
using System;

public struct ConfirmationPopupInfo
{
    public string Message;
    public Action Action;
    public bool AllowCancel;
    public string TextOKOverride;
    public string TextCancelOverride;

    public ConfirmationPopupInfo(string message, Action action = null, bool allowCancel = false)
    {
        Action = action;
        Message = message;
        AllowCancel = allowCancel;

        // Empty overrides tell the factory to keep the prefab's own button labels.
        TextOKOverride = string.Empty;
        TextCancelOverride = string.Empty;
    }
}
