/*
 * Binds every option through Jotunn's BindConfig and exposes factors that the patches read. Most
 * options are synced from the server, but the fill key is set by each player. A change in the
 * station, ward or smelter sections reapplies that feature at once, and other options are read
 * when used. Each factor is 1 when its section is off, so callers can multiply without checking.
 */
using BepInEx.Configuration;
using Jotunn.Extensions;

namespace CyveRa;

public static class ModConfig
{
  public static ConfigEntry<bool> StationRangeEnabled;
  public static ConfigEntry<float> StationRangeMultiplier;

  public static ConfigEntry<bool> ComfortEnabled;
  public static ConfigEntry<float> ComfortRadius;

  public static ConfigEntry<bool> WardEnabled;
  public static ConfigEntry<float> WardRadiusMultiplier;

  public static ConfigEntry<bool> CapacityEnabled;
  public static ConfigEntry<float> OreMultiplier;
  public static ConfigEntry<float> FuelMultiplier;
  public static ConfigEntry<bool> FillEnabled;
  /// <summary>
  /// Fill may use a different key from this when SurtlingFlame's insert key is the same.
  /// </summary>
  public static ConfigEntry<FillModifier> FillKey;

  public static ConfigEntry<bool> NoToolWear;
  public static ConfigEntry<bool> SkipIdleRaids;
  public static ConfigEntry<float> IdleMinutes;

  /// <summary>
  /// Shared by the four multiplier options, which limits each to between 1 and 10.
  /// </summary>
  private static readonly AcceptableValueRange<float> Multiplier = new(1f, 10f);

  /// <summary>
  /// Must run before any patch reads these entries, because the fields stay null until then.
  /// </summary>
  public static void Bind(ConfigFile config)
  {
    StationRangeEnabled = config.BindConfig("Crafting stations", "Enabled", false,
      "Multiplies the build range of every crafting station (workbench, forge, stonecutter, " +
      "artisan table and others), including the range each extension adds.",
      synced: true, order: 1);
    StationRangeMultiplier = config.BindConfig("Crafting stations", "Range multiplier", 2f,
      "Build range multiplier. The workbench's vanilla range is 20 m. A station's range " +
      "also sets the area where enemies don't spawn.",
      synced: true, order: 0, acceptableValues: Multiplier);

    ComfortEnabled = config.BindConfig("Comfort", "Enabled", false,
      "Counts comfort pieces from further away when you rest.",
      synced: true, order: 1);
    // Has its own range of 10 to 100 m instead of the shared multiplier range.
    ComfortRadius = config.BindConfig("Comfort", "Radius", 20f,
      "Distance in metres within which comfort pieces count. Vanilla is 10.",
      synced: true, order: 0, acceptableValues: new AcceptableValueRange<float>(10f, 100f));

    WardEnabled = config.BindConfig("Ward", "Enabled", false,
      "Multiplies the radius a ward protects.",
      synced: true, order: 1);
    WardRadiusMultiplier = config.BindConfig("Ward", "Radius multiplier", 2f,
      "Ward radius multiplier. The vanilla radius is 32 m.",
      synced: true, order: 0, acceptableValues: Multiplier);

    CapacityEnabled = config.BindConfig("Smelters", "Enabled", false,
      "Multiplies how much ore and fuel the smelter, blast furnace, charcoal kiln, eitr refinery, " +
      "windmill, spinning wheel and hot tub hold.",
      synced: true, order: 2);
    OreMultiplier = config.BindConfig("Smelters", "Ore multiplier", 2f,
      "Multiplier for the items queued to be processed (ore, wood, barley, flax, sap).",
      synced: true, order: 1, acceptableValues: Multiplier);
    FuelMultiplier = config.BindConfig("Smelters", "Fuel multiplier", 2f,
      "Multiplier for the fuel held (coal, wood, soft tissue).",
      synced: true, order: 0, acceptableValues: Multiplier);

    FillEnabled = config.BindConfig("Fill", "Enabled", false,
      "Holding the fill key and pressing Use (E) on a fire, torch, brazier, smelter, kiln, windmill, " +
      "spinning wheel, eitr refinery, hot tub or oven fills it from your inventory in one go.",
      order: 1);
    // Client-only. Each player sets their own.
    FillKey = config.BindConfig("Fill", "Fill key", FillModifier.Shift,
      "The key held with Use (E) to fill. Each player sets their own.",
      synced: false, order: 0);

    NoToolWear = config.BindConfig("Build tools", "No wear", false,
      "The hammer, hoe and cultivator lose no durability when building, removing, repairing or " +
      "shaping the ground.",
      synced: true, order: 0);

    SkipIdleRaids = config.BindConfig("Raids", "Skip idle players", false,
      "Raids don't target a player who has been idle (no key, mouse or gamepad input) for the time " +
      "below. A raid that has already started carries on.",
      order: 1);
    // Stored in minutes, which IdleRaids converts to seconds. The range is 0.5 to 60.
    IdleMinutes = config.BindConfig("Raids", "Idle minutes", 2f,
      "Minutes without input before a player counts as idle.",
      order: 0, acceptableValues: new AcceptableValueRange<float>(0.5f, 60f));

    // Dispatches on the section name, so these names must match the ones bound above, or a change
    // stops being reapplied.
    config.SettingChanged += (_, e) =>
    {
      // Comfort, fill, tool wear and raid options aren't handled here, because their patches read
      // the values on each use.
      switch (e.ChangedSetting.Definition.Section)
      {
        case "Crafting stations":
          StationRange.ApplyAll();
          break;
        case "Ward":
          WardRadius.ApplyAll();
          break;
        case "Smelters":
          SmelterCapacity.ApplyAll();
          break;
      }
    };
  }

  /// <summary>
  /// For example, enabled with 3 gives 3, and disabled gives 1 whatever the multiplier is.
  /// </summary>
  public static float StationRangeFactor => StationRangeEnabled.Value ? StationRangeMultiplier.Value : 1f;
  public static float WardRadiusFactor => WardEnabled.Value ? WardRadiusMultiplier.Value : 1f;
  /// <summary>
  /// Ore and fuel share the one Smelters switch.
  /// </summary>
  public static float OreFactor => CapacityEnabled.Value ? OreMultiplier.Value : 1f;
  public static float FuelFactor => CapacityEnabled.Value ? FuelMultiplier.Value : 1f;
}
