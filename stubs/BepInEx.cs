// Stand-in for BepInEx 5, the plug-in loader: only the members the plug-in uses.
using System;
using System.IO;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Drops its arguments; BepInEx's attribute keeps them.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public Logging.ManualLogSource Logger { get; } = new Logging.ManualLogSource();
    }

    public static class Paths
    {
        // BepInEx/config under the game's folder (the working directory), made at start as in an install.
        public static string BepInExConfigPath { get; } = Directory.CreateDirectory(Path.Combine("BepInEx", "config")).FullName;
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource { }
}
