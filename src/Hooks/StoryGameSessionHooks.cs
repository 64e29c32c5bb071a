/*
 * Detours the story session's slugpup cap getter so this mod's character can have its own cap.
 */
using MonoMod.RuntimeDetour;
using System;
using System.Reflection;

namespace SpearSlug.Hooks
{
    internal class StoryGameSessionHooks
    {
        public static void Init()
        {
            new Hook(typeof(StoryGameSession).GetProperty("slugPupMaxCount").GetGetMethod(), StoryGameSession_slugPupMaxCount_get);
        }
        public static int StoryGameSession_slugPupMaxCount_get(Func<StoryGameSession, int> orig, StoryGameSession self)
        {
           // The cap is 2 only for this character's saves with the option on; otherwise the
           // original getter decides.
           return self.saveStateNumber.value == Plugin.SpearSlugName && ModOptions.enableSlugpups.Value ? 2 : orig(self);
        }
    }
}
