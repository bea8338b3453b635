// Stand-in for BepInEx, the mod loader: a plug-in's attributes, its base
// class with its settings file and log, and what the loader keeps of it.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin : Attribute
{
  public BepInPlugin(string GUID, string Name, string Version)
  {
    this.GUID = GUID;
    this.Name = Name;
    this.Version = new Version(Version);
  }

  public string GUID { get; }
  public string Name { get; }
  public Version Version { get; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class BepInDependency : Attribute
{
  public BepInDependency(string DependencyGUID)
  {
    this.DependencyGUID = DependencyGUID;
  }

  public string DependencyGUID { get; }
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
  protected BaseUnityPlugin()
  {
    BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
    Config = new ConfigFile(Path.Combine(Chainloader.ConfigPath, metadata.GUID + ".cfg"));
    Logger = new ManualLogSource(metadata.Name);
  }

  public ConfigFile Config { get; }
  protected ManualLogSource Logger { get; }
}

public class ManualLogSource
{
  private readonly string _source;

  public ManualLogSource(string source)
  {
    _source = source;
  }

  /// <summary>
  /// Prints straight to the console in this stub; a BepInEx log source instead hands each message
  /// to the registered log listeners.
  /// </summary>
  public void LogInfo(object data) => Console.WriteLine($"[Info   :{_source,10}] {data}");
}

public class PluginInfo
{
  public BaseUnityPlugin Instance;
  public BepInPlugin Metadata;
}
