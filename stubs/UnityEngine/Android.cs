// Stand-in for UnityEngine's AndroidJavaClass / AndroidJavaObject (engine not available here): the Java calls are printed,
// not run; `exists` on a java.io.File answers whether that file exists here.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string className;
        internal readonly object[] ctorArgs;

        public AndroidJavaObject(string className, params object[] args) : this(className, args, true) { }
        internal AndroidJavaObject(string className, object[] args, bool print)
        {
            this.className = className;
            ctorArgs = args ?? new object[0];
            if (print) Debug.Log("AndroidJavaObject: new " + className + "(" + Join(ctorArgs) + ")");
        }

        internal static string Join(object[] args) => string.Join(", ", (args ?? new object[0]).Select(a => a is AndroidJavaObject j ? j.ToString() : a?.ToString() ?? "null"));
        public override string ToString() => className + (ctorArgs.Length > 0 ? "(" + Join(ctorArgs) + ")" : "");

        public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject: " + this + "." + methodName + "(" + Join(args) + ")"); }
        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject: " + this + "." + methodName + "(" + Join(args) + ")");
            if (typeof(T) == typeof(bool) && className == "java.io.File" && methodName == "exists")
                return (T)(object)File.Exists(ctorArgs.Length > 0 ? ctorArgs[0] as string ?? "" : "");
            // A Java method that returns an object gives back this same wrapper, unlike Unity,
            // which wraps the object that the method returned.
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)this;
            return default(T);
        }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass: " + className + "." + methodName + "(" + Join(args) + ")");
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(className + "." + methodName, args, false);
            return default(T);
        }
        // Static fields read as their own qualified name (e.g. android.content.Intent.ACTION_SEND).
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string)) return (T)(object)(className + "." + fieldName);
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaClass(className + "." + fieldName);
            return default(T);
        }
        /// <summary>
        /// Disposing releases nothing here, where Unity frees the Java reference that the object
        /// holds.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, null, false) { }
    }
}
