// The host's part: the mod loader loads the plug-ins, with their settings in
// BepInEx/config under this folder; then CyveRa's object is destroyed, which
// unloads it.
using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;

Chainloader.Start(Path.Combine("BepInEx", "config"),
  typeof(Jotunn.Main).Assembly, typeof(CyveRa.Plugin).Assembly);

foreach (PluginInfo info in Chainloader.PluginInfos.Values)
{
  Console.WriteLine($"Loaded {info.Metadata.Name} {info.Metadata.Version}");
}

UnityEngine.Object.Destroy(Chainloader.PluginInfos[CyveRa.Plugin.ModGuid].Instance.gameObject);
