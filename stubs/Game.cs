// Stand-in for the game: a one-player world, where this peer is the server
// and owns every object. It holds what the plug-in touches, doing plain
// work; effects and animations need a renderer, which it has not.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZNetView : MonoBehaviour
{
  // Host: set while a placement ghost is made. It gets no ZDO.
  public static bool m_forceDisableInit;

  private ZDO m_zdo;
  private readonly Dictionary<string, Delegate> m_handlers = new();

  private void Awake()
  {
    if (!m_forceDisableInit) m_zdo = new ZDO();
  }

  public ZDO GetZDO() => m_zdo;
  public bool IsValid() => m_zdo != null;
  public bool IsOwner() => m_zdo != null;

  public void Register<T>(string name, Action<long, T> handler) => m_handlers[name] = handler;

  public void Register<T1, T2, T3>(string name, Action<long, T1, T2, T3> handler) =>
    m_handlers[name] = handler;

  // Runs the handler on the owner, which is this peer.
  public void InvokeRPC(string method, params object[] parameters)
  {
    if (m_handlers.TryGetValue(method, out Delegate handler))
    {
      handler.DynamicInvoke(new object[] { 0L }.Concat(parameters).ToArray());
    }
  }
}

public class ZDO
{
  private readonly Dictionary<int, float> m_floats = new();

  public float GetFloat(int hash, float defaultValue) =>
    m_floats.TryGetValue(hash, out float value) ? value : defaultValue;

  public void Set(int hash, float value) => m_floats[hash] = value;
}

public static class ZDOVars
{
  public static readonly int s_fuel = "fuel".GetHashCode();
}

public class ZNet
{
  public static ZNet instance;

  // The local player's data, which the server reads.
  public Dictionary<string, string> m_serverSyncedPlayerData = new();
}

public class ZInput
{
  public static ZInput instance;

  private static readonly HashSet<KeyCode> s_held = new();
  private static DateTime s_lastInput;

  public static bool GetKey(KeyCode key) => s_held.Contains(key);

  public DateTime GetLastInputTimer() => s_lastInput;

  // Host: a key goes down or up. Either is input.
  public static void Press(KeyCode key, bool down = true)
  {
    if (down) s_held.Add(key);
    else s_held.Remove(key);
    s_lastInput = DateTime.Now;
  }
}

public class Localization
{
  public static Localization instance = new();

  public static event Action OnLanguageChange;

  // No language data here: $tokens stay as they are.
  public string Localize(string text) => text;
}

public class MessageHud
{
  public enum MessageType
  {
    Center
  }
}

public class Humanoid : MonoBehaviour
{
  // Host: the item in hand.
  public ItemDrop.ItemData m_rightItem;

  private readonly Inventory m_inventory = new();

  public Inventory GetInventory() => m_inventory;
  public ItemDrop.ItemData GetRightItem() => m_rightItem;
}

public class Player : Humanoid
{
  public static Player m_localPlayer;

  public void Message(MessageHud.MessageType type, string msg) => Console.WriteLine(msg);

  // The host calls it once a frame.
  public void Update()
  {
  }

  // Building wears the item in hand.
  public void UpdatePlacement(bool takeInput, float dt)
  {
    ItemDrop.ItemData item = GetRightItem();
    if (takeInput && item != null) item.m_durability -= item.m_shared.m_useDurabilityDrain;
  }
}

public class ItemDrop : MonoBehaviour
{
  // Host: the drops spawned, in order.
  public static readonly List<ItemDrop> s_created = new();

  public ItemData m_itemData = new();

  public void SetStack(int amount) => m_itemData.m_stack = amount;

  public static void OnCreateNew(ItemDrop item, bool spawned) => s_created.Add(item);

  internal override Component Copy()
  {
    ItemDrop copy = (ItemDrop)base.Copy();
    copy.m_itemData = m_itemData.Clone();
    return copy;
  }

