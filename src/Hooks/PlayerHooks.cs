/*
 * Tracks per-player spear state and runs the spearslug's spear-pulling ability. The constructor
 * hook gives every Player a PlayerEx in PlayerData, the table that the grab and graphics hooks
 * look up. GrabUpdate raises spearProg while the MakeSpear key is held under the right conditions
 * and lowers it after release. When spearProg reaches 1, it creates a spear, puts it in a free
 * hand and turns it into a needle. An IL patch lets the Artificer class mechanics also run for
 * this slugcat when apexPreditor is on, and Grabability makes weapons one-handed when duelWield is
 * on.
 */
using ImprovedInput;
using Mono.Cecil.Cil;
using MonoMod.Cil;
using MoreSlugcats;
using System;
using System.Runtime.CompilerServices;

namespace SpearSlug.Hooks
{
    public class PlayerHooks
    {
        /// <summary>
        /// Keyed weakly, so an entry goes away with its Player and needs no removal step; when a
        /// lookup finds nothing, the hooks fall through to the game's normal behaviour.
        /// </summary>
        public static ConditionalWeakTable<Player, PlayerEx> PlayerData = new ConditionalWeakTable<Player, PlayerEx>();

        public static void Init()
        {
            On.Player.ctor += Player_ctor;
            On.Player.GrabUpdate += Player_GrabUpdate;
            On.Player.Grabability += Player_Grabability;
            IL.Player.ClassMechanicsArtificer += Player_ClassMechanicsArtificer;
        }

        static void Player_ctor(On.Player.orig_ctor orig, Player self, AbstractCreature abstractCreature, World world)
        {
            orig.Invoke(self, abstractCreature, world);

            // Every Player gets an entry, not only spearslugs; the hooks check IsSpearSlug on it
            // before doing anything.
            PlayerData.Add(self, new PlayerEx(self));
        }

