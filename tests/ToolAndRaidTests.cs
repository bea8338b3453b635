/*
 * Drives Player frames by hand to test two settings. One is that placing with a build tool costs
 * no durability when "No wear" is on. The other is that raids skip a player idle for a set time,
 * judged on real time and checked once a second of game time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace CyveRa.Tests;

public class ToolAndRaidTests : Scene
{
  [Fact]
  public void BuildToolsWearOnlyWhenNoWearIsOff()
  {
    // A hammer is told apart from a club only by having a piece table.
    ItemDrop.ItemData hammer = new() { m_shared = { m_buildPieces = new PieceTable() } };
    ItemDrop.ItemData club = new();
    Player.m_rightItem = hammer;

    Set("Build tools", "No wear", true);
    Player.UpdatePlacement(true, 0.1f);
    Assert.Equal(100f, hammer.m_durability);

    Player.m_rightItem = club;
    Player.UpdatePlacement(true, 0.1f);
    // The club is not a build tool, so it wears from 100 to 99 even with the setting on.
    Assert.Equal(99f, club.m_durability);

    Set("Build tools", "No wear", false);
    Player.m_rightItem = hammer;
    Player.UpdatePlacement(true, 0.1f);
    Assert.Equal(99f, hammer.m_durability);
  }

  [Fact]
  public void RaidsSkipAPlayerIdleForTheSetTime()
  {
    Dictionary<string, string> data = ZNet.instance.m_serverSyncedPlayerData;
    RandEventSystem events = new();
    // Sets game time and real time before each update, so idle checks can be placed exactly.
    void Frame(float time, float realtime)
    {
      Time.time = time;
      Time.realtimeSinceStartup = realtime;
      Player.Update();
    }

    Set("Raids", "Skip idle players", true);
    ZInput.Press(KeyCode.LeftAlt);
    Frame(1000f, 0f);
    Frame(1001f, 119f);
    // At real time 119 the player still counts as active.
    Assert.True(events.RetrievePlayerEventData(data));

    Frame(1002f, 120f);
    // At real time 120 the player is idle, and raid data retrieval fails.
    Assert.False(events.RetrievePlayerEventData(data));
    Assert.Contains("Player is idle; raids won't target them.", Output.ToString());

    // Checked once a second of game time.
    ZInput.Press(KeyCode.LeftAlt, false);
    Frame(1002.5f, 121f);
    // Only half a second of game time has passed since the last check, so the key release is not
    // yet seen.
    Assert.False(events.RetrievePlayerEventData(data));
    Frame(1003f, 121f);
    Assert.True(events.RetrievePlayerEventData(data));
    Assert.Contains("Player is active again.", Output.ToString());

    Set("Raids", "Skip idle players", false);
    Frame(1004f, 1000f);
    data["CyveRa_idle"] = "1";
    // With the setting off, even an idle flag written into the data does not block raids.
    Assert.True(events.RetrievePlayerEventData(data));
  }
}
