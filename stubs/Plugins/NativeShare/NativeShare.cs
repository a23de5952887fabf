// Stand-in for the native share plug-in, which opens the device's share sheet: prints what is shared.
using System;

public class NativeShare
{
    public static NativeShare Instance { get; } = new NativeShare();

    public void ShareScreenshotWithText(string text) { Console.WriteLine("[Share] screenshot with text: " + text); }
}
