/*
 * Plugin entry point that loads or creates the JSON settings, prepares the shared position map and
 * kick queue, and applies the assembly's Harmony patches. The patches read these static fields, so
 * Awake must finish before any of them run.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace ValheimAntiCheat
{
    [BepInPlugin(pluginGUID, pluginName, pluginVersion)]
    public class AntiCheat : BaseUnityPlugin
    {
        public const string pluginGUID = "com.valheimac.AntiCheat";
        public const string pluginName = "AntiCheat";
        public const string pluginVersion = "1.0.0";

        public static Harmony harmony;

        public static Configuration.Configuration config;
        /// <summary>
        /// Path.Combine keeps the '..' segment, so the file lands in the folder above the BepInEx
        /// config directory.
        /// </summary>
        public static string configPath = Path.Combine(Paths.BepInExConfigPath, "../AntiCheatConfig.json");
        public static ManualLogSource logger;

        /// <summary>
        /// Last accepted position per peer; Vector3.zero marks a peer whose position has not been
        /// recorded yet.
        /// </summary>
        public static Dictionary<ZNetPeer, Vector3> posMap;

        public static List<ZNetPeer> toKick = new List<ZNetPeer>();

        public void Awake()
        {
            if (File.Exists(configPath))
            {
                config = JsonConvert.DeserializeObject<Configuration.Configuration>(File.ReadAllText(configPath));
            }
            else
            {
                config = new Configuration.Configuration();
                config.Save();
            }

            logger = Logger;
            posMap = new Dictionary<ZNetPeer, Vector3>();
            toKick = new List<ZNetPeer>();

            harmony = new Harmony(pluginGUID);
            harmony.PatchAll(Assembly.GetExecutingAssembly());
        }
    }
}
