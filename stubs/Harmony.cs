// Stand-in for the one member of BepInEx's Harmony fork that Lib.Harmony lacks.
namespace HarmonyLib;

public static class HarmonyExtensions
{
  // Removes the patches of this instance.
  public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}
