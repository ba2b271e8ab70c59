// Stand-in for the game's classes that the plug-in reads and writes. The spawn methods are the
// game's own work and are not rebuilt: they do nothing, and are kept from being inlined so the
// Harmony prefixes run before them.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class RoundManager
{
    public SelectableLevel currentLevel;

    [MethodImpl(MethodImplOptions.NoInlining)] public void SpawnScrapInLevel() { }
    [MethodImpl(MethodImplOptions.NoInlining)] public void SpawnMapObjects() { }
    [MethodImpl(MethodImplOptions.NoInlining)] public void SpawnOutsideHazards() { }
}

public class StartOfRound
{
    public static StartOfRound Instance;
    public SelectableLevel[] levels;
}

public class SelectableLevel : Object
{
    public List<SpawnableScrapEntry> spawnableScrap = new();
    public List<IndoorMapHazardEntry> indoorMapHazards = new();
    public SpawnableOutsideObjectEntry[] spawnableOutsideObjects = new SpawnableOutsideObjectEntry[0];
}

public class Item : Object
{
    public int minValue;
    public int maxValue;
    public GameObject spawnPrefab;
}

public class IndoorMapHazardType : Object
{
    public GameObject prefabToSpawn;
}

public class SpawnableOutsideObject : Object
{
    public GameObject prefabToSpawn;
}

public class SpawnableScrapEntry
{
    public Item spawnableItem;
}

public class IndoorMapHazardEntry
{
    public IndoorMapHazardType hazardType;
    public AnimationCurve numberToSpawn = new();
}

public class SpawnableOutsideObjectEntry
{
    public SpawnableOutsideObject spawnableObject;
    public AnimationCurve randomAmount = new();
}
