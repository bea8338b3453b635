using HarmonyLib;

namespace CyveRa;

// The same, with the player at the ore or fuel switch of a smelter or the
// fuel switch of an oven.
[HarmonyPatch(typeof(Switch), nameof(Switch.Interact))]
public static class SwitchFill
{
  // Any other switch falls through to vanilla.
  [HarmonyPriority(Priority.Low)]
  private static bool Prefix(Switch __instance, Humanoid character,
    bool hold, bool alt, ref bool __result, bool __runOriginal)
  {
    if (!__runOriginal || !Fill.KeyHeld(alt) || character is not Player player) return true;

    bool? result = TryFill(__instance, player, hold);
    if (result == null) return true;

    __result = result.Value;
    return false;
  }

  // Returns null when it doesn't handle the switch.
  private static bool? TryFill(Switch sw, Player player, bool hold)
  {
    Smelter smelter = sw.GetComponentInParent<Smelter>();
    bool ore = smelter != null && smelter.m_addOreSwitch == sw;
    if (smelter != null && smelter.m_nview.IsValid() &&
      (ore || (smelter.m_addWoodSwitch == sw && smelter.m_fuelItem != null)))
    {
      // A hold or a denied player fills nothing.
      if (hold || !smelter.CanUseItems(player, sw, true))
        return false;

      return ore ? Fill.FillOre(player, smelter) :
        Fill.FillFuel(player, smelter.m_nview, smelter.m_fuelItem,
          Fill.FuelRoom(smelter.m_maxFuel, smelter.GetFuel()));
    }

    CookingStation station = sw.GetComponentInParent<CookingStation>();
    if (station != null && station.m_addFuelSwitch == sw && station.m_useFuel &&
      station.m_fuelItem != null && station.m_nview.IsValid())
    {
      // As above.
      if (hold || !station.CanUseItems(player, sw, true))
        return false;

      return Fill.FillFuel(player, station.m_nview, station.m_fuelItem,
        Fill.FuelRoom(station.m_maxFuel, station.GetFuel()));
    }

    return null;
  }
}
