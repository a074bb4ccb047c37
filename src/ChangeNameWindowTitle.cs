using System.Runtime.InteropServices;
using UnityEngine;

public static class ChangeNameWindowTitle
{
#if UNITY_STANDALONE_WIN
    [DllImport("user32.dll", EntryPoint = "FindWindow")]
    private static extern System.IntPtr FindWindow(System.String className, System.String windowName);
    [DllImport("user32.dll", EntryPoint = "SetWindowText")]
    private static extern bool SetWindowText(System.IntPtr hWnd, System.String text);
#endif

    public static void ChangeName(string oldTitle, string newTitle)
    {
#if UNITY_STANDALONE_WIN
        SetWindowText(FindWindow(null, oldTitle), newTitle);
#endif
    }
}
