/*
 * Changes spear spawn odds for the spearslug campaign; each hook compares the slugcat name and
 * otherwise defers to the original.
 */
using UnityEngine;

namespace SpearSlug.Hooks
{
    internal class SlugcatStatsHooks
    {
        public static void Init()
        {
            On.SlugcatStats.SpearSpawnModifier += SlugcatStats_SpearSpawnModifier;
            On.SlugcatStats.SpearSpawnExplosiveRandomChance += SlugcatStats_SpearSpawnExplosiveRandomChance;
            On.SlugcatStats.SpearSpawnElectricRandomChance += SlugcatStats_SpearSpawnElectricRandomChance;
        }

        /// <summary>
        /// Raising a chance below 1 to the power 0.8 makes it larger, e.g. 0.5 becomes about 0.57,
        /// while 0 and 1 stay the same. A null index goes to the original.
        /// </summary>
        public static float SlugcatStats_SpearSpawnModifier(On.SlugcatStats.orig_SpearSpawnModifier orig, SlugcatStats.Name index, float originalSpearChance)
        {
            return index?.value == Plugin.SpearSlugName ? Mathf.Pow(originalSpearChance, 0.8f) : orig.Invoke(index, originalSpearChance);
        }

        public static float SlugcatStats_SpearSpawnExplosiveRandomChance(On.SlugcatStats.orig_SpearSpawnExplosiveRandomChance orig, SlugcatStats.Name index)
        {
            return index?.value == Plugin.SpearSlugName ? 0.012f : orig.Invoke(index);
        }

        public static float SlugcatStats_SpearSpawnElectricRandomChance(On.SlugcatStats.orig_SpearSpawnElectricRandomChance orig, SlugcatStats.Name index)
        {
            return index?.value == Plugin.SpearSlugName ? 0.082f : orig.Invoke(index);
        }
    }
}
