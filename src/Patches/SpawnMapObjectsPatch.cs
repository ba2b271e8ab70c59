/*
 * Runs before RoundManager.SpawnMapObjects and repairs indoor hazard entries of the current level
 * whose hazard type lacks a prefab. A missing prefab is copied from the first level in
 * StartOfRound.Instance.levels that holds a same-named type with a prefab. Failing that, the
 * entry's spawn count curve is emptied.
 */
using System;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace RoundManagerObjectReferenceFix.Patches;

// Fixes null prefabToSpawn objects for indoor hazards
[HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnMapObjects))]
public class SpawnMapObjectsPatch
{
    [HarmonyPrefix]
    private static void Prefix(RoundManager __instance)
    {
        // Exceptions are logged and swallowed; the prefix returns void, so the patched method runs
        // afterwards either way.
        try { Check(__instance); }
        catch (Exception e) { Plugin.Logger.LogError($"Indoor hazard check failed, continuing with vanilla behaviour: {e}"); }
    }

    private static void Check(RoundManager __instance)
    {
        Plugin.Logger.LogInfo($"Checking: {nameof(RoundManager.SpawnMapObjects)}");
        if (__instance.currentLevel.indoorMapHazards == null) return;

        foreach (var entry in __instance.currentLevel.indoorMapHazards)
        {
            if (entry == null)
            {
                Plugin.Logger.LogWarning("Null indoor hazard entry in spawn list");
                continue;
            }

            var hazardType = entry.hazardType;
            if (hazardType == null)
            {
                Plugin.Logger.LogWarning("Null hazard type entry in spawn list");
                continue;
            }

            if (hazardType.prefabToSpawn != null)
            {
                // Keyed by hazard name, so each working hazard is reported once per session
                // however many rounds spawn it.
                if (Plugin.FirstTime($"indoor-ok:{hazardType.name}"))
                    Plugin.Logger.LogInfo($"Indoor Hazard: '{hazardType.name}' | Prefab: {hazardType.prefabToSpawn.name} OK");
                continue;
            }

            IndoorMapHazardType? vanillaHazard = null;
            // Levels are searched in order and the first match wins. Entries whose own prefab is
            // null are filtered out, so the broken type cannot match itself.
            foreach (var level in StartOfRound.Instance.levels)
            {
                if (level?.indoorMapHazards == null) continue;
                vanillaHazard = level.indoorMapHazards
                    .FirstOrDefault(h => h?.hazardType?.prefabToSpawn != null &&
                                        h.hazardType.name == hazardType.name)
                    ?.hazardType;
                if (vanillaHazard != null) break;
            }

            if (vanillaHazard != null)
            {
                Plugin.Logger.LogWarning($"Indoor hazard '{hazardType.name}' has null prefab, resolving from vanilla level");
                // This is written onto the hazard type object itself, so a later check of it takes
                // the OK path.
                hazardType.prefabToSpawn = vanillaHazard.prefabToSpawn;
            }
            else
            {
                if (Plugin.FirstTime($"indoor-removed:{hazardType.name}"))
                    Plugin.Logger.LogWarning($"Indoor hazard '{hazardType.name}' has null prefab, removing from spawn list");
                // An empty curve has no keys; the log treats this as dropping the hazard from
                // spawning.
                entry.numberToSpawn = new AnimationCurve();
            }
        }
    }
}
