/*
 * Draws the spearslug's speckled tail and the spear that grows out of it, and reshapes its tail.
 * The constructor hook rebuilds the four tail segments and caches the body, speckle and tail
 * colours in the player's PlayerEx entry. InitiateSprites appends a grid of speckle sprites plus
 * one spear sprite after the game's own sprites and records their index range. AddToContainer
 * places that range in a layer, and DrawSprites positions and tints it every frame from spine
 * positions and spearProg, which the GrabUpdate hook raises and lowers. Each hook calls the
 * original method and adds work only for players whose PlayerEx entry has IsSpearSlug set.
 */
using SlugBase.DataTypes;
using System;
using UnityEngine;
using static UnityEngine.Mathf;

namespace SpearSlug.Hooks
{
    public class PlayerGraphicsHooks
    {
        /// <summary>
        /// Subscribes the five PlayerGraphics hooks; each call adds another subscription, so
        /// running it twice would make every hook's extra work happen twice.
        /// </summary>
        public static void Init()
        {
            On.PlayerGraphics.ctor += PlayerGraphics_ctor;
            On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
            On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
            On.PlayerGraphics.AddToContainer += PlayerGraphics_AddToContainer;
            On.PlayerGraphics.Update += PlayerGraphics_Update;
        }

        private static void PlayerGraphics_ctor(On.PlayerGraphics.orig_ctor orig, PlayerGraphics self, PhysicalObject ow)
        {
            orig.Invoke(self, ow);

            // Colours are read once here, from custom colour slots 0, 2 and 3, and DrawSprites
            // reuses them every frame.
            if (PlayerHooks.PlayerData.TryGetValue(self.player, out PlayerEx p) && p.IsSpearSlug)
            {
                p.bodyColor = PlayerColor.GetCustomColor(self, 0);
                p.speckleColor = PlayerColor.GetCustomColor(self, 2);
                p.tailColor = PlayerColor.GetCustomColor(self, 3);
                // Both branches taper the first argument 8, 6, 4, 2 from root to tip; pups get
                // half the second argument (2 then 3.5, instead of 4 then 7).
                if (self.player.playerState.isPup)
                {
                    // Only the root segment has no parent and a last float of 1; each later
                    // segment links to the one created before it.
                    self.tail[0] = new TailSegment(self, 8f, 2f, null, 0.85f, 1f, 1f, includeAsTerrainHeight: true);
                    self.tail[1] = new TailSegment(self, 6f, 3.5f, self.tail[0], 0.85f, 1f, 0.5f, includeAsTerrainHeight: true);
                    self.tail[2] = new TailSegment(self, 4f, 3.5f, self.tail[1], 0.85f, 1f, 0.5f, includeAsTerrainHeight: true);
                    self.tail[3] = new TailSegment(self, 2f, 3.5f, self.tail[2], 0.85f, 1f, 0.5f, includeAsTerrainHeight: true);
                }
                else
                {
                    self.tail[0] = new TailSegment(self, 8f, 4f, null, 0.85f, 1f, 1f, includeAsTerrainHeight: true);
                    self.tail[1] = new TailSegment(self, 6f, 7f, self.tail[0], 0.85f, 1f, 0.5f, includeAsTerrainHeight: true);
                    self.tail[2] = new TailSegment(self, 4f, 7f, self.tail[1], 0.85f, 1f, 0.5f, includeAsTerrainHeight: true);
                    self.tail[3] = new TailSegment(self, 2f, 7f, self.tail[2], 0.85f, 1f, 0.5f, includeAsTerrainHeight: true);
                }
            }
        }

        private static void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            PlayerEx p;
            if (PlayerHooks.PlayerData.TryGetValue(self.player, out p) && p.IsSpearSlug)
            {
                // tailinit stays false while the original runs, so any AddToContainer call made
                // during it skips the extra range, whose sprites do not exist yet.
                p.tailinit = false;
            }

            orig.Invoke(self, sLeaser, rCam);

            if (PlayerHooks.PlayerData.TryGetValue(self.player, out p) && p.IsSpearSlug)
            {
                // The extra sprites start right after whatever the original created, so their
                // indices hold whatever that count is.
                p.startSprite = sLeaser.sprites.Length;
                p.rows = 4;
                p.lines = 3;
                p.offset = 3; // Lower = Gradient++

                // 4 rows by 3 lines gives 12 speckles plus 1 spear sprite, 13 in all: the spear
                // sprite sits at startSprite + 12 and endSprite ends up at startSprite + 13.
                p.numberOfSprites = p.rows * p.lines + 1;

                // Called once rows and lines are assigned and before the spear sprite's element is
                // chosen from spearType below.
                p.newSpearSlot();

                Array.Resize(ref sLeaser.sprites, sLeaser.sprites.Length + p.numberOfSprites);
                p.endSprite = sLeaser.sprites.Length;

                for (int i = p.startSprite; i < sLeaser.sprites.Length; i++)
                {
                    sLeaser.sprites[i] = new FSprite("tinyStar", true);
                }

                // The element name cycles through three variants: spearType 0 gives BioSpear1 and
                // spearType 4 gives BioSpear2. anchorY 0 makes the sprite extend from its position
                // instead of centring on it.
                sLeaser.sprites[p.startSprite + p.rows * p.lines] = new FSprite("BioSpear" + (p.spearType % 3 + 1).ToString(), true);
                sLeaser.sprites[p.startSprite + p.rows * p.lines].anchorY = 0f;

                // Set only once every new slot holds a sprite; AddToContainer is then called again
                // so the new range gets placed.
                p.tailinit = true;
                self.AddToContainer(sLeaser, rCam, null);
            }
        }

