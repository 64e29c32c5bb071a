using System;

namespace SpearSlug
{
    public static class Extras
    {
        /// <summary>
        /// Wraps an init step as an OnModsInit hook: it calls orig, then the step, the first time only.
        /// </summary>
        public static On.RainWorld.hook_OnModsInit WrapInit(Action<RainWorld> loadResources)
        {
            bool done = false;
            return (orig, self) =>
            {
                orig(self);
                if (done) return;
                done = true;
                loadResources(self);
            };
        }
    }
}
