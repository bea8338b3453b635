/*
 * Checks that the multiplier settings scale crafting station range, comfort radius, ward radius
 * and smelter capacity. Each value is always computed from the piece's first values, both on
 * creation and when a setting changes later on live pieces, including after a reload of the config
 * file.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace CyveRa.Tests;

public class TuningTests : Scene
{
  /// <summary>
  /// A station with its build range left at 20 and extra range per level at 4.
  /// </summary>
  private static CraftingStation Station() => Piece<CraftingStation>(s => s.m_extraRangePerLevel = 4f);

  private static PrivateArea Ward() =>
    Piece<PrivateArea>(w => w.m_areaMarker = new GameObject("Marker").AddComponent<CircleProjector>());

  [Fact]
  public void StationRangeGrowsAndAGhostOnlyDrawsItsMarker()
  {
    Set("Crafting stations", "Enabled", true);
    CraftingStation station = Station();
    // A multiplier of 2 doubles both values: 20 becomes 40 and 4 becomes 8.
    Assert.Equal((40f, 8f), (station.m_rangeBuild, station.m_extraRangePerLevel));

    // Pieces made with net init disabled act as ghosts: their range stays 20, but their marker is
    // drawn at 40.
    ZNetView.m_forceDisableInit = true;
    CraftingStation ghost = Piece<CraftingStation>(s =>
      s.m_areaMarker = new GameObject("Marker").With(m => m.AddComponent<CircleProjector>()));
    ZNetView.m_forceDisableInit = false;
    Assert.Equal(20f, ghost.m_rangeBuild);
    Assert.Equal(40f, ghost.m_areaMarker.GetComponent<CircleProjector>().m_radius);

    Set("Crafting stations", "Enabled", false);
    // Turning the setting off restores the first values, not the values halved.
    Assert.Equal((20f, 4f), (station.m_rangeBuild, station.m_extraRangePerLevel));
  }

  [Fact]
  public void ComfortCountsWithinTheRadiusSetting()
  {
    // The three comfort pieces lie 5, 15 and 25 units from the point.
    foreach (float x in new[] { 5f, 15f, 25f })
    {
      Piece piece = new GameObject("Bed").AddComponent<Piece>();
      piece.m_comfort = 1;
      piece.transform.position = new Vector3(1000f + x, 0f, 0f);
    }

    Vector3 point = new(1000f, 0f, 0f);
    // With the setting off, only the piece at 5 counts.
    Assert.Single(SE_Rested.GetNearbyComfortPieces(point));
    Set("Comfort", "Enabled", true);
    // With the setting on, the piece at 15 also counts, but the one at 25 does not.
    Assert.Equal(2, SE_Rested.GetNearbyComfortPieces(point).Count);
  }

  [Fact]
  public void WardRadiusAndItsMarkerGrow()
  {
    Set("Ward", "Enabled", true);
    PrivateArea ward = Ward();
    // The ward and its marker get the same radius.
    Assert.Equal((64f, 64f), (ward.m_radius, ward.m_areaMarker.m_radius));
  }

  [Fact]
  public void SmelterCapacityIsRoundedFromItsFirstValues()
  {
    Set("Smelters", "Enabled", true);
    Set("Smelters", "Ore multiplier", 1.33f);
    Set("Smelters", "Fuel multiplier", 1.33f);
    Smelter smelter = Piece<Smelter>(s => { });
    // From first values of 10 ore and 20 fuel, 1.33 gives 13.3, rounded to 13, and 26.6, rounded
    // to 27.
    Assert.Equal((13, 27), (smelter.m_maxOre, smelter.m_maxFuel));
  }

  [Fact]
  public void SettingChangesReachLivePiecesFromTheirFirstValues()
  {
    CraftingStation station = Station();
    PrivateArea ward = Ward();
    Smelter smelter = Piece<Smelter>(s => { });

    Set("Crafting stations", "Enabled", true);
    Set("Crafting stations", "Range multiplier", 3f);
    Set("Ward", "Enabled", true);
    Set("Smelters", "Enabled", true);
    Set("Smelters", "Fuel multiplier", 3f);
    // The range multiplier of 3 gives 20 × 3 = 60 and 4 × 3 = 12.
    Assert.Equal((60f, 12f), (station.m_rangeBuild, station.m_extraRangePerLevel));
    // The station's extension timer is also set, to 2.
    Assert.Equal(2f, station.m_updateExtensionTimer);
    Assert.Equal((64f, 64f), (ward.m_radius, ward.m_areaMarker.m_radius));
    // The ore multiplier stays at 2 (10 × 2 = 20), while fuel goes to 20 × 3 = 60.
    Assert.Equal((20, 60), (smelter.m_maxOre, smelter.m_maxFuel));

    // The file edited and reloaded; 20 is held to 10.
    string path = Path.Combine(ConfigPath, "CyveRa.cfg");
    File.WriteAllText(path, File.ReadAllText(path).Replace("Radius multiplier = 2", "Radius multiplier = 20"));
    Config.Reload();
    Assert.Equal(10f, ModConfig.WardRadiusMultiplier.Value);
    // The first radius is 64 / 2 = 32, and 32 × 10 gives 320.
    Assert.Equal((320f, 320f), (ward.m_radius, ward.m_areaMarker.m_radius));
  }
}