        private static void PlayerGraphics_AddToContainer(On.PlayerGraphics.orig_AddToContainer orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
        {
            orig.Invoke(self, sLeaser, rCam, newContainer);

            if (PlayerHooks.PlayerData.TryGetValue(self.player, out PlayerEx p))
            {
                if (p.IsSpearSlug && p.tailinit)
                {
                    // A null container means the default Midground layer.
                    if (newContainer == null) newContainer = rCam.ReturnFContainer("Midground");
                    for (int i = p.startSprite; i < p.endSprite; i++)
                    {
                        newContainer.AddChild(sLeaser.sprites[i]);
                        // Each extra sprite goes in front of sprite 0; DrawSprites later moves
                        // sprite 2 behind sprite 0 every frame.
                        sLeaser.sprites[i].MoveInFrontOfOtherNode(sLeaser.sprites[0]);
                    }
                }
            }
        }

        private static void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            orig.Invoke(self, sLeaser, rCam, timeStacker, camPos);

            if (PlayerHooks.PlayerData.TryGetValue(self.player, out PlayerEx p))
            {
                if (p.IsSpearSlug)
                {
                    // Sprite 2 is treated as the tail mesh; if it is another kind of sprite,
                    // recolouring is skipped and only the speckles are drawn.
                    if (sLeaser.sprites[2] is TriangleMesh tail)
                    {
                        sLeaser.sprites[2].MoveBehindOtherNode(sLeaser.sprites[0]);
                        // The array is reallocated only when it is missing or sized differently
                        // from the vertices, so there is exactly one colour per vertex.
                        if (tail.verticeColors == null || tail.verticeColors.Length != tail.vertices.Length)
                        {
                            tail.verticeColors = new Color[tail.vertices.Length];
                        }
                        tail.customColor = true;
                        // The first two vertices take the body colour; later ones blend toward the
                        // tail colour by (1.5i − n/2)/n. For n = 14, vertex 2 gives (3 − 7)/14,
                        // below 0, which Color.Lerp clamps to pure body colour, and vertex 13
                        // gives 12.5/14, about 0.89 tail colour.
                        for (int i = tail.verticeColors.Length - 1; i >= 0; i--)
                        {
                            if (i > tail.verticeColors.Length - 1)
                            {
                                tail.verticeColors[i] = p.tailColor;
                            }
                            else if (i < 2)
                            {
                                tail.verticeColors[i] = p.bodyColor;
                            }
                            else
                            {
                                tail.verticeColors[i] = Color.Lerp(p.bodyColor, p.tailColor, (i * 1.5f - tail.verticeColors.Length / 2f) / tail.verticeColors.Length);
                            }
                        }
                        // Refresh pushes the new vertex colours to the mesh.
                        tail.Refresh();
                    }

                    // Each row samples one point on the spine. With 4 rows and offset 3, row_prog
                    // is row/6, so rows run 0, 1/6, 1/3, 1/2, and spinePos runs from 0.44 for row
                    // 0 to about 0.79 for row 3.
                    for (int row = 0; row < p.rows; row++)
                    {
                        float row_prog = InverseLerp(0f, p.rows - 1 + p.offset, row);
                        float spinePos = Lerp(0.4f, 0.95f, Pow(row_prog, 0.8f)) * 1.1f;
                        PlayerGraphics.PlayerSpineData spineData = self.SpinePosition(spinePos, timeStacker);

                        // The blend weight is 0.2 + 0.8·√row_prog at rest and reaches 1 as
                        // spearProg reaches 1: row 0 goes from 0.2 to 1.0, row 3 from about 0.77
                        // to 1.0. Under custom or co-op colours the target is the speckle colour
                        // itself; otherwise it whitens as spearProg rises.
                        Color rowColor = Color.Lerp(p.bodyColor, (PlayerGraphics.CustomColorsEnabled() || (ModManager.CoopAvailable && self.useJollyColor)) ? p.speckleColor : Color.Lerp(p.speckleColor, Color.white, p.spearProg), 0.2f + (0.8f * Pow(row_prog, 0.5f) + (0.8f - 0.8f * Pow(row_prog, 0.5f)) * p.spearProg));

                        for (int line = 0; line < p.lines; line++)
                        {
                            float perc = (line + (((row % 2) != 0) ? 0f : 0.5f)) / (p.lines - 1);
                            perc = -1 + 2 * perc;
                            if (perc < -1) perc += 2;
                            else if (perc > 1) perc -= 2;
                            // The 0.6 power pushes spots toward the edges while keeping their
                            // sign, e.g. 0.5 becomes about 0.66.
                            perc = Sign(perc) * Pow(Abs(perc), 0.6f);
                            Vector2 spotPos = spineData.pos + spineData.perp * spineData.rad * perc;
                            sLeaser.sprites[p.startSprite + row * p.lines + line].x = spotPos.x - camPos.x;
                            sLeaser.sprites[p.startSprite + row * p.lines + line].y = spotPos.y - camPos.y;
                            sLeaser.sprites[p.startSprite + row * p.lines + line].color = rowColor;
                            sLeaser.sprites[p.startSprite + row * p.lines + line].rotation = RWCustom.Custom.VecToDeg(spineData.dir);
                            // Width is full for |perc| up to 0.4 and shrinks to 0 at the edge;
                            // 0.66 gives about 0.57.
                            sLeaser.sprites[p.startSprite + row * p.lines + line].scaleX = RWCustom.Custom.LerpMap(Mathf.Abs(perc), 0.4f, 1f, 1f, 0f);
                            sLeaser.sprites[p.startSprite + row * p.lines + line].scaleY = 1f;
                            // During a pull, the chosen spot grows to 1 + 2·spearProg (3 times at
                            // full) and its four grid neighbours to 1 + spearProg (2 times at
                            // full).
                            if (p.spearProg > 0.0f)
                            {
                                if (row == p.spearRow && line == p.spearLine)
                                {
                                    sLeaser.sprites[p.startSprite + row * p.lines + line].scaleX *= 1f + (p.spearProg * 2f);
                                    sLeaser.sprites[p.startSprite + row * p.lines + line].scaleY *= 1f + (p.spearProg * 2f);
                                }
                                else if ((row == p.spearRow + 1 && line == p.spearLine) ||
                                        (row == p.spearRow - 1 && line == p.spearLine) ||
                                        (row == p.spearRow && line == p.spearLine + 1) ||
                                        (row == p.spearRow && line == p.spearLine - 1))
                                {
                                    sLeaser.sprites[p.startSprite + row * p.lines + line].scaleX *= 1 + p.spearProg;
                                    sLeaser.sprites[p.startSprite + row * p.lines + line].scaleY *= 1 + p.spearProg;
                                }
                            }
                            // The spear sprite follows the chosen spot even at rest; with
                            // spearProg 0 its scaleY below is 0, so it has no height.
                            if (row == p.spearRow && line == p.spearLine)
                            {
                                sLeaser.sprites[p.startSprite + p.lines * p.rows].x = spotPos.x - camPos.x;
                                sLeaser.sprites[p.startSprite + p.lines * p.rows].y = spotPos.y - camPos.y;
                                // With needleFeed on, the spear is tinted with the speckle colour
                                // under custom or co-op colours and with the row colour otherwise;
                                // with it off, the palette's black is used.
                                if (ModOptions.needleFeed.Value && (PlayerGraphics.CustomColorsEnabled() || (ModManager.CoopAvailable && self.useJollyColor)))
                                {
                                    sLeaser.sprites[p.startSprite + p.lines * p.rows].color = p.speckleColor;
                                }
                                else if (ModOptions.needleFeed.Value)
                                {
                                    sLeaser.sprites[p.startSprite + p.lines * p.rows].color = rowColor;
                                }
                                else
                                {
                                    sLeaser.sprites[p.startSprite + p.lines * p.rows].color = rCam.currentPalette.blackColor;
                                }
                                Vector2 perpDir = RWCustom.Custom.PerpendicularVector(spineData.dir);
                                // A perpendicular that points noticeably upward is reversed, so
                                // the spear points downward from the spine.
                                if (perpDir.normalized.y > 0.35f)
                                {
                                    perpDir.y *= -1f;
                                    perpDir.x *= -1f;
                                }
                                sLeaser.sprites[p.startSprite + p.lines * p.rows].rotation = RWCustom.Custom.VecToDeg(perpDir);
                                // Negative height with anchorY 0 flips the sprite across its
                                // anchor, and its length grows linearly to half the element's
                                // height at spearProg 1.
                                sLeaser.sprites[p.startSprite + p.lines * p.rows].scaleY = -p.spearProg * 0.5f;
                                // The element is reassigned every frame from the current
                                // spearType, so a change to spearType after InitiateSprites shows
                                // without rebuilding the sprites.
                                sLeaser.sprites[p.startSprite + p.lines * p.rows].element = Futile.atlasManager.GetElementWithName("BioSpear" + (p.spearType % 3 + 1).ToString());
                            }
                        }
                    }
                }
            }
        }

        public static void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
        {
            orig.Invoke(self);

            // Skipped while the player is in no room.
            if (self.player.room != null)
            {
                if (PlayerHooks.PlayerData.TryGetValue(self.player, out PlayerEx p))
                {
                    if (p.IsSpearSlug)
                    {
                        if (p.spearProg > 0.1f)
                        {
                            // blink is reset to 5 on every update while spearProg is above 0.1, so
                            // it stays up for the whole pull.
                            self.blink = 5;
                        }
                    }
                }
            }
        }
    }
}
