/*
 * Entry point of the mod. It binds the settings, then applies every Harmony patch in this assembly
 * under the mod id, and removes them when destroyed. The attributes require Jötunn, require the
 * mod on every peer at a matching minor version, and sync settings with admin-only strictness.
 */
using BepInEx;
using HarmonyLib;
using Jotunn.Utils;

namespace CyveRa
{
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    [SynchronizationMode(AdminOnlyStrictness.Always)]
    public class Plugin : BaseUnityPlugin
    {
        public const string ModGuid = "CyveRa";
        public const string ModName = "CyveRa";
        public const string ModVersion = "0.1.0";

        private Harmony _harmony;

        private void Awake()
        {
            ModConfig.Bind(Config);
            _harmony = new Harmony(ModGuid);
            _harmony.PatchAll(typeof(Plugin).Assembly);
            Logger.LogInfo($"{ModName} {ModVersion} loaded.");
        }

        private void OnDestroy()
        {
            // This uses a null check because Awake may not have created the Harmony instance.
            _harmony?.UnpatchSelf();
        }
    }
}
