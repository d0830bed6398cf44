// Stand-in for java.io: File (a path) and the I/O exceptions the app catches.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public bool SetReadable(bool readable, bool ownerOnly) => System.IO.File.Exists(Path);
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class EOFException : IOException
    {
        public EOFException(string message) : base(message) { }
    }
}
