// Stand-in for the Unity engine: the Android Java bridge (the player's current activity, whose files folders are
// folders of the host's data folder) and WWW.EscapeURL.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// A Java object: the activity, or a java.io.File for a folder.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly string folder;

        internal AndroidJavaObject(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The activity's getFilesDir and getExternalFilesDir (the folder is made), a File's getAbsolutePath.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "getFilesDir":
                    return (T)(object)new AndroidJavaObject(Directory.CreateDirectory(Path.Combine(EngineHost.dataFolder, "files")).FullName);
                case "getExternalFilesDir":
                    return (T)(object)new AndroidJavaObject(Directory.CreateDirectory(Path.Combine(EngineHost.dataFolder, "external")).FullName);
                case "getAbsolutePath":
                    return (T)(object)folder;
            }
            throw new InvalidOperationException($"No Java method '{methodName}' here.");
        }

        /// <summary>
        /// UnityPlayer.currentActivity.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (fieldName != "currentActivity")
            {
                throw new InvalidOperationException($"No Java field '{fieldName}' here.");
            }
            return (T)(object)new AndroidJavaObject(null);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null)
        {
        }
    }

    public sealed class WWW
    {
        /// <summary>
        /// Percent-escapes for a URL, spaces as "+".
        /// </summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");
    }
}
