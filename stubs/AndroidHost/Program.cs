// The host's part: launches Peltabex.Droid.MainActivity on the Android stand-in and hands it the typed lines.
// Usage: AndroidHost [--data DIR]   (DIR: the app's private folder, default ~/.local/share/peltabex)
using System;
using System.IO;

static class Program
{
    static int Main(string[] args)
    {
        var i = Array.IndexOf(args, "--data");
        if (i >= 0 && i + 1 < args.Length)
            AndroidStandIn.Host.DataDirectory = Path.GetFullPath(args[i + 1]);
        Directory.CreateDirectory(AndroidStandIn.Host.DataDirectory);
        // MainActivity logs to LocalApplicationData, which follows XDG_DATA_HOME; on Android it is the app's own folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", AndroidStandIn.Host.DataDirectory);
        return AndroidStandIn.Phone.Run(typeof(Peltabex.Droid.MainActivity), Console.In);
    }
}
