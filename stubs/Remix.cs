// Stand-in for the game's Remix options menu: an options interface binds configurables and fills
// tabs with checkboxes and labels; MachineConnector keeps each mod's registered interface.
using System.Collections.Generic;
using Menu.Remix.MixedUI;
using UnityEngine;

namespace Menu.Remix
{
    public abstract class OptionInterface
    {
        public class ConfigHolder
        {
            /// <summary>
            /// Bind here only makes a Configurable holding the default; the game's ConfigHolder
            /// also keeps it, so its value is saved and loaded with the mod's settings.
            /// </summary>
            public Configurable<T> Bind<T>(string key, T defaultValue, ConfigurableInfo info) => new(key, defaultValue, info);
        }

        public readonly ConfigHolder config = new();
        public OpTab[] Tabs;
        public abstract void Initialize();
    }

    public class Configurable<T>(string key, T defaultValue, ConfigurableInfo info)
    {
        public readonly string key = key;
        public readonly T defaultValue = defaultValue;
        public readonly ConfigurableInfo info = info;
        public T Value = defaultValue;
    }

    public class ConfigurableInfo(string description)
    {
        public readonly string description = description;
    }
}

namespace Menu.Remix.MixedUI
{
    public class UIelement(Vector2 pos)
    {
        public Vector2 pos = pos;
    }

    public class OpTab(OptionInterface owner, string name)
    {
        public readonly OptionInterface owner = owner;
        public readonly string name = name;
        public readonly List<UIelement> items = new();
        public void AddItems(params UIelement[] elements) => items.AddRange(elements);
    }

    public class OpCheckBox(Configurable<bool> config, Vector2 pos) : UIelement(pos)
    {
        public readonly Configurable<bool> cfgEntry = config;
    }

    public class OpLabel(float posX, float posY, string text) : UIelement(new Vector2(posX, posY))
    {
        public string text = text;
    }
}

public static class MachineConnector
{
    static readonly Dictionary<string, Menu.Remix.OptionInterface> registered = new();
    public static void SetRegisteredOI(string modId, Menu.Remix.OptionInterface oi) => registered[modId] = oi;
    public static Menu.Remix.OptionInterface GetRegisteredOI(string modId) => registered[modId];
}
