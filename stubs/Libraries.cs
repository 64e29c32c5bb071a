// Stand-ins for three mods that this one uses: ImprovedInput (keybinds read from the keyboard),
// SlugBase (a character's colours from its JSON) and DressMySlugcat (its list of sprites).
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace ImprovedInput
{
    public class PlayerKeybind
    {
        static readonly Dictionary<string, PlayerKeybind> keybinds = new();
        public readonly string Id, Mod, Name;
        public readonly KeyCode Keyboard, Gamepad;
        public string Description;
        public bool SleepSuppressed, MapSuppressed;

        PlayerKeybind(string id, string mod, string name, KeyCode keyboard, KeyCode gamepad)
        {
            Id = id; Mod = mod; Name = name; Keyboard = keyboard; Gamepad = gamepad;
        }

        public static PlayerKeybind Register(string id, string mod, string name, KeyCode keyboard, KeyCode gamepad)
        {
            var keybind = new PlayerKeybind(id, mod, name, keyboard, gamepad);
            keybinds.Add(id, keybind);
            return keybind;
        }
    }

    public static class PlayerExtensions
    {
        /// <summary>
        /// The player is ignored and only the keyboard key is read, so every player counts as
        /// pressing it; ImprovedInput checks the bind for that player's own input.
        /// </summary>
        public static bool IsPressed(this Player player, PlayerKeybind keybind) => Input.GetKey(keybind.Keyboard);
    }
}

namespace SlugBase.DataTypes
{
    public static class PlayerColor
    {
        /// <summary>The colour in the slot of features.custom_colors in the character's JSON.</summary>
        public static Color GetCustomColor(PlayerGraphics graphics, int slot)
        {
            foreach (var mod in ModManager.ActiveMods)
            {
                string file = Path.Combine(mod.path, "slugbase", graphics.player.SlugCatClass.value + ".json");
                if (!File.Exists(file)) continue;
                string hex = JsonNode.Parse(File.ReadAllText(file))["features"]["custom_colors"][slot]["story"].GetValue<string>();
                float Channel(int at) => System.Convert.ToInt32(hex.Substring(at, 2), 16) / 255f;
                return new Color(Channel(1), Channel(3), Channel(5));
            }
            throw new FileNotFoundException("No SlugBase character " + graphics.player.SlugCatClass.value);
        }
    }
}

namespace SlugBase.Features { public static class FeatureTypes { } }

namespace DressMySlugcat
{
    public static class SpriteDefinitions
    {
        public static readonly List<AvailableSprite> AvailableSprites = new();
        public static void AddSprite(AvailableSprite sprite) => AvailableSprites.Add(sprite);

        public class AvailableSprite
        {
            public string Name, Description, GallerySprite;
            public List<string> RequiredSprites, Slugcats;
        }
    }
}
