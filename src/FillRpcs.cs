/*
 * Registers the fill RPC handlers on fires, smelters and ovens as they wake. Each handler acts
 * only on the owner. It caps the count to the piece's capacity, adds as much as there is room for,
 * and drops the remainder as item stacks above the piece.
 */
using HarmonyLib;
using UnityEngine;

namespace CyveRa;

// Add what the client sends, on its owner, capped to what's still missing.
// What doesn't fit by then is dropped. It never goes missing.
[HarmonyPatch]
public static class FillRpcs
{
  [HarmonyPostfix]
  [HarmonyPatch(typeof(Fireplace), "Awake")]
  private static void FireplaceAwake(Fireplace __instance)
  {
    // Uses the same test as the client, so a fire the client won't fill gets no handler.
    if (!FireplaceFill.CanFill(__instance)) return;

    __instance.m_nview.Register<int>(Fill.RpcFuel,
      delegate(long sender, int count)
      {
        if (!__instance.m_nview.IsOwner()) return;

        // A client never sends more than the fire holds.
        count = Mathf.Min(count, (int)__instance.m_maxFuel);
        // Clamped at 0, so a fire holding more than its max has negative room, takes nothing and
        // drops the whole count.
        int take = Mathf.Clamp(FireplaceFill.Room(__instance), 0, count);
        if (take > 0) __instance.AddFuel(take);

        // For example, with room 3 and a count of 5, it adds 3 and drops 2 fuel items.
        Fill.Drop(__instance.m_fuelItem.gameObject, __instance.transform, count - take);
      });
  }

  [HarmonyPostfix]
  [HarmonyPatch(typeof(Smelter), "Awake")]
  private static void SmelterAwake(Smelter __instance)
  {
    if (!__instance.m_nview || !__instance.m_nview.IsValid()) return;

    // A smelter without a fuel item gets only the ore handler.
    if (__instance.m_fuelItem != null)
    {
      __instance.m_nview.Register<int>(Fill.RpcFuel,
        delegate(long sender, int count)
        {
          if (!__instance.m_nview.IsOwner()) return;

          // A client never sends more than the smelter holds.
          count = Mathf.Min(count, __instance.m_maxFuel);
          // Fuel can be fractional, and the room is floored. With max 20 and 17.5 held, it takes
          // at most 2.
          float fuel = __instance.GetFuel();
          int take = Mathf.Clamp(Fill.FuelRoom(__instance.m_maxFuel, fuel), 0, count);

          if (take > 0)
          {
            __instance.SetFuel(fuel + take);
            __instance.m_fuelAddedEffects.Create(__instance.transform.position,
              __instance.transform.rotation, __instance.transform);
          }

          Fill.Drop(__instance.m_fuelItem.gameObject, __instance.transform, count - take);
        });
    }

    __instance.m_nview.Register<string, int, bool>(Fill.RpcOre,
      delegate(long sender, string prefab, int count, bool cheated)
      {
        // A disallowed prefab returns before any drop, so nothing is spawned for it.
        if (!__instance.m_nview.IsOwner() || !__instance.IsItemAllowed(prefab)) return;

        // A client never sends more than the queue holds, nor what it can't take.
        count = Mathf.Min(count, __instance.m_maxOre);
        int take = Mathf.Clamp(__instance.m_maxOre - __instance.GetQueueSize(), 0, count);

        // QueueOre is called once for each item taken.
        for (int i = 0; i < take; i++) __instance.QueueOre(prefab, cheated);
        if (take > 0) __instance.m_oreAddedEffects.Create(__instance.transform.position,
          __instance.transform.rotation);

        // The prefab is found by name for the drop. If the lookup gives null, Drop spawns nothing.
        Fill.Drop(ObjectDB.instance.GetItemPrefab(prefab), __instance.transform, count - take);
      });
  }

  [HarmonyPostfix]
  [HarmonyPatch(typeof(CookingStation), "Awake")]
  private static void OvenAwake(CookingStation __instance)
  {
    // An oven that doesn't burn fuel gets no handler, which matches the client's checks.
    if (!__instance.m_nview || !__instance.m_nview.IsValid() ||
      !__instance.m_useFuel || __instance.m_fuelItem == null) return;

    __instance.m_nview.Register<int>(Fill.RpcFuel,
      delegate(long sender, int count)
      {
        if (!__instance.m_nview.IsOwner()) return;

        // A client never sends more than the oven holds.
        count = Mathf.Min(count, __instance.m_maxFuel);
        float fuel = __instance.GetFuel();
        int take = Mathf.Clamp(Fill.FuelRoom(__instance.m_maxFuel, fuel), 0, count);

        if (take > 0)
        {
          __instance.SetFuel(fuel + take);
          __instance.m_fuelAddedEffects.Create(__instance.transform.position,
            __instance.transform.rotation, __instance.transform);
        }

        Fill.Drop(__instance.m_fuelItem.gameObject, __instance.transform, count - take);
      });
  }
}
