/*
 * Opens the device's mail app through a mailto URL with a fixed recipient and subject. The body is
 * prefilled with the device model and OS.
 */
using UnityEngine;


using System;

public static class SendMail
{

    public static void OpenMailApp()
    {
        string email = "feedback@mail.example";
        string subject = MyEscapeURL("FEEDBACK/SUGGESTION for ARQY.IO");
        string body = MyEscapeURL("Please Enter your message here" + "\n\n\n\n________\n\n" + "Please Do Not Modify This\n\n" + "Model: " + SystemInfo.deviceModel + "\n\n" + "OS: " + SystemInfo.operatingSystem + "" + "\n\n________");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    /// <summary>
    /// Escapes spaces and newlines as percent codes so they survive inside the mailto query.
    /// </summary>
    static string MyEscapeURL(string url)
    {
        return System.Uri.EscapeUriString(url);
    }

}
