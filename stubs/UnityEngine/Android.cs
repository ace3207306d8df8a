// Stand-in for the Unity engine's Android JNI bridge (AndroidJNI, AndroidJavaObject): no Java here; calls are
// logged and answered with plausible values; only the members the game calls.
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) { return new IntPtr(1); }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return new IntPtr(1); }
        /// <summary>Answers 21 (Android 5.0), read by the game as Build.VERSION.SDK_INT.</summary>
        public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { return 21; }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        /// <summary>Logs the call and does nothing else.</summary>
        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }

        public void Dispose() { }
    }
}
