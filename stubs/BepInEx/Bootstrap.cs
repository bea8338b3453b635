// Stand-in for BepInEx's chainloader, which finds the plug-ins and starts
// each on a GameObject of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx.Bootstrap;

public static class Chainloader
{
  public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();
  public static string ConfigPath { get; private set; }

  // Host: loads the plug-ins of the assemblies, dependencies first, each
  // with its settings file in configPath.
  public static void Start(string configPath, params Assembly[] assemblies)
  {
    ConfigPath = configPath;
    Directory.CreateDirectory(configPath);
    PluginInfos.Clear();

    List<Type> pending = assemblies.SelectMany(a => a.GetTypes())
      .Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && t.GetCustomAttribute<BepInPlugin>() != null)
      .ToList();
    while (pending.Count > 0)
    {
      Type ready = pending.FirstOrDefault(t => t.GetCustomAttributes<BepInDependency>()
        .All(d => PluginInfos.ContainsKey(d.DependencyGUID)));
      if (ready == null) break;

      pending.Remove(ready);
      BepInPlugin metadata = ready.GetCustomAttribute<BepInPlugin>();
      Log($"Loading [{metadata.Name} {metadata.Version}]");
      PluginInfo info = new() { Metadata = metadata };
      PluginInfos[metadata.GUID] = info;
      info.Instance = (BaseUnityPlugin)new GameObject(metadata.GUID).AddComponent(ready);
    }

    foreach (Type type in pending)
    {
      Log($"Skipping [{type.GetCustomAttribute<BepInPlugin>().Name}]: a dependency is missing");
    }
  }

  private static void Log(string text) => Console.WriteLine($"[Info   :   BepInEx] {text}");
}
