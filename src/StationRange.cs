/*
 * Scales a crafting station's build range and per-level extension range by one factor, keeping
 * each station's original values so that reapplying stays proportional. ApplyAll rescales every
 * station in the static list that already has a recorded base.
 */
using HarmonyLib;
using System.Runtime.CompilerServices;

namespace CyveRa
{
    [HarmonyPatch(typeof(CraftingStation))]
    public static class StationRange
    {
        private sealed class Base
        {
            public float Range;
            public float PerLevel;
        }

        private static readonly ConditionalWeakTable<CraftingStation, Base> Bases = new ConditionalWeakTable<CraftingStation, Base>();

        [HarmonyPostfix]
        [HarmonyPatch("Start")]
        private static void Start(CraftingStation __instance)
        {
            // A station with no net view, or with a net view that has a ZDO, gets its base
            // recorded and scaled. A net view without a ZDO only has its marker resized, and its
            // fields are left unchanged.
            if (!__instance.m_nview || __instance.m_nview.GetZDO() != null)
            {
                Apply(__instance, Bases.GetValue(__instance, s => new Base { Range = s.m_rangeBuild, PerLevel = s.m_extraRangePerLevel }));
            }
            else
            {
                var proj = __instance.m_areaMarker ? __instance.m_areaMarker.GetComponent<CircleProjector>() : null;
                // No base is recorded in this case, so the current range is used; a range of 20
                // with a factor of 1.5 draws a radius of 30.
                if (proj) proj.m_radius = __instance.m_rangeBuild * ModConfig.StationRangeFactor;
            }
        }

        public static void ApplyAll()
        {
            foreach (var station in CraftingStation.m_allStations)
            {
                // This skips destroyed entries and stations whose Start postfix recorded no base.
                if (station != null && Bases.TryGetValue(station, out var b)) Apply(station, b);
            }
        }

        private static void Apply(CraftingStation station, Base b)
        {
            var f = ModConfig.StationRangeFactor;
            // Both values use the same factor, so each extension level grows in proportion to the
            // base range.
            station.m_rangeBuild = b.Range * f;
            station.m_extraRangePerLevel = b.PerLevel * f;
            station.m_updateExtensionTimer = 2f;
        }
    }
}
