/*
 * Once a second, the local client checks how long it has been since its last input. It writes the
 * idle flag into server-synced player data, but only when the flag changes. When the option is on,
 * the event system's player-data check then returns false for any player marked idle.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CyveRa;

// Raids don't target a player idle for a while. The client marks itself
// idle in the player data synced to the server, and the event system skips
// players so marked.
[HarmonyPatch]
public static class IdleRaids
{
  private const string IdleKey = "CyveRa_idle";
  private const float CheckInterval = 1f;

  private static float _nextCheck;
  private static System.DateTime _lastInput;
  private static float _lastInputTime;

  [HarmonyPostfix]
  [HarmonyPatch(typeof(Player), nameof(Player.Update))]
  private static void PlayerUpdate(Player __instance)
  {
    if (__instance != Player.m_localPlayer || Time.time < _nextCheck ||
      ZInput.instance == null || ZNet.instance == null) return;
    _nextCheck = Time.time + CheckInterval;

    // The input timer is a timestamp. Real time is noted whenever it changes, so idleness is
    // counted in unscaled seconds since the last input.
    System.DateTime last = ZInput.instance.GetLastInputTimer();
    if (last != _lastInput)
    {
      _lastInput = last;
      _lastInputTime = Time.realtimeSinceStartup;
    }

    // A setting of 2 minutes means 120 seconds without input. Turning the option off marks the
    // player active.
    bool idle = ModConfig.SkipIdleRaids.Value &&
      Time.realtimeSinceStartup - _lastInputTime >= ModConfig.IdleMinutes.Value * 60f;

    Dictionary<string, string> data = ZNet.instance.m_serverSyncedPlayerData;
    string value = idle ? "1" : "0";
    data.TryGetValue(IdleKey, out string prev);
    if (prev == value) return;

    data[IdleKey] = value;
    RandEventSystem.SetRandomEventsNeedsRefresh();
    // Going idle is always logged. Becoming active is logged only after the player was idle, not
    // for the first 0.
    if (idle || prev == "1") Jotunn.Logger.LogInfo(idle ?
      "Player is idle; raids won't target them." :
      "Player is active again.");
  }

  [HarmonyPostfix]
  [HarmonyPatch(typeof(RandEventSystem), nameof(RandEventSystem.RetrievePlayerEventData))]
  private static void RetrievePlayerEventData(Dictionary<string, string> playerData,
    ref bool __result)
  {
    if (ModConfig.SkipIdleRaids.Value && playerData.TryGetValue(IdleKey, out string value) &&
      value == "1") __result = false;
  }
}
