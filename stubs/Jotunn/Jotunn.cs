// Stand-in for Jötunn, the modding library: its own plug-in, which others
// depend on, and its log.
using System;
using BepInEx;

namespace Jotunn;

[BepInPlugin(ModGuid, "Jotunn", "2.0.0")]
public class Main : BaseUnityPlugin
{
  public const string ModGuid = "com.jotunn.jotunn";
}

public static class Logger
{
  public static void LogInfo(object data) => Console.WriteLine($"[Info   :    Jotunn] {data}");
}
