/*
 * Checks that the plug-in starts, writes a config file whose keys match the config entry fields of
 * ModConfig one for one with their default values, and patches a set number of methods. Destroying
 * the plug-in's game object must then remove all of those patches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using Xunit;

namespace CyveRa.Tests;

public class LoadingTests : Scene
{
  /// <summary>
  /// Counts every patched method that has at least one patch owned by the plug-in's id, so patches
  /// from other owners are not counted.
  /// </summary>
  private static int PatchedMethods() => Harmony.GetAllPatchedMethods()
    .Count(method => Harmony.GetPatchInfo(method).Owners.Contains(Plugin.ModGuid));

  [Fact]
  public void LoadsWithEverySettingAndUnpatchesWhenDestroyed()
  {
    Assert.Contains("CyveRa 0.1.0 loaded.", Output.ToString());

    Dictionary<string, string> file = new();
    string section = null;
    // Parses the written file: a bracketed line sets the current section, and each "key = value"
    // line is stored under "section/key". For example, a "[Ward]" line then "Enabled = false"
    // gives the key "Ward/Enabled".
    foreach (string line in File.ReadAllLines(Path.Combine(ConfigPath, "CyveRa.cfg")))
    {
      if (line.StartsWith("[")) section = line.Trim('[', ']');
      else if (line.Contains(" = ")) file[section + "/" + line.Split(" = ")[0]] = line.Split(" = ")[1];
    }

    // GetValue(null) reads static fields; only fields whose type is a config entry are kept.
    ConfigEntryBase[] entries = typeof(ModConfig).GetFields()
      .Where(field => typeof(ConfigEntryBase).IsAssignableFrom(field.FieldType))
      .Select(field => (ConfigEntryBase)field.GetValue(null)).ToArray();
    Assert.Equal(14, entries.Length);
    // Equal counts on both sides mean the file holds no key beyond the fields, and no field lacks
    // a key.
    Assert.Equal(14, file.Count);
    foreach (ConfigEntryBase entry in entries)
    {
      // Formatting with the invariant culture makes a float default such as 1.5 compare as "1.5"
      // whatever the machine's locale.
      Assert.Equal(Convert.ToString(entry.DefaultValue, CultureInfo.InvariantCulture),
        file[entry.Definition.Section + "/" + entry.Definition.Key]);
    }

    Assert.Equal(15, PatchedMethods());
    UnityEngine.Object.Destroy(Chainloader.PluginInfos[Plugin.ModGuid].Instance.gameObject);
    // Zero here shows that destroying the game object unpatches all 15 methods.
    Assert.Equal(0, PatchedMethods());
  }
}
