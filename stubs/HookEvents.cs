// Stand-in for the game's generated hook assembly: for each method the mod hooks, the orig_ and
// hook_ delegates, and an event that makes a MonoMod Hook (On.*) or ILHook (IL.*) on that method.
using MonoMod.Cil;
using MonoMod.RuntimeDetour;
using UnityEngine;
using G = global::Player;
using PG = global::PlayerGraphics;

namespace On
{
    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit { add => Hook.Add(typeof(global::RainWorld), nameof(OnModsInit), value); remove => Hook.Remove(typeof(global::RainWorld), nameof(OnModsInit), value); }
    }

    public static class Player
    {
        public delegate void orig_ctor(G self, AbstractCreature abstractCreature, World world);
        public delegate void hook_ctor(orig_ctor orig, G self, AbstractCreature abstractCreature, World world);
        public static event hook_ctor ctor { add => Hook.Add(typeof(G), nameof(ctor), value); remove => Hook.Remove(typeof(G), nameof(ctor), value); }

        public delegate void orig_GrabUpdate(G self, bool eu);
        public delegate void hook_GrabUpdate(orig_GrabUpdate orig, G self, bool eu);
        public static event hook_GrabUpdate GrabUpdate { add => Hook.Add(typeof(G), nameof(GrabUpdate), value); remove => Hook.Remove(typeof(G), nameof(GrabUpdate), value); }

        public delegate G.ObjectGrabability orig_Grabability(G self, PhysicalObject obj);
        public delegate G.ObjectGrabability hook_Grabability(orig_Grabability orig, G self, PhysicalObject obj);
        public static event hook_Grabability Grabability { add => Hook.Add(typeof(G), nameof(Grabability), value); remove => Hook.Remove(typeof(G), nameof(Grabability), value); }
    }

    public static class PlayerGraphics
    {
        public delegate void orig_ctor(PG self, PhysicalObject ow);
        public delegate void hook_ctor(orig_ctor orig, PG self, PhysicalObject ow);
        public static event hook_ctor ctor { add => Hook.Add(typeof(PG), nameof(ctor), value); remove => Hook.Remove(typeof(PG), nameof(ctor), value); }

        public delegate void orig_InitiateSprites(PG self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
        public delegate void hook_InitiateSprites(orig_InitiateSprites orig, PG self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);
        public static event hook_InitiateSprites InitiateSprites { add => Hook.Add(typeof(PG), nameof(InitiateSprites), value); remove => Hook.Remove(typeof(PG), nameof(InitiateSprites), value); }

        public delegate void orig_DrawSprites(PG self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
        public delegate void hook_DrawSprites(orig_DrawSprites orig, PG self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos);
        public static event hook_DrawSprites DrawSprites { add => Hook.Add(typeof(PG), nameof(DrawSprites), value); remove => Hook.Remove(typeof(PG), nameof(DrawSprites), value); }

        public delegate void orig_AddToContainer(PG self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
        public delegate void hook_AddToContainer(orig_AddToContainer orig, PG self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);
        public static event hook_AddToContainer AddToContainer { add => Hook.Add(typeof(PG), nameof(AddToContainer), value); remove => Hook.Remove(typeof(PG), nameof(AddToContainer), value); }

        public delegate void orig_Update(PG self);
        public delegate void hook_Update(orig_Update orig, PG self);
        public static event hook_Update Update { add => Hook.Add(typeof(PG), nameof(Update), value); remove => Hook.Remove(typeof(PG), nameof(Update), value); }
    }

    public static class SlugcatStats
    {
        public delegate float orig_SpearSpawnModifier(global::SlugcatStats.Name index, float originalSpearChance);
        public delegate float hook_SpearSpawnModifier(orig_SpearSpawnModifier orig, global::SlugcatStats.Name index, float originalSpearChance);
        public static event hook_SpearSpawnModifier SpearSpawnModifier { add => Hook.Add(typeof(global::SlugcatStats), nameof(SpearSpawnModifier), value); remove => Hook.Remove(typeof(global::SlugcatStats), nameof(SpearSpawnModifier), value); }

        public delegate float orig_SpearSpawnExplosiveRandomChance(global::SlugcatStats.Name index);
        public delegate float hook_SpearSpawnExplosiveRandomChance(orig_SpearSpawnExplosiveRandomChance orig, global::SlugcatStats.Name index);
        public static event hook_SpearSpawnExplosiveRandomChance SpearSpawnExplosiveRandomChance { add => Hook.Add(typeof(global::SlugcatStats), nameof(SpearSpawnExplosiveRandomChance), value); remove => Hook.Remove(typeof(global::SlugcatStats), nameof(SpearSpawnExplosiveRandomChance), value); }

        public delegate float orig_SpearSpawnElectricRandomChance(global::SlugcatStats.Name index);
        public delegate float hook_SpearSpawnElectricRandomChance(orig_SpearSpawnElectricRandomChance orig, global::SlugcatStats.Name index);
        public static event hook_SpearSpawnElectricRandomChance SpearSpawnElectricRandomChance { add => Hook.Add(typeof(global::SlugcatStats), nameof(SpearSpawnElectricRandomChance), value); remove => Hook.Remove(typeof(global::SlugcatStats), nameof(SpearSpawnElectricRandomChance), value); }
    }

    public static class Spear
    {
        public delegate bool orig_Spear_NeedleCanFeed(global::Spear self);
        public delegate bool hook_Spear_NeedleCanFeed(orig_Spear_NeedleCanFeed orig, global::Spear self);
        public static event hook_Spear_NeedleCanFeed Spear_NeedleCanFeed { add => Hook.Add(typeof(global::Spear), nameof(Spear_NeedleCanFeed), value); remove => Hook.Remove(typeof(global::Spear), nameof(Spear_NeedleCanFeed), value); }

        public delegate bool orig_HitSomething(global::Spear self, SharedPhysics.CollisionResult result, bool eu);
        public delegate bool hook_HitSomething(orig_HitSomething orig, global::Spear self, SharedPhysics.CollisionResult result, bool eu);
        public static event hook_HitSomething HitSomething { add => Hook.Add(typeof(global::Spear), nameof(HitSomething), value); remove => Hook.Remove(typeof(global::Spear), nameof(HitSomething), value); }
    }
}

namespace IL
{
    public static class Player
    {
        /// <summary>
        /// In this stub, removing an IL edit throws; the game's generated IL events can remove a
        /// manipulator again.
        /// </summary>
        public static event ILContext.Manipulator ClassMechanicsArtificer { add => _ = new ILHook(Hook.Method(typeof(G), nameof(ClassMechanicsArtificer)), value); remove => throw new System.NotSupportedException("An IL edit stays until the game closes"); }
    }
}

namespace IL.MoreSlugcats { public static class MoreSlugcatsHooks { } }