        public static void Player_GrabUpdate(On.Player.orig_GrabUpdate orig, Player self, bool eu)
        {
            orig.Invoke(self, eu);
            // True when there is no horizontal, jump or throw input, the main chunk is less than
            // half submerged, and vertical input is either none or, with MMF, up while not
            // climbing a beam, at a beam tip or standing on a beam.
            bool standingStill = self.input[0].x == 0 && !self.input[0].jmp && !self.input[0].thrw && self.mainBodyChunk.submersion < 0.5f && ((self.input[0].y == 0 || (ModManager.MMF && self.input[0].y == 1 && (((self.bodyMode != Player.BodyModeIndex.ClimbingOnBeam || self.animation == Player.AnimationIndex.BeamTip)) || self.animation == Player.AnimationIndex.StandOnBeam))));
            if (PlayerData.TryGetValue(self, out PlayerEx p))
            {
                if (p.IsSpearSlug)
                {
                    // After release, progress moves 5% of the way to 0 per update (1, 0.95, 0.9025
                    // …) and snaps to 0 below 0.025; this runs whether or not the player is
                    // standing still.
                    if (!self.IsPressed(Plugin.MakeSpear) && p.spearProg > 0.0f)
                    {
                        p.setSpearProgress(UnityEngine.Mathf.Lerp(p.spearProg, 0f, 0.05f));
                        if (p.spearProg < 0.025f)
                        {
                            p.setSpearProgress(0f);
                        }
                        else
                        {
                            // While progress is still decaying, the sound flag is cleared so the
                            // pull sound can play again on the next pull.
                            self.smSpearSoundReady = false;
                        }
                    }
                    if (standingStill)
                    {
                        // Grasp indices start at −1 for none found.
                        int edibleGrasp = -1;
                        int ammoGrasp = -1;
                        int swallowGrasp = -1;
                        int rifleGrasp = -1;
                        // Starting at −1, it ends as spears held minus one: −1 for none, 0 for
                        // one, 1 for two.
                        int spearsCount = -1; //This index is for both normal and dual-wielded spears
                        // Checks both hands for something edible, something swallowable, spears
                        // and, under MSC, a rifle or its ammo; the results gate spear-making when
                        // pickup is also held.
                        for (int i = 0; i < 2; i++)
                        {
                            if (self.grasps[i] != null)
                            {
                                if (self.grasps[i].grabbed is IPlayerEdible && (self.grasps[i].grabbed as IPlayerEdible).Edible)
                                {
                                    if (edibleGrasp == -1)
                                    {
                                        edibleGrasp = i;
                                    }
                                }
                                // A swallow target is recorded only when the stomach slot is empty
                                // and either nothing edible is held, or the food meter is full and
                                // the edible is neither a KarmaFlower nor a Mushroom.
                                if ((edibleGrasp == -1 || (self.FoodInStomach >= self.MaxFoodInStomach && !(self.grasps[edibleGrasp].grabbed is KarmaFlower) && !(self.grasps[edibleGrasp].grabbed is Mushroom))) && self.objectInStomach == null && self.CanBeSwallowed(self.grasps[i].grabbed) && swallowGrasp == -1)
                                {
                                    swallowGrasp = i;
                                }
                                if (self.grasps[i].grabbed is Spear)
                                {
                                    spearsCount++;
                                }
                                // Under MSC, a hand holding the rifle is not also checked as ammo.
                                if (ModManager.MSC)
                                {
                                    if ((self.grasps[i].grabbed is JokeRifle) && rifleGrasp == -1)
                                    {
                                        rifleGrasp = i;
                                    }
                                    else if ((JokeRifle.IsValidAmmo(self.grasps[i].grabbed) && ammoGrasp == -1))
                                    {
                                        ammoGrasp = i;
                                    }
                                }
                            }
                        }
                        // Needs the key held and a free hand. Without duelWield no spear may be
                        // held; with it, at most one. Pickup must be released, or else pressing it
                        // would do nothing else: nothing edible, no slug or spear moving on the
                        // back, nothing to swallow, an empty stomach, no rifle-and-ammo pair and
                        // no crafting.
                        if (self.IsPressed(Plugin.MakeSpear) && (self.grasps[0] == null || self.grasps[1] == null) && ((!ModOptions.duelWield.Value && spearsCount < 0) || (ModOptions.duelWield.Value && spearsCount <= 0)) && ((!self.input[0].pckp || (edibleGrasp <= -1 && ((self.slugOnBack == null || !self.slugOnBack.increment) && (self.spearOnBack == null || !self.spearOnBack.increment)) && (swallowGrasp <= -1 && self.objectInStomach == null) && (rifleGrasp <= -1 || ammoGrasp <= -1) && !self.craftingObject))))
                        {
                            // A fresh pull, with progress exactly 0, calls newSpearSlot before any
                            // growth.
                            if (p.spearProg == 0f)
                            {
                                p.newSpearSlot();
                            }
                            // Below 0.1, progress eases 10% toward 0.11, a target past the
                            // threshold, so it can cross it: 0, 0.011, 0.021 … After that it eases
                            // 5% toward 1, and smSpearSoundReady makes the pull sound play once.
                            if (p.spearProg < 0.1f)
                            {
                                p.setSpearProgress(UnityEngine.Mathf.Lerp(p.spearProg, 0.11f, 0.1f));
                            }
                            else
                            {
                                if (!self.smSpearSoundReady)
                                {
                                    self.smSpearSoundReady = true;
                                    self.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.SM_Spear_Pull, 0f, 1f, 1f + UnityEngine.Random.value * 0.5f);
                                }
                                p.setSpearProgress(UnityEngine.Mathf.Lerp(p.spearProg, 1f, 0.05f));
                            }
                            // The head shake grows linearly from nothing at 0.6 to a random push
                            // of length 2 at 1.
                            if (p.spearProg > 0.6f)
                            {
                                (self.graphicsModule as PlayerGraphics).head.vel += RWCustom.Custom.RNV() * ((p.spearProg - 0.6f) / 0.4f) * 2f;
                            }
                            // Easing toward 1 never reaches it, so anything above 0.95 snaps to 1,
                            // which lets the block below fire in the same update.
                            if (p.spearProg > 0.95f)
                            {
                                p.setSpearProgress(1f);
                            }
                            if (p.spearProg == 1f)
                            {
                                self.room.PlaySound(MoreSlugcatsEnums.MSCSoundID.SM_Spear_Grab, 0f, 1f, 0.5f + UnityEngine.Random.value * 1.5f);
                                self.smSpearSoundReady = false;
                                // Effects come from the middle tail segment, index Length / 2,
                                // which is 2 for four segments; drips travel toward body chunk 1.
                                UnityEngine.Vector2 tailPos = (self.graphicsModule as PlayerGraphics).tail[(self.graphicsModule as PlayerGraphics).tail.Length / 2].pos;
                                for (int j = 0; j < 4; j++)
                                {
                                    UnityEngine.Vector2 dripDir = RWCustom.Custom.DirVec(tailPos, self.bodyChunks[1].pos);
                                    self.room.AddObject(new WaterDrip(tailPos + RWCustom.Custom.RNV() * UnityEngine.Random.value * 1.5f, RWCustom.Custom.RNV() * 3f * UnityEngine.Random.value + dripDir * UnityEngine.Mathf.Lerp(2f, 6f, UnityEngine.Random.value), false));
                                }
                                for (int k = 0; k < 5; k++)
                                {
                                    UnityEngine.Vector2 sparkDir = RWCustom.Custom.RNV();
                                    self.room.AddObject(new Spark(tailPos + sparkDir * UnityEngine.Random.value * 40f, sparkDir * UnityEngine.Mathf.Lerp(4f, 30f, UnityEngine.Random.value), UnityEngine.Color.white, null, 4, 18));
                                }
                                // spearType is read before setSpearProgress(0), and
                                // Spear_makeNeedle receives this read value.
                                int spearType = p.spearType;
                                p.setSpearProgress(0f);
                                // The spear is added to the abstract room and realized before its
                                // physical chunk can be placed.
                                AbstractSpear abstractSpear = new AbstractSpear(self.room.world, null, self.room.GetWorldCoordinate(self.mainBodyChunk.pos), self.room.game.GetNewID(), false);
                                self.room.abstractRoom.AddEntity(abstractSpear);
                                abstractSpear.pos = self.abstractCreature.pos;
                                abstractSpear.RealizeInRoom();
                                UnityEngine.Vector2 spearPos = self.bodyChunks[0].pos;
                                UnityEngine.Vector2 spearDir = RWCustom.Custom.DirVec(self.bodyChunks[1].pos, self.bodyChunks[0].pos);
                                // When the body is more vertical than horizontal with chunk 0
                                // above chunk 1, the spear moves 5 units further toward chunk 0,
                                // its direction is reversed and tilted 0.4 toward flipDirection,
                                // and it is renormalized.
                                if (UnityEngine.Mathf.Abs(self.bodyChunks[0].pos.y - self.bodyChunks[1].pos.y) > UnityEngine.Mathf.Abs(self.bodyChunks[0].pos.x - self.bodyChunks[1].pos.x) && self.bodyChunks[0].pos.y > self.bodyChunks[1].pos.y)
                                {
                                    spearPos += RWCustom.Custom.DirVec(self.bodyChunks[1].pos, self.bodyChunks[0].pos) * 5f;
                                    spearDir *= -1f;
                                    spearDir.x += 0.4f * self.flipDirection;
                                    spearDir.Normalize();
                                }
                                abstractSpear.realizedObject.firstChunk.HardSetPosition(spearPos);
                                // Velocity is divided by the chunk's mass and capped at length 6.
                                abstractSpear.realizedObject.firstChunk.vel = UnityEngine.Vector2.ClampMagnitude((spearDir * 2f + RWCustom.Custom.RNV() * UnityEngine.Random.value) / abstractSpear.realizedObject.firstChunk.mass, 6f);
                                // If no hand is free at this point, the spear stays loose in the
                                // room.
                                if (self.FreeHand() > -1)
                                {
                                    self.SlugcatGrab(abstractSpear.realizedObject, self.FreeHand());
                                }
                                if (abstractSpear.type == AbstractPhysicalObject.AbstractObjectType.Spear)
                                {
                                    // needleFeed is passed to Spear_makeNeedle as true or false;
                                    // co-op colours also copy the speckle colour onto the needle.
                                    if (ModOptions.needleFeed.Value)
                                    {
                                        (abstractSpear.realizedObject as Spear).Spear_makeNeedle(spearType, true);
                                        if ((self.graphicsModule as PlayerGraphics).useJollyColor)
                                        {
                                            (abstractSpear.realizedObject as Spear).jollyCustomColor = p.speckleColor;
                                        }
                                    }
                                    else
                                    {
                                        (abstractSpear.realizedObject as Spear).Spear_makeNeedle(spearType, false);
                                    }
                                }
                                // Clears any throw request left from the pull, so it does not
                                // throw the new spear.
                                self.wantToThrow = 0;
                            }
                        }
                    }
                }
            }
        }

