/*
 * Defines four on/off settings, each off by default, and shows them in the Remix options menu.
 * RegisterOI creates an instance and hands it to MachineConnector under the mod's ID; the
 * constructor binds the static Configurables, so they are null until RegisterOI has run.
 * Initialize then builds one tab with a checkbox per setting, labelled with its description.
 */
using Menu.Remix;
using Menu.Remix.MixedUI;
using UnityEngine;

namespace SpearSlug
{
    /// <summary>The options shown in the Remix menu. The hooks read these four switches.</summary>
    public class ModOptions : OptionInterface
    {
        public static Configurable<bool> needleFeed;
        public static Configurable<bool> duelWield;
        public static Configurable<bool> apexPreditor;
        public static Configurable<bool> enableSlugpups;

        ModOptions()
        {
            needleFeed = config.Bind(nameof(needleFeed), false, new ConfigurableInfo("Needles feed Spearslug while they stay connected"));
            duelWield = config.Bind(nameof(duelWield), false, new ConfigurableInfo("Hold a weapon in each hand, and grow a second spear"));
            apexPreditor = config.Bind(nameof(apexPreditor), false, new ConfigurableInfo("Spearslug gets the Artificer's mechanics"));
            enableSlugpups = config.Bind(nameof(enableSlugpups), false, new ConfigurableInfo("Up to two slugpups in the Spearslug campaign"));
        }

        public static void RegisterOI() => MachineConnector.SetRegisteredOI(Plugin.MOD_ID, new ModOptions());

        public override void Initialize()
        {
            OpTab tab = new OpTab(this, "Options");
            Tabs = new[] { tab };
            Configurable<bool>[] options = { needleFeed, duelWield, apexPreditor, enableSlugpups };
            for (int i = 0; i < options.Length; i++)
            {
                // Rows step down 40 units from 520, so the fourth option sits at 400; each label
                // is raised 3 units to line up with its box.
                float y = 520f - i * 40f;
                tab.AddItems(new OpCheckBox(options[i], new Vector2(20f, y)), new OpLabel(60f, y + 3f, options[i].info.description));
            }
        }
    }
}
