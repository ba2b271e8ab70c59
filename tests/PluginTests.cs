using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RoundManagerObjectReferenceFix;
using UnityEngine;
using Xunit;

// One class, so the tests run one at a time: they share the patches, StartOfRound.Instance,
// the plug-in's once-per-session warnings and the console.
public class PluginTests
{
    /// <summary>
    /// Collects everything written to the console from the static constructor onward; tests read
    /// slices of it by length.
    /// </summary>
    static readonly StringWriter Log = new();

    static PluginTests()
    {
        // Output is redirected before Awake runs so the load message lands in Log, which the first
        // test looks for.
        Console.SetOut(Log);
        typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(new Plugin(), null);
    }

    // Runs one spawn step with the first level as current and returns what the plug-in logged.
    static string Spawn(Action<RoundManager> step, params SelectableLevel[] levels)
    {
        StartOfRound.Instance = new StartOfRound { levels = levels };
        // The builder's length before the step marks where its output starts; if 120 characters
        // were logged earlier, [120..] returns only the new text.
        int start = Log.GetStringBuilder().Length;
        step(new RoundManager { currentLevel = levels[0] });
        return Log.ToString()[start..];
    }

    static GameObject? Prefab(string name, bool whole) => whole ? new GameObject { name = name } : null;
    static Item Scrap(string name, int value, bool whole) => new() { name = name, minValue = value, maxValue = value, spawnPrefab = Prefab(name, whole) };
    static IndoorMapHazardType Hazard(string name, bool whole) => new() { name = name, prefabToSpawn = Prefab(name, whole) };
    static SpawnableOutsideObject Outside(string name, bool whole) => new() { name = name, prefabToSpawn = Prefab(name, whole) };
    /// <summary>
    /// A null item yields an entry whose spawnableItem is null, which one test uses on purpose.
    /// </summary>
    static SelectableLevel ScrapLevel(params Item?[] items) =>
        new() { spawnableScrap = items.Select(i => new SpawnableScrapEntry { spawnableItem = i }).ToList() };

    [Fact]
    public void Load_applies_the_three_patches()
    {
        // The load line is written once, from the static constructor, so it is searched in the
        // whole log rather than in a Spawn slice.
        Assert.Contains("[Info: RoundManagerObjectReferenceFix] Plugin [RoundManagerObjectReferenceFix version: 1.0.1] is loaded!", Log.ToString());
        // An empty level still logs a Checking line, showing each prefix is attached and runs.
        Assert.Contains("Checking: SpawnScrapInLevel", Spawn(r => r.SpawnScrapInLevel(), new SelectableLevel()));
        Assert.Contains("Checking: SpawnMapObjects", Spawn(r => r.SpawnMapObjects(), new SelectableLevel()));
        Assert.Contains("Checking: SpawnOutsideHazards", Spawn(r => r.SpawnOutsideHazards(), new SelectableLevel()));
    }

    [Fact]
    public void Scrap_with_null_prefab_is_swapped_for_a_whole_item_of_the_level()
    {
        var whole = Scrap("JobWhole", 30, true);
        var level = ScrapLevel(Scrap("JobBroken", 50, false), whole);
        // JobWhole is the only item with a prefab, so it is the only possible replacement.
        Assert.Contains("Scrap item 'JobBroken' has null prefab, replacing with 'JobWhole'", Spawn(r => r.SpawnScrapInLevel(), level));
        // The entry must point at the same Item instance.
        Assert.Same(whole, level.spawnableScrap[0].spawnableItem);
    }

    [Fact]
    public void Indoor_hazard_takes_the_prefab_of_its_twin_on_another_level()
    {
        var broken = new SelectableLevel { indoorMapHazards = { new() { hazardType = Hazard("JobHazard", false) } } };
        var twin = Hazard("JobHazard", true);
        // The broken level is current; the twin sits on the second level and matches by name.
        Spawn(r => r.SpawnMapObjects(), broken, new SelectableLevel { indoorMapHazards = { new() { hazardType = twin } } });
        Assert.Same(twin.prefabToSpawn, broken.indoorMapHazards[0].hazardType.prefabToSpawn);
    }

    [Fact]
    public void Outside_object_takes_the_prefab_of_its_twin_on_another_level()
    {
        var broken = new SelectableLevel { spawnableOutsideObjects = [new() { spawnableObject = Outside("JobOutside", false) }] };
        var twin = Outside("JobOutside", true);
        Spawn(r => r.SpawnOutsideHazards(), broken, new SelectableLevel { spawnableOutsideObjects = [new() { spawnableObject = twin }] });
        Assert.Same(twin.prefabToSpawn, broken.spawnableOutsideObjects[0].spawnableObject.prefabToSpawn);
    }

