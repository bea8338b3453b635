/*
 * Appends a fill hint to the hover text of fires, smelter ore and fuel switches, and oven fuel
 * switches. It does so only when filling is on, the piece has room and the text isn't empty. The
 * line is localized once and cached, and it is built again when the key or the language changes.
 */
using HarmonyLib;

namespace CyveRa;

// The hover text names the fill key on the pieces it works on, where there
// is room. Nothing else.
[HarmonyPatch]
public static class FillHover
{
  private static string _line;
  private static FillModifier _lineKey;

  /// <summary>
  /// A language change clears the cache, so Line localizes the text again on its next use.
  /// </summary>
  static FillHover()
  {
    Localization.OnLanguageChange += delegate { _line = null; };
  }

  private static string Line()
  {
    FillModifier key = Fill.Key;
    // Fill.Key can change with the config or with SurtlingFlame's key, so it is compared on every
    // call.
    if (_line == null || key != _lineKey)
    {
      _lineKey = key;
      _line = Localization.instance.Localize(
        $"\n[<color=yellow><b>{Fill.KeyLabel()} + $KEY_Use</b></color>] Fill");
    }

    return _line;
  }

  private static void Append(ref string hover, bool hasRoom)
  {
    if (ModConfig.FillEnabled.Value && hasRoom && !string.IsNullOrEmpty(hover)) hover += Line();
  }

  /// <summary>
  /// A low priority runs this postfix after most others, so the line goes on the end of their text.
  /// </summary>
  [HarmonyPostfix]
  [HarmonyPriority(Priority.Low)]
  [HarmonyPatch(typeof(Fireplace), nameof(Fireplace.GetHoverText))]
  private static void FireplaceHover(Fireplace __instance, ref string __result)
  {
    if (FireplaceFill.CanFill(__instance))
      Append(ref __result, FireplaceFill.Room(__instance) > 0);
  }

  [HarmonyPostfix]
  [HarmonyPriority(Priority.Low)]
  [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnHoverAddOre))]
  private static void SmelterOre(Smelter __instance, ref string __result)
  {
    Append(ref __result, __instance.m_nview.IsValid() &&
      __instance.GetQueueSize() < __instance.m_maxOre);
  }

  [HarmonyPostfix]
  [HarmonyPriority(Priority.Low)]
  [HarmonyPatch(typeof(Smelter), nameof(Smelter.OnHoverAddFuel))]
  private static void SmelterFuel(Smelter __instance, ref string __result)
  {
    Append(ref __result, __instance.m_nview.IsValid() &&
      Fill.FuelRoom(__instance.m_maxFuel, __instance.GetFuel()) > 0);
  }

  [HarmonyPostfix]
  [HarmonyPriority(Priority.Low)]
  [HarmonyPatch(typeof(CookingStation), nameof(CookingStation.OnHoverFuelSwitch))]
  private static void Oven(CookingStation __instance, ref string __result)
  {
    // An oven that doesn't burn fuel gets no hint.
    Append(ref __result, __instance.m_nview.IsValid() && __instance.m_useFuel &&
      Fill.FuelRoom(__instance.m_maxFuel, __instance.GetFuel()) > 0);
  }
}
