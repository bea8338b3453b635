/*
 * Declares a second plug-in that binds an enable flag and an insert key, and checks how Fill.Key
 * moves to avoid that key. The other plug-in's settings and version are changed at runtime, and
 * the cached lookup is cleared where Fill must read them again.
 */
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using Xunit;

namespace CyveRa.Tests;

// The other plug-in that Fill looks up, as a test declares it.
[BepInPlugin("SurtlingFlame", "SurtlingFlame", "0.1.2")]
public class SurtlingFlame : BaseUnityPlugin
{
  private void Awake()
  {
    Config.Bind("General", "Enabled", true);
    Config.Bind("General", "Insert key", "Shift");
  }
}

public class OtherPluginTests : Scene
{
  /// <summary>
  /// Passing this assembly makes the chainloader load SurtlingFlame beside the plug-in.
  /// </summary>
  public OtherPluginTests() : base(typeof(SurtlingFlame).Assembly)
  {
  }

  /// <summary>
  /// Writes a setting of the other plug-in through its own config file.
  /// </summary>
  private static void SetOther(string key, object value) => Chainloader.PluginInfos["SurtlingFlame"]
    .Instance.Config[new ConfigDefinition("General", key)].BoxedValue = value;

  [Fact]
  public void TheFillKeyMovesOffTheOtherPluginsInsertKey()
  {
    Assert.Equal(FillModifier.Ctrl, Fill.Key);
    // Reading the key twice still logs the clash message once, which the single regex match
    // confirms.
    Assert.Equal(FillModifier.Ctrl, Fill.Key);
    Assert.Single(Regex.Matches(Output.ToString(), @"with Shift\+E, so the fill key is Ctrl\."));

    Set("Fill", "Fill key", FillModifier.Ctrl);
    SetOther("Insert key", "Ctrl");
    // With both keys on Ctrl, the fill key moves to Alt.
    Assert.Equal(FillModifier.Alt, Fill.Key);

    SetOther("Enabled", false);
    // A disabled other plug-in causes no clash, so Ctrl holds.
    Assert.Equal(FillModifier.Ctrl, Fill.Key);

    SetOther("Enabled", true);
    Set("Fill", "Fill key", FillModifier.Shift);
    // A Shift fill key against a Ctrl insert key doesn't clash and is kept.
    Assert.Equal(FillModifier.Shift, Fill.Key);

    // Before 0.1.2 it always inserts with Shift.
    Chainloader.PluginInfos["SurtlingFlame"].Metadata = new BepInPlugin("SurtlingFlame", "SurtlingFlame", "0.1.1");
    // The version is read at lookup, so the cache is cleared for the older version to take effect.
    ForgetOtherPlugin();
    // Under the older version the Shift fill key clashes and moves to Ctrl.
    Assert.Equal(FillModifier.Ctrl, Fill.Key);
  }
}
