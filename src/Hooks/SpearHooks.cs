/*
 * Changes when needles thrown by the spearslug feed their thrower, and takes meat from creatures
 * that such feeding spears stick into. HitSomething asks NeedleCanFeed whether to act, then
 * removes one meat before the original hit code runs.
 */
using UnityEngine;

namespace SpearSlug.Hooks
{
    class SpearHooks
    {
        public static void Init()
        {
            On.Spear.Spear_NeedleCanFeed += Spear_Spear_NeedleCanFeed;
            On.Spear.HitSomething += Spear_HitSomething;
        }
        /// <summary>
        /// For a spearslug's needle with needleFeed on, feeding depends only on whether the needle
        /// still has its connection; all other spears use the original.
        /// </summary>
        public static bool Spear_Spear_NeedleCanFeed(On.Spear.orig_Spear_NeedleCanFeed orig, Spear self)
        {
            if (self.thrownBy != null && self.thrownBy is Player p && p.SlugCatClass.value == Plugin.SpearSlugName && self.spearmasterNeedle && ModOptions.needleFeed.Value)
            {
                return self.spearmasterNeedle_hasConnection;
            }
            else
            {
                return orig.Invoke(self);
            }
        }

        public static bool Spear_HitSomething(On.Spear.orig_HitSomething orig, Spear self, SharedPhysics.CollisionResult result, bool eu)
        {
            // SpearStick decides whether the hit sticks, with a random value between 0.55 and 0.62
            // passed in.
            if (result.obj is Creature thisCreature && thisCreature.SpearStick(self,
                    Mathf.Lerp(0.55f, 0.62f, Random.value),
                    result.chunk,
                    result.onAppendagePos,
                    self.firstChunk.vel))
            {
                if (ModManager.MSC
                    && self.Spear_NeedleCanFeed()
                    && !thisCreature.dead
                    && !(thisCreature is GarbageWorm)
                    && !(thisCreature is Deer))
                {
                    // No meat is taken for appendage hits on a DaddyLongLegs or Vulture, or when
                    // the thrower's food meter is full; the original hit code still runs on every
                    // path.
                    if ((thisCreature is DaddyLongLegs && result.onAppendagePos != null) || (thisCreature is Vulture && result.onAppendagePos != null) || self.thrownBy is Player thrower && thrower.FoodInStomach >= thrower.MaxFoodInStomach)
                    {
                        return orig.Invoke(self, result, eu);
                    }
                    // One meat is taken before orig runs, while any is left.
                    if (thisCreature.State.meatLeft > 0) thisCreature.State.meatLeft--;
                }
            }
            return orig.Invoke(self, result, eu);
        }
    }
}
