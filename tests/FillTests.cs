/*
 * Checks the fill feature: with the fill key, using a fireplace, a smelter's ore or fuel switch,
 * or an oven's fuel switch moves as much of the player's matching items as fits, where the game's
 * own use moves one. Each test builds pieces through the Scene base class, gives the player
 * stacks, then interacts or invokes the owner's RPCs directly. It then checks fuel, queue size,
 * held counts, spawned drops and printed messages. The constructor switches the feature on for
 * every test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace CyveRa.Tests;

public class FillTests : Scene
{
  private readonly ItemDrop _wood = Prefab("Wood", 50);
  private readonly ItemDrop _coal = Prefab("Coal", 50);
  private readonly ItemDrop _copper = Prefab("CopperOre", 5);
  private readonly ItemDrop _tin = Prefab("TinOre", 5);

  public FillTests()
  {
    Set("Fill", "Enabled", true);
  }

  /// <summary>
  /// A fireplace that burns Wood and already holds the given fuel; its cap is Fireplace's default
  /// of 10.
  /// </summary>
  private Fireplace Fire(float fuel) => Piece<Fireplace>(f => f.m_fuelItem = _wood).With(f => f.AddFuel(fuel));

  /// <summary>
  /// A smelter that burns Coal, has both switches and allows copper and tin ore, so its limits are
  /// the defaults of 10 ore and 20 fuel.
  /// </summary>
  private Smelter Smelter() => Piece<Smelter>(s =>
  {
    s.m_fuelItem = _coal;
    s.m_addOreSwitch = SwitchOn(s);
    s.m_addWoodSwitch = SwitchOn(s);
    s.m_conversion.Add(new Smelter.ItemConversion { m_from = _copper });
    s.m_conversion.Add(new Smelter.ItemConversion { m_from = _tin });
  });

  /// <summary>
  /// An oven that burns Wood, up to its default of 10 fuel.
  /// </summary>
  private CookingStation Oven() => Piece<CookingStation>(o =>
  {
    o.m_useFuel = true;
    o.m_fuelItem = _wood;
    o.m_addFuelSwitch = SwitchOn(o);
  });

  /// <summary>
  /// Adds up the stack sizes of the drops in ItemDrop.s_created whose item name matches the
  /// prefab's.
  /// </summary>
  private int Dropped(ItemDrop prefab) => ItemDrop.s_created
    .Where(d => d.m_itemData.m_shared.m_name == prefab.m_itemData.m_shared.m_name).Sum(d => d.m_itemData.m_stack);

  [Fact]
  public void FillsAFireWithAllTheFuelThatFits()
  {
    // Room is 10 - 2.5 = 7.5, so 7 whole wood go in, taken across both stacks: 12 - 7 leaves 5,
    // and the fire ends at 9.5.
    Fireplace fire = Fire(2.5f);
    Give(_wood, 4);
    Give(_wood, 8);

    Assert.True(fire.Interact(Player, false, true));
    Assert.Equal(9.5f, fire.m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f));
    Assert.Equal(5, Held(_wood));
    Assert.Contains("$msg_added $item_wood x7", Output.ToString());
  }

  [Fact]
  public void AFireFillsNothingWhenHeldFullEndlessOrWithoutFuel()
  {
    Give(_wood, 5);
    Assert.False(Fire(0f).Interact(Player, true, true));
    Assert.False(Fire(10f).Interact(Player, false, true));
    Assert.Equal(5, Held(_wood));

    // The game's own use takes one: with infinite fuel, and without the key.
    Assert.True(Fire(0f).With(f => f.m_infiniteFuel = true).Interact(Player, false, true));
    Assert.True(Fire(0f).Interact(Player, false, false));
    Assert.Equal(3, Held(_wood));

    Player.GetInventory().RemoveItem(_wood.m_itemData.m_shared.m_name, 3);
    // With no wood left, even the fill key does nothing.
    Assert.False(Fire(0f).Interact(Player, false, true));
  }

  [Fact]
  public void TheOreSwitchQueuesEveryAllowedStackUpToTheRoom()
  {
    Smelter smelter = Smelter();
    Give(_copper, 5);
    Give(_copper, 1);
    Give(_copper, 3).m_dropPrefab = _wood.gameObject;
    Give(_tin, 5);

    // Room is 10: copper fills 6 from its 5 and 1 stacks, then tin adds 4. The three-ore stack
    // whose drop prefab is Wood is passed over, so 3 copper and 1 tin stay.
    Assert.True(smelter.m_addOreSwitch.Interact(Player, false, true));
    Assert.Equal(10, smelter.GetQueueSize());
    Assert.Equal(3, Held(_copper));
    Assert.Equal(1, Held(_tin));
    Assert.Contains("$msg_added $item_copperore x6, $msg_added $item_tinore x4", Output.ToString());
  }

  [Fact]
  public void FuelSwitchesFillWholeUnitsAndOtherSwitchesFallThrough()
  {
    Smelter smelter = Smelter();
    smelter.SetFuel(0.5f);
    CookingStation oven = Oven();
    oven.SetFuel(2.5f);
    Give(_coal, 30);
    Give(_wood, 30);

    // Smelter: 20 - 0.5 leaves room for 19 whole coal, and 30 - 19 = 11 stay. Oven: 10 - 2.5
    // leaves room for 7 wood, and 30 - 7 = 23 stay.
    Assert.True(smelter.m_addWoodSwitch.Interact(Player, false, true));
    Assert.True(oven.m_addFuelSwitch.Interact(Player, false, true));
    Assert.Equal(19.5f, smelter.GetFuel());
    Assert.Equal(11, Held(_coal));
    Assert.Equal(9.5f, oven.GetFuel());
    Assert.Equal(23, Held(_wood));

    // A switch that belongs to neither piece keeps the result of its own m_onUse.
    Switch other = new GameObject("Door").AddComponent<Switch>();
    other.m_onUse = (sw, user) => true;
    Assert.True(other.Interact(Player, false, true));
  }

  [Fact]
  public void TheOwnerAddsWhatFitsAndDropsTheRestInStacks()
  {
    Fireplace fire = Fire(7f);
    Smelter smelter = Smelter();
    for (int i = 0; i < 5; i++) smelter.QueueOre("CopperOre", false);
    smelter.SetFuel(15f);
    CookingStation oven = Oven();
    oven.SetFuel(8f);

    // Fire 7 + 5 overflows by 2; ore 5 + 2 fits, then 7 + 10 overflows by 7; coal 15 + 10
    // overflows by 5; oven 8 + 4 overflows by 2. Each overflow comes back as drops.
    fire.m_nview.InvokeRPC(Fill.RpcFuel, 5);
    smelter.m_nview.InvokeRPC(Fill.RpcOre, "CopperOre", 2, false);
    smelter.m_nview.InvokeRPC(Fill.RpcOre, "CopperOre", 10, false);
    smelter.m_nview.InvokeRPC(Fill.RpcFuel, 10);
    oven.m_nview.InvokeRPC(Fill.RpcFuel, 4);

    Assert.Equal(10f, fire.m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f));
    Assert.Equal(10, smelter.GetQueueSize());
    Assert.Equal(20f, smelter.GetFuel());
    Assert.Equal(10f, oven.GetFuel());
    Assert.Equal(2 + 2, Dropped(_wood));
    Assert.Equal(7, Dropped(_copper));
    Assert.Equal(5, Dropped(_coal));

    // No more than a piece holds comes back, and nothing it doesn't take.
    smelter.m_nview.InvokeRPC(Fill.RpcOre, "Wood", 5, false);
    smelter.m_nview.InvokeRPC(Fill.RpcOre, "CopperOre", 1000, false);
    fire.m_nview.InvokeRPC(Fill.RpcFuel, 1000);
    smelter.m_nview.InvokeRPC(Fill.RpcFuel, 1000);
    oven.m_nview.InvokeRPC(Fill.RpcFuel, 1000);
    // Wood sent as ore comes back as nothing, and each 1000 returns only the piece's cap: 10 wood
    // from the fire, 10 ore, 20 coal and 10 wood from the oven.
    Assert.Equal(4 + 10 + 10, Dropped(_wood));
    Assert.Equal(7 + 10, Dropped(_copper));
    Assert.Equal(5 + 20, Dropped(_coal));
    // Every drop holds between 1 and its item's maximum stack size, so large returns are split
    // into several stacks.
    Assert.All(ItemDrop.s_created, d => Assert.InRange(d.m_itemData.m_stack, 1, d.m_itemData.m_shared.m_maxStackSize));
  }

  [Fact]
  public void HoverNamesTheKeyWhereThereIsRoom()
  {
    const string line = "\n[<color=yellow><b>$KEY_AltPlace + $KEY_Use</b></color>] Fill";
    Smelter smelter = Smelter();
    CookingStation oven = Oven();

    // Where there is room, each hover text ends with the key line; 9 of 10 fuel still counts as
    // room.
    Assert.EndsWith(line, Fire(9f).GetHoverText());
    Assert.EndsWith(line, smelter.OnHoverAddOre());
    Assert.EndsWith(line, smelter.OnHoverAddFuel());
    Assert.EndsWith(line, oven.OnHoverFuelSwitch());

    smelter.SetFuel(20f);
    oven.SetFuel(10f);
    for (int i = 0; i < 10; i++) smelter.QueueOre("CopperOre", false);
    // Full pieces leave the line out, and so does any piece once the feature is disabled.
    Assert.DoesNotContain("Fill", Fire(10f).GetHoverText());
    Assert.DoesNotContain("Fill", smelter.OnHoverAddOre() + smelter.OnHoverAddFuel() + oven.OnHoverFuelSwitch());

    Set("Fill", "Enabled", false);
    Assert.DoesNotContain("Fill", Fire(0f).GetHoverText());
  }

  [Fact]
  public void TheFillKeySettingPicksTheModifier()
  {
    // Under the default setting, the alt flag passed in counts as the key.
    Assert.True(Fill.KeyHeld(true));

    Set("Fill", "Fill key", FillModifier.Ctrl);
    // With Ctrl chosen, the alt flag alone is not enough, but either Control key is, and the hover
    // names $button_lctrl.
    Assert.False(Fill.KeyHeld(true));
    ZInput.Press(KeyCode.RightControl);
    Assert.True(Fill.KeyHeld(false));
    Assert.Contains("[<color=yellow><b>$button_lctrl + $KEY_Use", Fire(0f).GetHoverText());
    ZInput.Press(KeyCode.RightControl, false);

    Set("Fill", "Fill key", FillModifier.Alt);
    ZInput.Press(KeyCode.LeftAlt);
    Assert.True(Fill.KeyHeld(false));
    ZInput.Press(KeyCode.LeftAlt, false);
    // With Alt chosen, the flag is ignored and only a held Alt key counts.
    Assert.False(Fill.KeyHeld(true));
  }
}
