/*
 * Scales smelter ore and fuel capacity by configured factors. The values are always computed from
 * each smelter's first-seen capacities, so applying the factors again never compounds them.
 */
using HarmonyLib;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace CyveRa
{
    [HarmonyPatch(typeof(Smelter))]
    public static class SmelterCapacity
    {
        private sealed class Base
        {
            public int Ore;
            public int Fuel;
        }

        /// <summary>
        /// Keyed weakly by smelter, so an entry disappears when its smelter is collected and is
        /// never created twice for the same one.
        /// </summary>
        private static readonly ConditionalWeakTable<Smelter, Base> Bases = new ConditionalWeakTable<Smelter, Base>();

        [HarmonyPostfix]
        [HarmonyPatch("Awake")]
        private static void Awake(Smelter __instance)
        {
            // GetValue builds the entry only once, so a later Awake keeps the first capacities;
            // with a base of 10 ore and a factor of 1.33, the result is 13 every time.
            var b = Bases.GetValue(__instance, s => new Base { Ore = s.m_maxOre, Fuel = s.m_maxFuel });
            Apply(__instance, b);
        }

        public static void ApplyAll()
        {
            foreach (var s in Object.FindObjectsByType<Smelter>(FindObjectsSortMode.None))
            {
                // Smelters that have not passed the Awake postfix have no base and are skipped.
                if (Bases.TryGetValue(s, out var b)) Apply(s, b);
            }
        }

        private static void Apply(Smelter smelter, Base b)
        {
            smelter.m_maxOre = Mathf.RoundToInt(b.Ore * ModConfig.OreFactor);
            smelter.m_maxFuel = Mathf.RoundToInt(b.Fuel * ModConfig.FuelFactor);
        }
    }
}
