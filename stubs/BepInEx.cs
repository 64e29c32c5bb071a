// Stand-in for BepInEx: the plug-in attribute and base class, a console logger, and the
// Chainloader that loads plug-ins from a DLL and enables them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        protected BaseUnityPlugin() => Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public readonly string SourceName;
        public ManualLogSource(string sourceName) => SourceName = sourceName;
        public void LogError(object data) => Console.Error.WriteLine($"[Error:{SourceName}] {data}");
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>Creates every plug-in class in the DLL, whatever its access, then calls its OnEnable.</summary>
        public static List<BaseUnityPlugin> LoadPlugins(string dllPath)
        {
            var plugins = Assembly.LoadFrom(dllPath).GetTypes()
                .Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null)
                .Select(t => (BaseUnityPlugin)Activator.CreateInstance(t, nonPublic: true)).ToList();
            foreach (var plugin in plugins)
            {
                plugin.GetType().GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(plugin, null);
            }
            return plugins;
        }
    }
}
