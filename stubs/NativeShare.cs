// Stand-in for the phone's share sheet: prints what would be shared.
using System;
using System.IO;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        string file = File.Exists(filePath) ? "exists, " + new FileInfo(filePath).Length + " bytes" : "missing";
        Console.WriteLine("[share] text \"" + body + "\" file " + filePath + " (" + file + ") url \"" + url + "\" subject \"" + subject + "\" type " + mimeType);
    }
}
