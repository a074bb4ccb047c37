// Stand-in for the NativeShare plugin (global namespace, static API): there is no system share sheet here, so
// Share logs what it was asked to share.
using UnityEngine;

public class NativeShare
{
    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "Select sharing app")
    {
        Debug.Log("NativeShare: Share body='" + body + "' file='" + filePath + "' url='" + url + "' subject='" + subject + "' mime='" + mimeType + "' chooser=" + chooser + " '" + chooserText + "'");
    }
}
