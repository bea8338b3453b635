/*
 * Undoes durability loss on the right-hand build tool during placement updates: the prefix records
 * its durability, and the finalizer puts it back.
 */
using HarmonyLib;

namespace CyveRa;

[HarmonyPatch(typeof(Player), nameof(Player.UpdatePlacement))]
public static class BuildToolWear
{
  private static void Prefix(Player __instance,
    out (ItemDrop.ItemData item, float durability) __state)
  {
    ItemDrop.ItemData item = __instance.GetRightItem();
    __state = ModConfig.NoToolWear.Value && item != null &&
      item.m_shared.m_buildPieces != null ?
        (item, item.m_durability) : (null, 0f);
  }

  /// <summary>
  /// A finalizer runs even if the original throws, so the restore still happens, and it only ever
  /// raises durability back.
  /// </summary>
  private static void Finalizer((ItemDrop.ItemData item, float durability) __state)
  {
    if (__state.item != null && __state.item.m_durability < __state.durability)
    {
      __state.item.m_durability = __state.durability;
    }
  }
}
