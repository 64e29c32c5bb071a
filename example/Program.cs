// The host's part, as BepInEx and the game do it: the mod is listed as active, its plug-in loaded
// and initialised, then a spearslug holds the MakeSpear key (Q) until it has made a spear.
using System;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using SpearSlug;
using UnityEngine;

string folder = AppContext.BaseDirectory;
ModManager.ActiveMods.Add(ModManager.Mod.FromFolder(folder));
foreach (BaseUnityPlugin plugin in Chainloader.LoadPlugins(Path.Combine(folder, "SpearSlug.dll")))
{
    var info = (BepInPlugin)Attribute.GetCustomAttribute(plugin.GetType(), typeof(BepInPlugin));
    Console.WriteLine($"Loaded plug-in {info.Name} {info.Version} ({info.GUID})");
}
new RainWorld().OnModsInit();

var game = new RainWorldGame(new SlugcatStats.Name("spearslug"));
Player player = game.SpawnPlayer();
Input.held.Add(KeyCode.Q);
int frame = 0;
while (player.grasps[0] == null && frame < 200)
{
    game.Update();
    frame++;
    if (frame % 10 == 0 && player.grasps[0] == null) Console.WriteLine($"frame {frame}: spear grown to {player.SpearSlug().spearProg:0.00}");
}
Input.held.Remove(KeyCode.Q);
game.Update();

if (player.grasps[0]?.grabbed is Spear spear)
{
    Console.WriteLine($"frame {frame}: the spearslug made a spear and holds it: needle type {spear.spearmasterNeedleType}, connected: {spear.spearmasterNeedle_hasConnection}");
}
else
{
    Console.WriteLine($"no spear after {frame} frames");
}
Console.WriteLine("sounds: " + string.Join(", ", game.room.soundsPlayed.Select(s => s.value)));
Console.WriteLine($"in the room: {game.room.updateList.OfType<WaterDrip>().Count()} drips, {game.room.updateList.OfType<Spark>().Count()} sparks");
RoomCamera.SpriteLeaser sLeaser = game.camera.spriteLeasers[0];
Console.WriteLine($"drawn: {sLeaser.sprites.Length} sprites, {sLeaser.sprites.Count(s => s.element.name == "tinyStar")} tail speckles");