  public class ItemData
  {
    public SharedData m_shared = new();
    public int m_stack = 1;
    public float m_durability = 100f;
    public GameObject m_dropPrefab;
    public bool m_cheated;

    public ItemData Clone() => (ItemData)MemberwiseClone();
  }

  public class SharedData
  {
    public string m_name;
    public int m_maxStackSize = 1;
    public PieceTable m_buildPieces;
    public float m_useDurabilityDrain = 1f;
  }
}

public class PieceTable
{
}

public class Inventory
{
  private readonly List<ItemDrop.ItemData> m_items = new();

  // Host: an item goes in.
  public void AddItem(ItemDrop.ItemData item) => m_items.Add(item);

  public int CountItems(string name) => m_items.Where(i => i.m_shared.m_name == name).Sum(i => i.m_stack);

  public void GetAllItems(string name, List<ItemDrop.ItemData> items) =>
    items.AddRange(m_items.Where(i => i.m_shared.m_name == name));

  // Across stacks.
  public void RemoveItem(string name, int amount)
  {
    foreach (ItemDrop.ItemData item in m_items.Where(i => i.m_shared.m_name == name).ToList())
    {
      int take = Math.Min(amount, item.m_stack);
      RemoveItem(item, take);
      amount -= take;
    }
  }

  // A stack that runs out leaves.
  public void RemoveItem(ItemDrop.ItemData item, int amount)
  {
    item.m_stack -= amount;
    if (item.m_stack <= 0) m_items.Remove(item);
  }
}

public class ObjectDB
{
  public static ObjectDB instance = new();

  // Host: the item prefabs.
  public List<GameObject> m_items = new();

  public GameObject GetItemPrefab(string name) => m_items.FirstOrDefault(prefab => prefab.name == name);
}

// A renderer draws effects: none here.
public class EffectList
{
  public void Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null)
  {
  }
}

public class Piece : MonoBehaviour
{
  private static readonly List<Piece> s_pieces = new();

  public int m_comfort;

  private void Awake() => s_pieces.Add(this);
  private void OnDestroy() => s_pieces.Remove(this);

  public static void GetAllComfortPiecesInRadius(Vector3 point, float radius, List<Piece> pieces)
  {
    pieces.AddRange(s_pieces.Where(piece => piece.m_comfort > 0 &&
      Vector3.Distance(piece.transform.position, point) <= radius));
  }
}

public class SE_Rested
{
  public static List<Piece> s_tempPieces = new();

  // The comfort pieces within the game's own 10 m.
  public static List<Piece> GetNearbyComfortPieces(Vector3 point)
  {
    s_tempPieces.Clear();
    Piece.GetAllComfortPiecesInRadius(point, 10f, s_tempPieces);
    return s_tempPieces;
  }
}

public class CraftingStation : MonoBehaviour
{
  public static List<CraftingStation> m_allStations = new();

  public ZNetView m_nview;
  public float m_rangeBuild = 20f;
  public float m_extraRangePerLevel;
  public float m_updateExtensionTimer;
  public GameObject m_areaMarker;

  private void Awake() => m_nview = GetComponent<ZNetView>();
  private void Start() => m_allStations.Add(this);
}

public class CircleProjector : MonoBehaviour
{
  public float m_radius;
}

// The ward.
public class PrivateArea : MonoBehaviour
{
  public static List<PrivateArea> m_allAreas = new();

  public float m_radius = 32f;
  public CircleProjector m_areaMarker;

  private void Awake()
  {
    m_allAreas.Add(this);
    if (m_areaMarker) m_areaMarker.m_radius = m_radius;
  }
}

public class Fireplace : MonoBehaviour
{
  public ZNetView m_nview;
  public float m_maxFuel = 10f;
  public bool m_canRefill = true;
  public bool m_infiniteFuel;
  public ItemDrop m_fuelItem;

  private void Awake() => m_nview = GetComponent<ZNetView>();

