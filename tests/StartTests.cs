/*
 * Tests the SpearSlug mod's startup through the GameTest fixture, covering three areas:
 * initialising mods and running one frame of a spearslug story, registering the tail-speckle
 * sprite with DressMySlugcat, and registering the options interface. The tests use the fixture's
 * rainWorld and plugin fields and check static state such as PlayerHooks.PlayerData,
 * Plugin.MakeSpear and SpriteDefinitions.
 */
using System.Linq;
using System.Reflection;
using DressMySlugcat;
using Menu.Remix.MixedUI;
using SpearSlug;
using SpearSlug.Hooks;
using UnityEngine;

public class StartTests : GameTest
{
    [Fact]
    public void OnModsInit_attaches_the_hooks_once_and_sets_up_the_keybind()
    {
        rainWorld.OnModsInit();
        var game = Story("spearslug");
        Player player = game.SpawnPlayer();
        Input.held.Add(KeyCode.Q);
        // After one frame with Q held, the player must have a PlayerEx entry whose spearProg is
        // 0.011, compared to five decimal places.
        game.Update();

        Assert.True(PlayerHooks.PlayerData.TryGetValue(player, out PlayerEx ex));
        Assert.Equal(0.011f, ex.spearProg, 5);
        Assert.True(rainWorld.modsInitialized);
        Assert.Equal("The key held to make Spearslug create a new spear. (Default: Q)", Plugin.MakeSpear.Description);
        Assert.True(Plugin.MakeSpear.SleepSuppressed && Plugin.MakeSpear.MapSuppressed);
    }

    [Fact]
    public void DressMySlugcat_gets_the_tail_speckles_only_while_it_is_active()
    {
        // Exactly one sprite must be registered, named with its surrounding spaces and limited to
        // the spearslug slugcat.
        SpriteDefinitions.AvailableSprite sprite = Assert.Single(SpriteDefinitions.AvailableSprites);
        Assert.Equal((" TAILSPECKLES ", "spearslug"), (sprite.Name, sprite.Slugcats.Single()));

        // The same step, now that it is no longer active, adds nothing.
        plugin.GetType().GetMethod("LoadResources", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, [rainWorld]);
        Assert.Single(SpriteDefinitions.AvailableSprites);
    }

    [Fact]
    public void The_options_are_registered_with_a_checkbox_for_each()
    {
        var options = Assert.IsType<ModOptions>(MachineConnector.GetRegisteredOI(Plugin.MOD_ID));
        options.Initialize();

        // The test compares only the checkboxes on the single tab, in order, by their bound config
        // entries, and all four must default to false.
        var boxes = Assert.Single(options.Tabs).items.OfType<OpCheckBox>().Select(box => box.cfgEntry).ToArray();
        Assert.Equal([ModOptions.needleFeed, ModOptions.duelWield, ModOptions.apexPreditor, ModOptions.enableSlugpups], boxes);
        Assert.All(boxes, box => Assert.False(box.defaultValue));
    }
}
