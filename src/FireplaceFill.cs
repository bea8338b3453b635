/*
 * Handles filling through a fire's Interact. The prefix takes over when the fill key is held and
 * the fire can be filled, and otherwise vanilla runs.
 */
using HarmonyLib;
using UnityEngine;

namespace CyveRa;

[HarmonyPatch(typeof(Fireplace), nameof(Fireplace.Interact))]
public static class FireplaceFill
{
  public static bool CanFill(Fireplace fire)
  {
    return fire.m_canRefill && !fire.m_infiniteFuel && fire.m_fuelItem != null &&
      fire.m_nview && fire.m_nview.IsValid();
  }

  public static int Room(Fireplace fire)
  {
    // Held fuel is rounded up. With max 6 and 4.2 held, the room is 1.
    return (int)fire.m_maxFuel - Mathf.CeilToInt(fire.m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f));
  }

  // A hold isn't a fill.
  [HarmonyPriority(Priority.Low)]
  private static bool Prefix(Fireplace __instance, Humanoid user, bool hold,
    bool alt, ref bool __result, bool __runOriginal)
  {
    // If an earlier prefix skipped the original, this one steps aside too.
    if (!__runOriginal || !Fill.KeyHeld(alt) || user is not Player player ||
      !CanFill(__instance)) return true;

    // A hold or a denied player fills nothing, and vanilla doesn't run.
    __result = !hold && __instance.CanUseItems(player, true) &&
      Fill.FillFuel(player, __instance.m_nview, __instance.m_fuelItem, Room(__instance));
    return false;
  }
}
