// Stand-in for the native dialog plugin (AndroidMessage): logs the dialog, which the player
// dismisses at the end of the frame; that raises OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidMessage
{
    /// <summary>Host side: every dialog shown, as "title: message".</summary>
    public static readonly List<string> shown = new List<string>();

    public event Action OnComplete;

    public static AndroidMessage Create(string title, string message)
    {
        AndroidMessage dialog = new AndroidMessage();
        shown.Add(title + ": " + message);
        Debug.Log("AndroidMessage " + title + ": " + message);
        Host.AtEndOfFrame(() => {
            if (dialog.OnComplete != null)
                dialog.OnComplete();
        });
        return dialog;
    }
}
