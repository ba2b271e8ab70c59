// Does the hosts' part: the loader starts the plug-in, then the game runs one round's spawn steps.
using System;
using System.Reflection;
using RoundManagerObjectReferenceFix;
using UnityEngine;

var plugin = new Plugin();
// Awake is non-public, so it is called through reflection as the loader would; it must run before
// the spawn calls so their prefixes are in place.
typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(plugin, null);

// Passing whole as false leaves the prefab null, the broken reference the plug-in repairs.
GameObject Prefab(string name, bool whole) => whole ? new GameObject { name = name } : null;
Item Scrap(string name, int value, bool whole) => new() { name = name, minValue = value, maxValue = value, spawnPrefab = Prefab(name, whole) };
IndoorMapHazardType Hazard(string name, bool whole) => new() { name = name, prefabToSpawn = Prefab(name, whole) };
SpawnableOutsideObject Outside(string name, bool whole) => new() { name = name, prefabToSpawn = Prefab(name, whole) };

var whole = new SelectableLevel
{
    name = "WholeLevel",
    spawnableScrap = { new() { spawnableItem = Scrap("Bottle", 40, true) } },
    indoorMapHazards = { new() { hazardType = Hazard("Turret", true) } },
    spawnableOutsideObjects = [new() { spawnableObject = Outside("Tree", true) }],
};
// Cup (50) lacks a prefab while Ring (60) and Brick (10) have one; Turret has a whole twin on
// WholeLevel but Mine has none, likewise Tree and Rock outside, and the last outside entry is
// null.
var broken = new SelectableLevel
{
    name = "BrokenLevel",
    spawnableScrap = { new() { spawnableItem = Scrap("Cup", 50, false) }, new() { spawnableItem = Scrap("Ring", 60, true) }, new() { spawnableItem = Scrap("Brick", 10, true) } },
    indoorMapHazards = { new() { hazardType = Hazard("Turret", false) }, new() { hazardType = Hazard("Mine", false) } },
    spawnableOutsideObjects = [new() { spawnableObject = Outside("Tree", false) }, new() { spawnableObject = Outside("Rock", false) }, null],
};
// Both levels are listed so twins can be looked up by name on WholeLevel.
StartOfRound.Instance = new StartOfRound { levels = [whole, broken] };

var round = new RoundManager { currentLevel = broken };
// Each call runs its prefix first; the stub bodies do nothing.
round.SpawnScrapInLevel();
round.SpawnMapObjects();
round.SpawnOutsideHazards();

Console.WriteLine($"{broken.name} now holds:");
foreach (var e in broken.spawnableScrap) Console.WriteLine($"  scrap: {e.spawnableItem.name}");
foreach (var e in broken.indoorMapHazards)
    Console.WriteLine($"  hazard {e.hazardType.name}: " + (e.hazardType.prefabToSpawn?.name ?? "count curve replaced"));
foreach (var e in broken.spawnableOutsideObjects)
    Console.WriteLine(e == null ? "  outside: null entry" : $"  outside {e.spawnableObject.name}: " + (e.spawnableObject.prefabToSpawn?.name ?? "count curve replaced"));
