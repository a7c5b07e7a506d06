// Stand-in for the Unity engine: only the members the plug-in uses.
using System;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour
    {
        public string name { get; set; }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero => default;
    }

    public static class SystemInfo
    {
        // Null when the process was started with -nographics, as a dedicated server is; a test may set it.
        public static Rendering.GraphicsDeviceType graphicsDeviceType = Environment.GetCommandLineArgs().Contains("-nographics")
            ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.Vulkan;
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null, Vulkan }
}
