/*
 * Runs before RoundManager.SpawnOutsideHazards and repairs the current level's outside object
 * entries. If an entry's object is null, or lacks a prefab that no level in
 * StartOfRound.Instance.levels can supply by name, the entry gets an empty spawn amount curve.
 * Otherwise the prefab of the first object with that name is copied over. Warnings pass through
 * Plugin.FirstTime, so each distinct problem is logged once per session.
 */
using System;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace RoundManagerObjectReferenceFix.Patches;

// Fixes null prefabToSpawn objects for outside hazards before RoundManager.SpawnOutsideHazards.
[HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnOutsideHazards))]
public class SpawnableOutsideObjectsPatch
{
    [HarmonyPrefix]
    static void Prefix(RoundManager __instance)
    {
        // Logged and swallowed, so a failure here still lets the patched method run.
        try { Check(__instance); }
        catch (Exception e) { Plugin.Logger.LogError($"Outside object check failed, continuing with vanilla behaviour: {e}"); }
    }

    static void Check(RoundManager __instance)
    {
        Plugin.Logger.LogInfo($"Checking: {nameof(RoundManager.SpawnOutsideHazards)}");
        if (__instance.currentLevel.spawnableOutsideObjects == null) return;

        var level = __instance.currentLevel;
        for (int i = 0; i < level.spawnableOutsideObjects.Length; i++)
        {
            var entry = level.spawnableOutsideObjects[i];

            if (entry == null)
            {
                // The key uses the level name and index because a null entry has no name of its
                // own.
                if (Plugin.FirstTime($"outside-null-entry:{level.name}:{i}"))
                    Plugin.Logger.LogWarning($"Null outside object entry at index {i} in spawn list of '{level.name}'");
                continue;
            }

            var spawnableObject = entry.spawnableObject;

            if (spawnableObject == null)
            {
                if (Plugin.FirstTime($"outside-null-object:{level.name}:{i}"))
                    Plugin.Logger.LogWarning($"Outside object at index {i} in '{level.name}' has null spawnableObject, removing from spawn list");
                // A curve with no keys stands for removal from spawning, while the entry itself
                // stays in the array.
                entry.randomAmount = new AnimationCurve();
                continue;
            }

            if (spawnableObject.prefabToSpawn != null)
            {
                if (Plugin.FirstTime($"outside-ok:{spawnableObject.name}"))
                    Plugin.Logger.LogInfo($"Outside object '{spawnableObject.name}' | Prefab: {spawnableObject.prefabToSpawn.name} OK");
                continue;
            }

            // Flattens every level's entries in level order and takes the first same-named object
            // that carries a prefab, which rules out the broken object itself.
            var vanillaObject = StartOfRound.Instance.levels
                .Where(l => l?.spawnableOutsideObjects != null)
                .SelectMany(l => l.spawnableOutsideObjects)
                .FirstOrDefault(o => o?.spawnableObject?.prefabToSpawn != null &&
                                     o.spawnableObject.name == spawnableObject.name)
                ?.spawnableObject;

            if (vanillaObject != null)
            {
                Plugin.Logger.LogWarning($"Outside object '{spawnableObject.name}' has null prefab, resolving from vanilla level");
                // Set on the object itself, so a later check of it logs it as OK.
                spawnableObject.prefabToSpawn = vanillaObject.prefabToSpawn;
            }
            else
            {
                if (Plugin.FirstTime($"outside-removed:{spawnableObject.name}"))
                    Plugin.Logger.LogWarning($"Outside object '{spawnableObject.name}' has null prefab, removing from spawn list");
                entry.randomAmount = new AnimationCurve();
            }
        }
    }
}
