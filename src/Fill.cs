/*
 * Holds the client side of filling, shared by the patches. It picks the modifier key, checks
 * whether it is held, and takes fuel or ore from the player's inventory. Items are removed locally
 * and then sent by RPC to the piece's owner, which adds what fits and spills the rest through
 * Drop. The key yields to SurtlingFlame's insert key when the two match. The plugin is looked up
 * once, and its key is read again only after that plugin's config changes.
 */
using System.Collections.Generic;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using UnityEngine;

namespace CyveRa;

// The fill key with Use fills a fire, torch, smelter, kiln or oven to
// capacity, with what the player has.
public static class Fill
{
  public const string RpcFuel = "CyveRa_FillFuel";
  public const string RpcOre = "CyveRa_FillOre";

  // SurtlingFlame may insert cores with the fill key. Then another key fills.
  private static bool _surtlingLookedUp;
  /// <summary>
  /// Starts true so the first call reads the key. SettingChanged sets it again.
  /// </summary>
  private static bool _surtlingKeyStale = true;
  private static ConfigEntry<bool> _surtlingEnabled;
  private static ConfigEntryBase _surtlingInsertKey;
  private static bool _surtlingAlwaysShift;
  private static FillModifier? _surtlingKey;
  /// <summary>
  /// Remembers the last fallback logged, so each new fallback is logged once and not on every read.
  /// </summary>
  private static FillModifier? _loggedFallback;

  public static FillModifier Key
  {
    get
    {
      FillModifier key = ModConfig.FillKey.Value;
      if (key != SurtlingInsertKey()) return key;

      // A clash on Ctrl gives Alt, and a clash on Shift or Alt gives Ctrl. For example,
      // SurtlingFlame on Shift and a fill key of Shift makes the fill key Ctrl.
      FillModifier fallback = key == FillModifier.Ctrl ?
        FillModifier.Alt : FillModifier.Ctrl;

      if (_loggedFallback != fallback)
      {
        _loggedFallback = fallback;
        Jotunn.Logger.LogInfo(
          $"SurtlingFlame inserts cores with {key}+E, so the fill key is {fallback}.");
      }

      return fallback;
    }
  }

  // SurtlingFlame before 0.1.2 always inserts cores with Shift, whatever its key.
  private static FillModifier? SurtlingInsertKey()
  {
    // The lookup runs only once. If SurtlingFlame isn't loaded then, every field stays unset and
    // ReadSurtlingKey returns null, meaning there is no clash.
    if (!_surtlingLookedUp)
    {
      _surtlingLookedUp = true;
      if (Chainloader.PluginInfos.TryGetValue("SurtlingFlame",
        out BepInEx.PluginInfo info) && info.Instance)
      {
        ConfigFile config = info.Instance.Config;
        config.TryGetEntry("General", "Enabled", out _surtlingEnabled);

        ConfigDefinition key = new ConfigDefinition("General", "Insert key");
        if (config.ContainsKey(key)) _surtlingInsertKey = config[key];

        _surtlingAlwaysShift = info.Metadata.Version <
          new System.Version(0, 1, 2);

        // Any setting change in that plugin only marks the key stale. It is read again on the next
        // call, not in the handler.
        config.SettingChanged += delegate { _surtlingKeyStale = true; };
      }
    }

    if (_surtlingKeyStale)
    {
      _surtlingKeyStale = false;
      _surtlingKey = ReadSurtlingKey();
    }

    return _surtlingKey;
  }

  private static FillModifier? ReadSurtlingKey()
  {
    if (_surtlingEnabled != null && !_surtlingEnabled.Value) return null;
    if (_surtlingAlwaysShift) return FillModifier.Shift;
    if (_surtlingInsertKey == null) return null;

    // The entry is read as text, so any value whose name matches a FillModifier name maps across.
    // An unknown name gives null, meaning there is no clash.
    return System.Enum.TryParse(
      _surtlingInsertKey.BoxedValue.ToString(), out FillModifier key) ? key : null;
  }

  // alt = whether the game's alternate-use key is held; it stands for Shift.
  public static bool KeyHeld(bool alt)
  {
    if (!ModConfig.FillEnabled.Value) return false;

    switch (Key)
    {
      case FillModifier.Ctrl:
        return ZInput.GetKey(KeyCode.LeftControl) || ZInput.GetKey(KeyCode.RightControl);
      case FillModifier.Alt:
        return ZInput.GetKey(KeyCode.LeftAlt) || ZInput.GetKey(KeyCode.RightAlt);
      default:
        return alt;
    }
  }

