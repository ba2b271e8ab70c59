using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace RoundManagerObjectReferenceFix;

[BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
public class Plugin : BaseUnityPlugin
{
    /// <summary>
    /// Assigned in Awake before patches are applied, so every patch can log through it.
    /// </summary>
    internal static new ManualLogSource Logger = null!;

    // Suppresses repeat warnings to avoid spamming the log, triggers once per unique key per session
    private static readonly HashSet<string> Logged = new();
    internal static bool FirstTime(string key) => Logged.Add(key);

    private void Awake()
    {
        Logger = base.Logger;
        // Applies every Harmony patch class in this assembly, which makes the prefixes below run
        // before the spawn methods.
        new Harmony(PluginInfo.PLUGIN_GUID).PatchAll();
        Logger.LogInfo($"Plugin [{PluginInfo.PLUGIN_NAME} version: {PluginInfo.PLUGIN_VERSION}] is loaded!");
    }
}
