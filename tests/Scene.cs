/*
 * Gives every test class a fresh game. The constructor captures console output, clears static
 * state, starts the chainloader with a new config folder, and sets up a local player with network
 * and input instances. Helpers then build pieces, switches and item prefabs, and change settings
 * through the plug-in's config. Tests run one at a time because the chainloader, console and game
 * singletons are static and shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using CyveRa;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyveRa.Tests;

// Each test starts the game anew: the plug-in loaded by the stand-in
// chainloader, as the example does, with its settings in a new folder, and
// a local player. Dispose unloads the plug-in.
public abstract class Scene : IDisposable
{
  /// <summary>
  /// A new GUID per test keeps each config folder apart, so no test reads another's file.
  /// </summary>
  protected readonly string ConfigPath = Path.Combine(Path.GetTempPath(), "CyveRa-" + Guid.NewGuid());
  protected readonly StringWriter Output = new();
  protected readonly ConfigFile Config;
  protected readonly Player Player;

  protected Scene(params Assembly[] others)
  {
    // Set before the chainloader starts, so load messages such as the version line land in Output.
    Console.SetOut(Output);
    // This list is static, so it is emptied to drop items from an earlier test.
    ItemDrop.s_created.Clear();
    // Cleared before loading, so Fill does not keep a lookup from the previous test.
    ForgetOtherPlugin();

    Chainloader.Start(ConfigPath, new[] { typeof(Jotunn.Main).Assembly, typeof(Plugin).Assembly }
      .Concat(others).ToArray());
    // The config file that Set writes to.
    Config = Chainloader.PluginInfos[Plugin.ModGuid].Instance.Config;

    Player = new GameObject("Player").AddComponent<Player>();
    Player.m_localPlayer = Player;
    ZNet.instance = new ZNet();
    ZInput.instance = new ZInput();
  }

  public void Dispose()
  {
    // Removing the plug-in's game object unpatches it; the temp folder is then deleted with its
    // contents.
    UnityEngine.Object.Destroy(Chainloader.PluginInfos[Plugin.ModGuid].Instance.gameObject);
    Directory.Delete(ConfigPath, true);
  }

  // Fill looks the other plug-in up once a game; each test is a new game.
  protected static void ForgetOtherPlugin()
  {
    foreach (FieldInfo field in typeof(Fill).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
    {
      // Each static non-public field of Fill whose name starts with "_" is set to null, except
      // _surtlingKeyStale, which is set to true. The next read of Fill.Key must then look the
      // other plug-in up again.
      if (field.Name.StartsWith("_")) field.SetValue(null, field.Name == "_surtlingKeyStale" ? true : null);
    }
  }

  protected void Set(string section, string key, object value)
  {
    Config[new ConfigDefinition(section, key)].BoxedValue = value;
  }

  // A piece with its net view, set up before it wakes.
  protected static T Piece<T>(Action<T> setup) where T : Component
  {
    GameObject go = new(typeof(T).Name);
    // The object stays inactive while the net view and piece are added and set up. The piece's
    // Awake therefore runs only at SetActive(true), with setup already applied.
    go.SetActive(false);
    go.AddComponent<ZNetView>();
    T piece = go.AddComponent<T>();
    setup(piece);
    go.SetActive(true);
    return piece;
  }

  protected static Switch SwitchOn(Component owner)
  {
    GameObject go = new("Switch");
    // The switch is parented under the owner's transform.
    go.transform.parent = owner.transform;
    return go.AddComponent<Switch>();
  }

  protected static ItemDrop Prefab(string name, int maxStack)
  {
    GameObject go = new(name);
    ItemDrop drop = go.AddComponent<ItemDrop>();
    // For example, "Coal" gives "$item_coal"; Held counts items by this name.
    drop.m_itemData.m_shared.m_name = "$item_" + name.ToLowerInvariant();
    drop.m_itemData.m_shared.m_maxStackSize = maxStack;
    drop.m_itemData.m_dropPrefab = go;
    // Registered in the object database so code that looks items up there can find the prefab.
    ObjectDB.instance.m_items.Add(go);
    return drop;
  }

  protected ItemDrop.ItemData Give(ItemDrop prefab, int stack)
  {
    // A clone, so changing its stack leaves the prefab's item data unchanged.
    ItemDrop.ItemData item = prefab.m_itemData.Clone();
    item.m_stack = stack;
    Player.GetInventory().AddItem(item);
    return item;
  }

  protected int Held(ItemDrop prefab) => Player.GetInventory().CountItems(prefab.m_itemData.m_shared.m_name);
}

internal static class SceneExtensions
{
  /// <summary>
  /// Applies the change and returns the same object, so setup can be chained inline, as TuningTests
  /// does with a marker.
  /// </summary>
  public static T With<T>(this T piece, Action<T> change)
  {
    change(piece);
    return piece;
  }
}