  // The hover key name, for text that names the modifier.
  public static string KeyLabel()
  {
    return Key switch
    {
      FillModifier.Ctrl => "$button_lctrl",
      FillModifier.Alt => "$button_lalt",
      _ => "$KEY_AltPlace"
    };
  }

  // The whole units of fuel still missing.
  public static int FuelRoom(float maxFuel, float fuel)
  {
    // Floored so it never asks for more than fits. With max 10 and fuel 7.4, the room is 2.
    return Mathf.FloorToInt(maxFuel - fuel);
  }

  // Takes what fits, from the whole inventory. The owner adds it.
  public static bool FillFuel(Player player, ZNetView nview, ItemDrop fuelItem, int room)
  {
    string name = fuelItem.m_itemData.m_shared.m_name;
    Inventory inventory = player.GetInventory();
    // Counts matching items across all stacks, capped by room. With room 5 and 3 in the inventory,
    // it sends 3.
    int count = Mathf.Min(room, inventory.CountItems(name));
    if (count <= 0) return false;

    // The items are removed before the RPC, so any surplus at the owner is dropped on the ground
    // rather than returned to the inventory.
    inventory.RemoveItem(name, count);
    player.Message(MessageHud.MessageType.Center, Added(name, count));
    nview.InvokeRPC(RpcFuel, count);
    return true;
  }

  // Sends each allowed input stack, up to the room left. Returns false if
  // nothing was sent.
  public static bool FillOre(Player player, Smelter smelter)
  {
    int room = smelter.m_maxOre - smelter.GetQueueSize();
    Inventory inventory = player.GetInventory();
    List<string> added = new();

    foreach (Smelter.ItemConversion conv in smelter.m_conversion)
    {
      if (room <= 0) break;
      if (conv.m_from == null) continue;

      string name = conv.m_from.m_itemData.m_shared.m_name;
      // The shared buffer is cleared before each input and again after the loop, so it keeps no
      // item references.
      TempItems.Clear();
      inventory.GetAllItems(name, TempItems);

      int sent = 0;
      foreach (ItemDrop.ItemData item in TempItems)
      {
        if (room <= 0) break;
        if (item.m_dropPrefab == null || !smelter.IsItemAllowed(item.m_dropPrefab.name)) continue;

        string prefab = item.m_dropPrefab.name;
        // The cheated flag is read before removal and sent with each stack, so the queued ore
        // keeps it.
        bool cheated = item.m_cheated;
        // Each stack is sent on its own call. With room 10 and stacks of 6 and 30, it sends 6 and
        // then 4, and the loop stops.
        int count = Mathf.Min(room, item.m_stack);

        inventory.RemoveItem(item, count);
        smelter.m_nview.InvokeRPC(RpcOre, prefab, count, cheated);

        room -= count;
        sent += count;
      }

      if (sent > 0) added.Add(Added(name, sent));
    }

    TempItems.Clear();
    if (added.Count == 0) return false;

    smelter.m_addedOreTime = Time.time;
    if (smelter.m_addOreAnimationDuration > 0f) smelter.SetAnimation(true);

    player.Message(MessageHud.MessageType.Center,
      string.Join(", ", added));
    return true;
  }

  private static string Added(string name, int count)
  {
    return $"$msg_added {name} x{count}";
  }

  // Spills what didn't fit, above the piece.
  public static void Drop(GameObject prefab, Transform piece, int count)
  {
    if (prefab == null || count <= 0) return;

    // The stack size is at least 1, so the loop always ends. With 25 left over and a stack size of
    // 10, it drops 10, 10 and then 5.
    int stack = Mathf.Max(1, prefab.GetComponent<ItemDrop>().m_itemData.m_shared.m_maxStackSize);
    while (count > 0)
    {
      int part = Mathf.Min(count, stack);
      count -= part;

      // Each drop is one metre up with up to 0.3 m of random offset, so the stacks don't spawn
      // inside one another.
      Vector3 pos = piece.position + Vector3.up +
        Random.insideUnitSphere * 0.3f;

      ItemDrop drop = UnityEngine.Object.Instantiate(
        prefab, pos, Quaternion.identity).GetComponent<ItemDrop>();
      drop.SetStack(part);
      ItemDrop.OnCreateNew(drop, false);
    }
  }

  /// <summary>
  /// Reused across calls so that no list is allocated on each fill.
  /// </summary>
  private static readonly List<ItemDrop.ItemData> TempItems = new();
}