        public static void Player_ClassMechanicsArtificer(MonoMod.Cil.ILContext il)
        {
            var c = new MonoMod.Cil.ILCursor(il);

            // Finds the first SlugCatClass == Artificer comparison and stops after it, with its
            // bool on the stack. The delegate takes that bool and the player loaded by Ldarg 0 and
            // returns the combined result, so that branch also runs for spearslug when
            // apexPreditor is on. If nothing matches, the method is left unchanged.
            if (c.TryGotoNext(MoveType.After,
                x => x.MatchLdarg(0),
                x => x.MatchLdfld(typeof(Player).GetField("SlugCatClass")),
                x => x.MatchLdsfld(typeof(MoreSlugcatsEnums.SlugcatStatsName).GetField(nameof(MoreSlugcatsEnums.SlugcatStatsName.Artificer))),
                x => x.MatchCallOrCallvirt(typeof(ExtEnum<SlugcatStats.Name>).GetMethod("op_Equality"))
                ))
            {
                c.MoveAfterLabels();
                c.Emit(OpCodes.Ldarg, 0);
                c.EmitDelegate<Func<bool, Player, bool>>((bool isArtificer, Player self) =>
                {
                    return isArtificer || (self.SlugCatClass.value == Plugin.SpearSlugName && ModOptions.apexPreditor.Value);
                });
            }
        }

        private static Player.ObjectGrabability Player_Grabability(On.Player.orig_Grabability orig, Player self, PhysicalObject obj)
        {
            // For a spearslug with duelWield on, every Weapon is one-handed, so two can be held;
            // all other cases use the original.
            if (obj is Weapon && PlayerData.TryGetValue(self, out PlayerEx p))
            {
                if (p.IsSpearSlug && ModOptions.duelWield.Value)
                {
                    return Player.ObjectGrabability.OneHand;
                }
            }
            return orig.Invoke(self, obj);
        }
    }
}