  private float Fuel => m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f);

  // Not a hold, and with room: one fuel item from the user's inventory goes in.
  public bool Interact(Humanoid user, bool hold, bool alt)
  {
    if (hold || m_fuelItem == null || Mathf.CeilToInt(Fuel) >= m_maxFuel) return false;

    string name = m_fuelItem.m_itemData.m_shared.m_name;
    if (user.GetInventory().CountItems(name) == 0) return false;

    user.GetInventory().RemoveItem(name, 1);
    AddFuel(1f);
    return true;
  }

  public void AddFuel(float fuel) => m_nview.GetZDO().Set(ZDOVars.s_fuel, Math.Min(m_maxFuel, Fuel + fuel));

  public bool CanUseItems(Player player, bool sendErrorMessage) => true;

  public string GetHoverText() => $"{gameObject.name}\n( $piece_fire_fuel {Mathf.CeilToInt(Fuel)}/{m_maxFuel} )";
}

public class Smelter : MonoBehaviour
{
  public ZNetView m_nview;
  public int m_maxOre = 10;
  public int m_maxFuel = 20;
  public ItemDrop m_fuelItem;
  public List<ItemConversion> m_conversion = new();
  public Switch m_addOreSwitch;
  public Switch m_addWoodSwitch;
  public float m_addedOreTime;
  public float m_addOreAnimationDuration;
  public EffectList m_fuelAddedEffects = new();
  public EffectList m_oreAddedEffects = new();

  private readonly List<string> m_queue = new();

  private void Awake() => m_nview = GetComponent<ZNetView>();

  public int GetQueueSize() => m_queue.Count;
  public void QueueOre(string name, bool cheated) => m_queue.Add(name);

  // Whether a conversion takes that prefab.
  public bool IsItemAllowed(string name) => m_conversion.Any(c => c.m_from != null && c.m_from.gameObject.name == name);

  public float GetFuel() => m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f);
  public void SetFuel(float fuel) => m_nview.GetZDO().Set(ZDOVars.s_fuel, fuel);

  // An animation needs a renderer.
  public void SetAnimation(bool active)
  {
  }

  public bool CanUseItems(Player player, Switch sw, bool sendErrorMessage) => true;

  public string OnHoverAddOre() => $"{gameObject.name} ({GetQueueSize()}/{m_maxOre})";
  public string OnHoverAddFuel() => $"{gameObject.name} ({Mathf.FloorToInt(GetFuel())}/{m_maxFuel})";

  public class ItemConversion
  {
    public ItemDrop m_from;
  }
}

// The oven.
public class CookingStation : MonoBehaviour
{
  public ZNetView m_nview;
  public bool m_useFuel;
  public ItemDrop m_fuelItem;
  public int m_maxFuel = 10;
  public Switch m_addFuelSwitch;
  public EffectList m_fuelAddedEffects = new();

  private void Awake() => m_nview = GetComponent<ZNetView>();

  public float GetFuel() => m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f);
  public void SetFuel(float fuel) => m_nview.GetZDO().Set(ZDOVars.s_fuel, fuel);

  public bool CanUseItems(Player player, Switch sw, bool sendErrorMessage) => true;

  public string OnHoverFuelSwitch() => $"{gameObject.name} ({Mathf.FloorToInt(GetFuel())}/{m_maxFuel})";
}

// A child object of its smelter or oven.
public class Switch : MonoBehaviour
{
  // What using it does; its owner may set it.
  public Func<Switch, Humanoid, bool> m_onUse;

  public bool Interact(Humanoid character, bool hold, bool alt) => m_onUse != null && m_onUse(this, character);
}

public class RandEventSystem
{
  // Set when the event targets are due a fresh look.
  public static bool s_needsRefresh;

  public static void SetRandomEventsNeedsRefresh() => s_needsRefresh = true;

  // Whether a player with that synced data may be an event's target.
  public bool RetrievePlayerEventData(Dictionary<string, string> playerData) => true;
}
