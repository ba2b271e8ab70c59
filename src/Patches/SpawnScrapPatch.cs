/*
 * Runs before RoundManager.SpawnScrapInLevel and swaps scrap items lacking a spawn prefab for
 * working items from the same level's list. Check gathers the working items first, then passes
 * each broken one to PickReplacement, which favours items of similar average value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace RoundManagerObjectReferenceFix.Patches;

[HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnScrapInLevel))]
public class SpawnScrapPatch
{
    // Look for the closest 3 scraps by average value for replacement
    private const int ClosestCandidates = 3;

    [HarmonyPrefix]
    static void Prefix(RoundManager __instance)
    {
        try { Check(__instance); }
        catch (Exception e) { Plugin.Logger.LogError($"Scrap check failed, continuing with vanilla behaviour: {e}"); }
    }

    // Closest replacement by value
    static Item PickReplacement(Item broken, List<Item> validItems)
    {
        // With no positive value bounds there is nothing to compare, so any valid item is picked
        // with equal odds.
        if (broken.minValue <= 0 && broken.maxValue <= 0)
            return validItems[UnityEngine.Random.Range(0, validItems.Count)];

        // Example: min 40 and max 60 give 50. Candidates averaging 45, 55, 80 and 20 sit 5, 5, 30
        // and 30 away, so 45, 55 and 80 are kept; the stable sort breaks the tie in list order.
        float brokenValue = (broken.minValue + broken.maxValue) / 2f;
        var candidates = validItems
            .OrderBy(i => Math.Abs((i.minValue + i.maxValue) / 2f - brokenValue))
            .Take(ClosestCandidates)
            .ToList();

        // The integer Random.Range excludes its upper bound, so the index stays below Count even
        // when fewer than three items exist.
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }

    static void Check(RoundManager __instance)
    {
        Plugin.Logger.LogInfo($"Checking: {nameof(RoundManager.SpawnScrapInLevel)}");
        if (__instance.currentLevel.spawnableScrap == null) return;

        var validItems = __instance.currentLevel.spawnableScrap
            .Where(s => s?.spawnableItem?.spawnPrefab != null)
            .Select(s => s.spawnableItem)
            .ToList();

        // PickReplacement needs at least one item to draw from, so no entry is touched here.
        if (validItems.Count == 0)
        {
            Plugin.Logger.LogWarning("No valid items found in moon's spawn list, cannot replace null prefabs!");
            return;
        }

        bool allOk = true;

        foreach (var entry in __instance.currentLevel.spawnableScrap)
        {
            if (entry == null)
            {
                Plugin.Logger.LogWarning("Null scrap entry in spawn list");
                allOk = false;
                continue;
            }

            var item = entry.spawnableItem;
            if (item == null)
            {
                Plugin.Logger.LogWarning("Scrap entry has null spawnableItem, skipping");
                allOk = false;
                continue;
            }

            if (item.spawnPrefab != null)
                continue;

            allOk = false;

            var replacement = PickReplacement(item, validItems);
            Plugin.Logger.LogWarning($"Scrap item '{item.name}' has null prefab, replacing with '{replacement.name}'");
            // Only the entry's reference changes; the broken item object is left as it was.
            entry.spawnableItem = replacement;
        }

        if (allOk)
            Plugin.Logger.LogInfo("All scrap items OK");
    }
}
