/*
 * BepInEx entry point for the mod. The keybind is registered when the class loads, and OnEnable
 * only subscribes two OnModsInit handlers. The second handler runs the original, then registers
 * the options interface and every hook class once, guarded by IsInit. LoadResources adds a
 * selectable tail-speckle sprite to DressMySlugcat, only when that mod is active.
 */
using System;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using ImprovedInput;
using UnityEngine;

namespace SpearSlug
{
    [BepInPlugin(MOD_ID, MOD_NAME, VERSION)]
    class Plugin : BaseUnityPlugin
    {
        public const string MOD_ID = "Lorbetro.spearslugmod";
        public const string MOD_NAME = "Spearslug";
        public const string VERSION = "1.5.9";
        public const string AUTHORS = "Lorbetro";

        public static readonly bool LogOutPut = true;
        public static ManualLogSource ModLogger;

        /// <summary>
        /// Compared against SlugcatStats.Name.value by every hook that singles out this slugcat.
        /// </summary>
        public static readonly string SpearSlugName = "spearslug";
        /// <summary>
        /// The keybind id combines the mod id with the field name; the default keys are Q and
        /// joystick button 3.
        /// </summary>
        public static PlayerKeybind MakeSpear = PlayerKeybind.Register($"{MOD_ID}:{nameof(MakeSpear)}", MOD_NAME, "Make Spear", KeyCode.Q, KeyCode.Joystick1Button3);

        bool IsInit = false;

        Plugin()
        {
            Plugin.ModLogger = Logger;
        }

        public void OnEnable()
        {
            On.RainWorld.OnModsInit += Extras.WrapInit(LoadResources);
            On.RainWorld.OnModsInit += RainWorld_OnModsInit;
        }

        private void LoadResources(RainWorld rainWorld)
        {
            // The DressMySlugcat types are touched only inside this check, so the definition is
            // added only when that mod is in the active list.
            if (ModManager.ActiveMods.Any(mod => mod.id == "dressmyslugcat"))
            {
                DressMySlugcat.SpriteDefinitions.AddSprite(new DressMySlugcat.SpriteDefinitions.AvailableSprite
                {
                    Name = " TAILSPECKLES ",
                    Description = " Tail Speckles ",
                    GallerySprite = "tinyStar",
                    RequiredSprites = new() { "tinyStar" },
                    Slugcats = new() { SpearSlugName }
                });
            }
        }

        private void RainWorld_OnModsInit(On.RainWorld.orig_OnModsInit orig, RainWorld self)
        {
            orig(self);
            try
            {
                // IsInit is set only after every Init succeeds, so a later OnModsInit call returns
                // here instead of subscribing the hooks twice.
                if (IsInit) return;
                ModOptions.RegisterOI();
                Hooks.PlayerHooks.Init();
                Hooks.PlayerGraphicsHooks.Init();
                Hooks.SlugcatStatsHooks.Init();
                Hooks.SpearHooks.Init();
                Hooks.StoryGameSessionHooks.Init();

                MakeSpear.Description = "The key held to make Spearslug create a new spear. (Default: Q)";
                MakeSpear.SleepSuppressed = true;
                MakeSpear.MapSuppressed = true;

                IsInit = true;
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, which leaves IsInit false.
                Logger.LogError(ex);
                throw;
            }
        }
    }
}
