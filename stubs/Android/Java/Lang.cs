// Stand-in for java.lang (Mono.Android's Java.Lang): the peer base object every Android type derives from,
// Class (span queries by type), CharSequence and Throwable.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class : Object
    {
        internal readonly Type Type;
        Class(Type type) { Type = type; }
        public static Class FromType(Type type) => new Class(type);
    }

    public interface ICharSequence
    {
        int Length();
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
}
