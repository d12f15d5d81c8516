// Stand-in for COM activation, which Mono lacks. Compiled into the program, this type takes
// precedence over the framework's Marshal: a class id resolves to the stand-in class of the
// program that carries it in its [Guid] attribute, and releasing a stand-in disposes it.
using System.Reflection;

namespace System.Runtime.InteropServices
{
    internal static class Marshal
    {
        public static Type GetTypeFromCLSID(Guid clsid)
        {
            foreach (Type t in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (t.IsClass && t.IsDefined(typeof(GuidAttribute), false) && t.GUID == clsid)
                    return t;
            }
            throw new COMException("Class not registered: " + clsid.ToString("B"));
        }

        public static int ReleaseComObject(object o)
        {
            IDisposable d = o as IDisposable;
            if (d != null)
                d.Dispose();
            return 0;
        }
    }
}
