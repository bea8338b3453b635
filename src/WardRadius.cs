/*
 * Multiplies the ward protection radius by a configured factor, using the radius first seen on
 * each ward, and keeps the drawn area marker the same size.
 */
using HarmonyLib;
using System.Runtime.CompilerServices;

namespace CyveRa
{
    [HarmonyPatch(typeof(PrivateArea))]
    public static class WardRadius
    {
        private static readonly ConditionalWeakTable<PrivateArea, StrongBox<float>> Bases = new ConditionalWeakTable<PrivateArea, StrongBox<float>>();

        /// <summary>
        /// As a prefix, this captures the radius and sets the scaled value before the original
        /// Awake body runs.
        /// </summary>
        [HarmonyPrefix]
        [HarmonyPatch("Awake")]
        private static void Awake(PrivateArea __instance)
        {
            // The float is wrapped in StrongBox because ConditionalWeakTable values must be
            // reference types.
            var b = Bases.GetValue(__instance, w => new StrongBox<float>(w.m_radius));
            Apply(__instance, b.Value);
        }

        public static void ApplyAll()
        {
            foreach (var ward in PrivateArea.m_allAreas)
            {
                if (ward != null && Bases.TryGetValue(ward, out var b)) Apply(ward, b.Value);
            }
        }

        private static void Apply(PrivateArea ward, float baseRadius)
        {
            ward.m_radius = baseRadius * ModConfig.WardRadiusFactor;
            // With a base of 32 and a factor of 2, both the ward and its marker get 64.
            if (ward.m_areaMarker != null) ward.m_areaMarker.m_radius = ward.m_radius;
        }
    }
}