    [Fact]
    public void Scrap_replacement_is_one_of_the_three_nearest_in_value_unless_the_item_has_none()
    {
        // For value 50 the distances are 3, 1, 2, 10 and 950, so the nearest three are 49, 52 and
        // 47. For value 0 the nearest three are 47, 49 and 52, so 1000 is never among them.
        var donors = new[] { 47, 49, 52, 60, 1000 }.Select(v => Scrap($"Donor{v}", v, true)).ToArray();
        var level = ScrapLevel(donors.Concat(Enumerable.Range(0, 60).Select(_ => Scrap("Valued", 50, false)))
            .Concat(Enumerable.Range(0, 60).Select(_ => Scrap("Valueless", 0, false))).ToArray());
        Spawn(r => r.SpawnScrapInLevel(), level);
        // Entries 5 to 64 are the valued copies and entries from 65 on are the valueless ones.
        var valued = level.spawnableScrap.Skip(5).Take(60).Select(e => e.spawnableItem.maxValue);
        Assert.All(valued, v => Assert.Contains(v, new[] { 47, 49, 52 }));
        // Finding 1000 among the valueless entries shows their pick is not limited to the nearest
        // three.
        Assert.Contains(level.spawnableScrap.Skip(65), e => e.spawnableItem.maxValue == 1000);
    }

    [Fact]
    public void Scrap_check_warns_and_changes_nothing_without_a_whole_item()
    {
        var broken = Scrap("Lonely", 10, false);
        var level = ScrapLevel(broken);
        Assert.Contains("No valid items found in moon's spawn list", Spawn(r => r.SpawnScrapInLevel(), level));
        Assert.Same(broken, level.spawnableScrap[0].spawnableItem);
    }

    [Fact]
    public void Scrap_check_warns_of_empty_entries_and_reports_a_whole_level()
    {
        // Inserting a null at index 0 gives the list: null entry, entry with null item,
        // AfterNulls, Fine.
        var level = ScrapLevel(null, Scrap("AfterNulls", 5, false), Scrap("Fine", 5, true));
        level.spawnableScrap.Insert(0, null!);
        var log = Spawn(r => r.SpawnScrapInLevel(), level);
        Assert.Contains("Null scrap entry in spawn list", log);
        Assert.Contains("Scrap entry has null spawnableItem, skipping", log);
        // AfterNulls sits at index 2 and must now hold Fine, the only whole item; because a
        // replacement happened, the OK line is not expected.
        Assert.Equal("Fine", level.spawnableScrap[2].spawnableItem.name);
        Assert.DoesNotContain("All scrap items OK", log);
        Assert.Contains("All scrap items OK", Spawn(r => r.SpawnScrapInLevel(), ScrapLevel(level.spawnableScrap[2].spawnableItem)));
    }

    [Fact]
    public void Indoor_hazard_without_twin_gets_a_new_curve_and_null_entries_are_skipped()
    {
        var orphan = new IndoorMapHazardEntry { hazardType = Hazard("OrphanHazard", false) };
        // The original curve is kept so the test can tell it was swapped for a new instance.
        var curve = orphan.numberToSpawn;
        // The level holds a null entry, an entry with a null hazard type, and an orphan with no
        // twin, since there is no second level.
        var level = new SelectableLevel { indoorMapHazards = { null!, new() { hazardType = null! }, orphan } };
        var log = Spawn(r => r.SpawnMapObjects(), level);
        Assert.Contains("Null indoor hazard entry in spawn list", log);
        Assert.Contains("Null hazard type entry in spawn list", log);
        Assert.Contains("Indoor hazard 'OrphanHazard' has null prefab, removing from spawn list", log);
        Assert.NotSame(curve, orphan.numberToSpawn);
    }

    [Fact]
    public void Outside_entries_that_cannot_be_repaired_get_new_curves_and_null_entries_warn_once()
    {
        // The empty entry has no spawnableObject and the orphan has no twin, so neither can take a
        // prefab.
        SpawnableOutsideObjectEntry empty = new(), orphan = new() { spawnableObject = Outside("OrphanOutside", false) };
        var curves = new[] { empty.randomAmount, orphan.randomAmount };
        var level = new SelectableLevel { name = "OutsideRules", spawnableOutsideObjects = [empty, orphan, null!] };
        // The warning carries the index and the level name, which is unique to this test.
        var warning = "Null outside object entry at index 2 in spawn list of 'OutsideRules'";
        Assert.Contains(warning, Spawn(r => r.SpawnOutsideHazards(), level));
        Assert.NotSame(curves[0], empty.randomAmount);
        Assert.NotSame(curves[1], orphan.randomAmount);
        // A second run on the same level must stay silent, because this warning is kept once per
        // session and that state is shared across tests.
        Assert.DoesNotContain(warning, Spawn(r => r.SpawnOutsideHazards(), level));
    }

    [Fact]
    public void Failed_check_is_logged_and_spawning_goes_on()
    {
        var level = new SelectableLevel { indoorMapHazards = { new() { hazardType = Hazard("NoRound", false) } } };
        // Instance is cleared inside the step, after Spawn has set it, so the plug-in's check
        // fails mid-step; the step must still return normally for Spawn to hand back the log.
        var log = Spawn(r => { StartOfRound.Instance = null!; r.SpawnMapObjects(); }, level);
        Assert.Contains("[Error: RoundManagerObjectReferenceFix] Indoor hazard check failed, continuing with vanilla behaviour", log);
    }
}
