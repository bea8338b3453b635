/*
 * When enabled, replaces the rested effect's comfort search with one that uses the configured
 * radius.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CyveRa;

[HarmonyPatch(typeof(SE_Rested), nameof(SE_Rested.GetNearbyComfortPieces))]
public static class ComfortRadius
{
  private static bool Prefix(Vector3 point, ref List<Piece> __result)
  {
    if (!ModConfig.ComfortEnabled.Value) return true;

    // The game's shared list is reused, so it is cleared and refilled on each call.
    List<Piece> results = SE_Rested.s_tempPieces;
    results.Clear();
    Piece.GetAllComfortPiecesInRadius(point, ModConfig.ComfortRadius.Value, results);
    __result = results;
    return false;
  }
}
