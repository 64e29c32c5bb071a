using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using SpearSlug;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host, once for the run: the mod and "dressmyslugcat" active, the plug-in loaded by the
/// Chainloader and OnModsInit raised. Each test starts with no key held and every option off.
/// </summary>
public abstract class GameTest
{
    protected static readonly RainWorld rainWorld = new();
    protected static readonly BaseUnityPlugin plugin;

    static GameTest()
    {
        string folder = AppContext.BaseDirectory;
        var dressMySlugcat = new ModManager.Mod("dressmyslugcat", folder);
        ModManager.ActiveMods.AddRange([ModManager.Mod.FromFolder(folder), dressMySlugcat]);
        plugin = Chainloader.LoadPlugins(Path.Combine(folder, "SpearSlug.dll")).Single();
        rainWorld.OnModsInit();
        ModManager.ActiveMods.Remove(dressMySlugcat);
    }

    protected GameTest()
    {
        Input.held.Clear();
        PlayerGraphics.customColors = false;
        foreach (var option in new[] { ModOptions.needleFeed, ModOptions.duelWield, ModOptions.apexPreditor, ModOptions.enableSlugpups }) option.Value = false;
    }

    protected static RainWorldGame Story(string slugcat) => new(new SlugcatStats.Name(slugcat));

    protected static Spear NewSpear(RainWorldGame game) => new(new AbstractSpear(game.world, null, default, game.GetNewID(), false), game.world);

    /// <summary>Runs frames until the condition holds, at most 200.</summary>
    protected static void RunUntil(RainWorldGame game, Func<bool> done)
    {
        for (int frame = 0; frame < 200 && !done(); frame++) game.Update();
    }
}
