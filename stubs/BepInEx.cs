// Stand-in for BepInEx 6 (IL2CPP), the plug-in loader: only the members OldLoop uses.
using System;
using System.IO;
using System.Reflection;

namespace BepInEx
{
    /// <summary>
    /// This stub keeps only the name; BepInEx's attribute also stores the GUID and version.
    /// </summary>
    public class BepInPlugin : Attribute
    {
        public string Name { get; }

        public BepInPlugin(string guid, string name, string version) => Name = name;
    }

    public class BepInProcess : Attribute
    {
        public BepInProcess(string processName) { }
    }

    public static class Paths
    {
        public static string ConfigPath { get; set; } = Path.Combine(Environment.CurrentDirectory, "BepInEx", "config");
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string sourceName)
    {
        public void LogDebug(object data) => Write("Debug", data);
        public void LogWarning(object data) => Write("Warning", data);
        public void LogError(object data) => Write("Error", data);

        private void Write(string level, object data) => Console.WriteLine($"[{level}: {sourceName}] {data}");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        public BepInEx.Logging.ManualLogSource Log { get; }

        protected BasePlugin() => Log = new(GetType().GetCustomAttribute<BepInPlugin>().Name);

        public abstract void Load();
    }
}
