// Stand-in for the game (Rain World with its Downpour content): only the classes and members that
// the mod touches, each doing the plain thing its name says, and what a host needs to run a frame.
// The methods that the mod hooks run their bodies through MonoMod's Hook.Run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using MonoMod.RuntimeDetour;
using MoreSlugcats;
using RWCustom;
using UnityEngine;

public class RainWorld
{
    public bool modsInitialized;
    public void OnModsInit() => Hook.Run(MethodBase.GetCurrentMethod(), (Action<RainWorld>)(_ => modsInitialized = true), this);
}

public static class ModManager
{
    /// <summary>
    /// MSC and MMF start true here, as if both mods were always active; in the game they follow the
    /// active mod list.
    /// </summary>
    public static bool MSC = true, MMF = true, CoopAvailable;
    public static readonly List<Mod> ActiveMods = new();

    public record Mod(string id, string path)
    {
        /// <summary>The mod in a folder, as its modinfo.json names it.</summary>
        public static Mod FromFolder(string path) => new(JsonNode.Parse(File.ReadAllText(Path.Combine(path, "modinfo.json")))["id"].GetValue<string>(), path);
    }
}

public class ExtEnum<T> where T : ExtEnum<T>
{
    public readonly string value;
    public ExtEnum(string value) => this.value = value;
    public static bool operator ==(ExtEnum<T> a, ExtEnum<T> b) => a?.value == b?.value;
    public static bool operator !=(ExtEnum<T> a, ExtEnum<T> b) => !(a == b);
}

public class SoundID(string value) : ExtEnum<SoundID>(value);

public class SlugcatStats
{
    public class Name(string value) : ExtEnum<Name>(value);

    public static float SpearSpawnModifier(Name index, float originalSpearChance) =>
        (float)Hook.Run(MethodBase.GetCurrentMethod(), (Func<Name, float, float>)((_, chance) => chance), index, originalSpearChance);

    // Explosive and electric spears come with the Downpour content.
    public static float SpearSpawnExplosiveRandomChance(Name index) =>
        (float)Hook.Run(MethodBase.GetCurrentMethod(), (Func<Name, float>)(_ => ModManager.MSC ? 0.008f : 0f), index);

    public static float SpearSpawnElectricRandomChance(Name index) =>
        (float)Hook.Run(MethodBase.GetCurrentMethod(), (Func<Name, float>)(_ => ModManager.MSC ? 0.02f : 0f), index);
}

namespace MoreSlugcats
{
    public static class MoreSlugcatsEnums
    {
        public static class SlugcatStatsName
        {
            public static readonly SlugcatStats.Name Artificer = new("Artificer"), Spear = new("Spear");
        }

        public static class MSCSoundID
        {
            public static readonly SoundID SM_Spear_Pull = new("SM_Spear_Pull"), SM_Spear_Grab = new("SM_Spear_Grab");
        }
    }

    public class JokeRifle(AbstractPhysicalObject apo) : PhysicalObject(apo, 1, 0.4f)
    {
        public static bool IsValidAmmo(PhysicalObject obj) => obj is Weapon;
    }
}

namespace RWCustom
{
    public static class Custom
    {
        public static Vector2 RNV()
        {
            float angle = UnityEngine.Random.value * 2f * MathF.PI;
            return new(MathF.Sin(angle), MathF.Cos(angle));
        }

        public static Vector2 DirVec(Vector2 from, Vector2 to) => (to - from).normalized;
        public static Vector2 PerpendicularVector(Vector2 v) => new Vector2(-v.y, v.x).normalized;
        public static float VecToDeg(Vector2 v) => MathF.Atan2(v.x, v.y) * 180f / MathF.PI;
        public static float LerpMap(float v, float fromA, float fromB, float toA, float toB) => Mathf.Lerp(toA, toB, Mathf.InverseLerp(fromA, fromB, v));
    }
}

public class RainWorldGame
{
    public readonly StoryGameSession session;
    public readonly World world;
    public readonly Room room;
    public readonly RoomCamera camera = new();
    int lastID;

    /// <summary>A story session as the given slugcat, in one room seen by one camera.</summary>
    public RainWorldGame(SlugcatStats.Name storyCampaign)
    {
        session = new StoryGameSession(storyCampaign);
        world = new World(this);
        room = new Room(world, new AbstractRoom(0));
    }

    public EntityID GetNewID() => new(++lastID);

    /// <summary>The session's player in the room, with its graphics and the camera's sprites for them.</summary>
    public Player SpawnPlayer(bool isPup = false)
    {
        var abstractPlayer = new AbstractCreature(world, new WorldCoordinate(room.abstractRoom.index, 10, 5), GetNewID());
        abstractPlayer.state = new PlayerState { isPup = isPup };
        room.abstractRoom.AddEntity(abstractPlayer);
        var player = new Player(abstractPlayer, world);
        room.AddObject(player);
        player.graphicsModule = new PlayerGraphics(player);
        _ = new RoomCamera.SpriteLeaser((PlayerGraphics)player.graphicsModule, camera);
        return player;
    }

    /// <summary>One frame: each player and its graphics update, then the camera draws.</summary>
    public void Update()
    {
        foreach (Player player in room.updateList.OfType<Player>().ToList())
        {
            player.Update(false);
            ((PlayerGraphics)player.graphicsModule).Update();
        }
        camera.DrawUpdate(1f);
    }
}

public class StoryGameSession(SlugcatStats.Name saveStateNumber)
{
    public readonly SlugcatStats.Name saveStateNumber = saveStateNumber;

    // Slugpups come with the Downpour content, one at a time.
    public int slugPupMaxCount => (int)Hook.Run(MethodBase.GetCurrentMethod(), (Func<StoryGameSession, int>)(_ => ModManager.MSC ? 1 : 0), this);
}

public class World(RainWorldGame game)
{
    public readonly RainWorldGame game = game;
}

public class AbstractRoom(int index)
{
    public readonly int index = index;
    public Room realizedRoom;
    public readonly List<AbstractPhysicalObject> entities = new();

    public void AddEntity(AbstractPhysicalObject entity)
    {
        entities.Add(entity);
        entity.Room = this;
    }
}

public class Room
{
    public readonly World world;
    public readonly AbstractRoom abstractRoom;
    public readonly List<UpdatableAndDeletable> updateList = new();
    public readonly List<SoundID> soundsPlayed = new();
    public RainWorldGame game => world.game;

    public Room(World world, AbstractRoom abstractRoom)
    {
        this.world = world;
        this.abstractRoom = abstractRoom;
        abstractRoom.realizedRoom = this;
    }

    public void AddObject(UpdatableAndDeletable obj)
    {
        obj.room = this;
        updateList.Add(obj);
    }

    /// <summary>
    /// This only records the sound's ID in soundsPlayed and ignores pan, volume and pitch; the game
    /// plays the sound through the room's audio.
    /// </summary>
    public void PlaySound(SoundID soundId, float pan, float vol, float pitch) => soundsPlayed.Add(soundId);

    // A tile is 20 units square.
    public WorldCoordinate GetWorldCoordinate(Vector2 pos) => new(abstractRoom.index, (int)(pos.x / 20f), (int)(pos.y / 20f));
}

public struct WorldCoordinate(int room, int x, int y)
{
    public int room = room, x = x, y = y;
}

public struct EntityID(int number)
{
    public int number = number;
}

public class AbstractPhysicalObject(World world, AbstractPhysicalObject.AbstractObjectType type, PhysicalObject realizedObject, WorldCoordinate pos, EntityID ID)
{
    public enum AbstractObjectType { Creature, Spear }
    public World world = world;
    public AbstractObjectType type = type;
    public PhysicalObject realizedObject = realizedObject;
    public WorldCoordinate pos = pos;
    public EntityID ID = ID;
    public AbstractRoom Room;
}

public class AbstractCreature(World world, WorldCoordinate pos, EntityID ID) : AbstractPhysicalObject(world, AbstractObjectType.Creature, null, pos, ID)
{
    public CreatureState state = new();
}

public class AbstractSpear(World world, Spear realizedObject, WorldCoordinate pos, EntityID ID, bool explosive)
    : AbstractPhysicalObject(world, AbstractObjectType.Spear, realizedObject, pos, ID)
{
    public bool explosive = explosive;

    /// <summary>Makes the spear, if it isn't yet, and adds it to its room.</summary>
    public void RealizeInRoom()
    {
        realizedObject ??= new Spear(this, world);
        Room.realizedRoom.AddObject(realizedObject);
    }
}

public class CreatureState
{
    public int meatLeft;
}

public class PlayerState : CreatureState
{
    public bool isPup;
}

public class UpdatableAndDeletable
{
    public Room room;
}

public class BodyChunk(PhysicalObject owner, Vector2 pos, float rad, float mass)
{
    public readonly PhysicalObject owner = owner;
    public Vector2 pos = pos, vel;
    public float rad = rad, mass = mass, submersion;
    public void HardSetPosition(Vector2 newPos) => pos = newPos;
}

public class PhysicalObject : UpdatableAndDeletable
{
    public class Appendage { public class Pos { } }

    public readonly AbstractPhysicalObject abstractPhysicalObject;
    public readonly BodyChunk[] bodyChunks;
    public GraphicsModule graphicsModule;
    public BodyChunk firstChunk => bodyChunks[0];

    /// <summary>The object's chunks start in the middle of its tile.</summary>
    public PhysicalObject(AbstractPhysicalObject apo, int chunks, float mass)
    {
        abstractPhysicalObject = apo;
        var middle = new Vector2(apo.pos.x * 20f + 10f, apo.pos.y * 20f + 10f);
        bodyChunks = Enumerable.Range(0, chunks).Select(_ => new BodyChunk(this, middle, 8f, mass)).ToArray();
    }
}

public static class SharedPhysics
{
    public struct CollisionResult
    {
        public PhysicalObject obj;
        public BodyChunk chunk;
        public PhysicalObject.Appendage.Pos onAppendagePos;
    }
}

public class Creature(AbstractCreature abstractCreature, World world, int chunks = 1) : PhysicalObject(abstractCreature, chunks, 0.5f)
{
    public class Grasp(Creature grabber, PhysicalObject grabbed, int graspUsed)
    {
        public Creature grabber = grabber;
        public PhysicalObject grabbed = grabbed;
        public int graspUsed = graspUsed;
    }

    public Grasp[] grasps = new Grasp[2];
    public bool dead;
    public AbstractCreature abstractCreature => (AbstractCreature)abstractPhysicalObject;
    public CreatureState State => abstractCreature.state;
    public BodyChunk mainBodyChunk => bodyChunks[0];

    /// <summary>A weapon sticks where it hits a body chunk or an appendage.</summary>
    public virtual bool SpearStick(Weapon source, float dmg, BodyChunk chunk, PhysicalObject.Appendage.Pos appPos, Vector2 direction) => chunk != null || appPos != null;
}

public class Lizard(AbstractCreature ac, World world) : Creature(ac, world);
public class GarbageWorm(AbstractCreature ac, World world) : Creature(ac, world);
public class Deer(AbstractCreature ac, World world) : Creature(ac, world);
public class DaddyLongLegs(AbstractCreature ac, World world) : Creature(ac, world);
public class Vulture(AbstractCreature ac, World world) : Creature(ac, world);
public class OverseerAbstractAI { }

public class Player : Creature
{
    public enum ObjectGrabability { CantGrab, OneHand, BigOneHand, TwoHands }
    public enum BodyModeIndex { Default, ClimbingOnBeam }
    public enum AnimationIndex { None, BeamTip, StandOnBeam }

    public struct InputPackage
    {
        public int x, y;
        public bool jmp, thrw, pckp;
    }

    public class SlugOnBack { public bool increment; }
    public class SpearOnBack { public bool increment; }

    public SlugcatStats.Name SlugCatClass;
    public InputPackage[] input = new InputPackage[10];
    public BodyModeIndex bodyMode;
    public AnimationIndex animation;
    public bool smSpearSoundReady, craftingObject;
    public int FoodInStomach, MaxFoodInStomach = 7, flipDirection = 1, wantToThrow;
    public AbstractPhysicalObject objectInStomach;
    public SlugOnBack slugOnBack;
    public SpearOnBack spearOnBack;
    public PlayerState playerState => (PlayerState)State;

    /// <summary>The player of the session's slugcat, standing with its head chunk above its hips.</summary>
    public Player(AbstractCreature abstractCreature, World world) : base(abstractCreature, world, 2)
    {
        Hook.Run(MethodBase.GetCurrentMethod(), (Action<Player, AbstractCreature, World>)((_, _, w) =>
        {
            SlugCatClass = w.game.session.saveStateNumber;
            bodyChunks[0].pos += new Vector2(0f, 17f);
        }), this, abstractCreature, world);
    }

    public void Update(bool eu)
    {
        GrabUpdate(eu);
        // Each frame the stub runs only grabbing and the Artificer check; the game's Player.Update
        // also runs movement, input and the rest of the player's logic.
        if (ModManager.MSC) ClassMechanicsArtificer();
    }

    /// <summary>What is held moves with the body.</summary>
    public void GrabUpdate(bool eu) => Hook.Run(MethodBase.GetCurrentMethod(), (Action<Player, bool>)((_, _) =>
    {
        foreach (Grasp grasp in grasps.Where(g => g != null)) grasp.grabbed.firstChunk.HardSetPosition(mainBodyChunk.pos);
    }), this, eu);

    /// <summary>The Artificer's explosive jump: jump and pickup together throw it upward in sparks.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ClassMechanicsArtificer()
    {
        if (SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Artificer && input[0].jmp && input[0].pckp)
        {
            mainBodyChunk.vel.y += 10f;
            room.AddObject(new Spark(mainBodyChunk.pos, new Vector2(0f, -10f), Color.white, null, 4, 18));
        }
    }

    public ObjectGrabability Grabability(PhysicalObject obj) => (ObjectGrabability)Hook.Run(MethodBase.GetCurrentMethod(),
        (Func<Player, PhysicalObject, ObjectGrabability>)((_, o) => o is Weapon ? ObjectGrabability.BigOneHand : ObjectGrabability.OneHand), this, obj);

    public int FreeHand() => Array.IndexOf(grasps, null);

    /// <summary>Takes the object in that hand. Only one big object fits in the hands: another drops it.</summary>
    public void SlugcatGrab(PhysicalObject obj, int graspUsed)
    {
        Grasp other = grasps[1 - graspUsed];
        if (other != null && Grabability(obj) == ObjectGrabability.BigOneHand && Grabability(other.grabbed) == ObjectGrabability.BigOneHand) grasps[1 - graspUsed] = null;
        grasps[graspUsed] = new Grasp(this, obj, graspUsed);
    }

    /// <summary>
    /// This stub refuses every Weapon, while the game lets a slugcat swallow rocks, which are
    /// weapons there.
    /// </summary>
    public bool CanBeSwallowed(PhysicalObject obj) => obj is not Creature && obj is not Weapon;
}

public interface IPlayerEdible
{
    bool Edible { get; }
}

public class KarmaFlower(AbstractPhysicalObject apo) : PhysicalObject(apo, 1, 0.1f), IPlayerEdible
{
    public int bites = 1;
    public bool Edible => bites > 0;
}

public class Mushroom(AbstractPhysicalObject apo) : PhysicalObject(apo, 1, 0.05f), IPlayerEdible
{
    public int bites = 1;
    public bool Edible => bites > 0;
}

public class Weapon(AbstractPhysicalObject apo, float mass) : PhysicalObject(apo, 1, mass)
{
    public Creature thrownBy;
}

public class Spear(AbstractPhysicalObject abstractSpear, World world) : Weapon(abstractSpear, 0.07f)
{
    public bool spearmasterNeedle, spearmasterNeedle_hasConnection;
    public int spearmasterNeedleType;
    public Color? jollyCustomColor;

    /// <summary>Makes the spear a needle of that type; an active one stays connected to its maker.</summary>
    public void Spear_makeNeedle(int type, bool active)
    {
        spearmasterNeedle = true;
        spearmasterNeedleType = type;
        spearmasterNeedle_hasConnection = active;
    }

    /// <summary>A connected needle feeds the Spearmaster that threw it.</summary>
    public bool Spear_NeedleCanFeed() => (bool)Hook.Run(MethodBase.GetCurrentMethod(), (Func<Spear, bool>)(_ =>
        spearmasterNeedle && spearmasterNeedle_hasConnection && thrownBy is Player p && p.SlugCatClass == MoreSlugcatsEnums.SlugcatStatsName.Spear), this);

    /// <summary>A spear that sticks into a creature kills it.</summary>
    public bool HitSomething(SharedPhysics.CollisionResult result, bool eu) => (bool)Hook.Run(MethodBase.GetCurrentMethod(), (Func<Spear, SharedPhysics.CollisionResult, bool, bool>)((_, r, _) =>
    {
        // In this stub any spear that sticks kills at once; in the game a spear hit deals damage
        // through the creature's Violence method rather than setting dead directly.
        if (r.obj is not Creature creature || !creature.SpearStick(this, 1f, r.chunk, r.onAppendagePos, firstChunk.vel)) return false;
        creature.dead = true;
        return true;
    }), this, result, eu);
}

public class WaterDrip(Vector2 pos, Vector2 vel, bool waterColor) : UpdatableAndDeletable
{
    public Vector2 pos = pos, vel = vel;
    public bool waterColor = waterColor;
}

public class Spark(Vector2 pos, Vector2 vel, Color color, GraphicsModule owner, int standardLifeTime, int exceptionalLifeTime) : UpdatableAndDeletable
{
    public Vector2 pos = pos, vel = vel;
    public Color color = color;
    public int lifeTime = UnityEngine.Random.value < 0.1f ? exceptionalLifeTime : standardLifeTime;
}

public class GraphicsModule(PhysicalObject owner)
{
    public readonly PhysicalObject owner = owner;
}

public class BodyPart
{
    public Vector2 pos, vel;
}

public class TailSegment : BodyPart
{
    public readonly TailSegment connectedSegment;
    public readonly float rad, connectionRad;

    /// <summary>A segment hangs connectionRad below the one before it, the first below the hips.</summary>
    public TailSegment(GraphicsModule owner, float rad, float connectionRad, TailSegment connectedSegment, float surfaceFric, float airFriction, float affectPrevious, bool includeAsTerrainHeight)
    {
        this.rad = rad;
        this.connectionRad = connectionRad;
        this.connectedSegment = connectedSegment;
        // Apart from the radii and the link, the stub uses the arguments only for the start
        // position. surfaceFric, airFriction, affectPrevious and includeAsTerrainHeight are
        // ignored, though in the game they shape how the segment moves.
        pos = (connectedSegment?.pos ?? owner.owner.bodyChunks[1].pos) - new Vector2(0f, connectionRad);
    }
}

public class PlayerGraphics : GraphicsModule
{
    public struct PlayerSpineData
    {
        public Vector2 pos, dir, perp;
        public float rad;
    }

    // Whether the player picked custom colours in the menu.
    public static bool customColors;
    public Player player => (Player)owner;
    public BodyPart head = new();
    public TailSegment[] tail = new TailSegment[4];
    public bool useJollyColor;
    public int blink;

    public PlayerGraphics(PhysicalObject ow) : base(ow)
    {
        Hook.Run(MethodBase.GetCurrentMethod(), (Action<PlayerGraphics, PhysicalObject>)((_, o) =>
        {
            head.pos = o.bodyChunks[0].pos;
            for (int i = 0; i < tail.Length; i++) tail[i] = new TailSegment(this, 6f - i * 1.5f, 5f, i == 0 ? null : tail[i - 1], 0.85f, 1f, 0.5f, true);
        }), this, ow);
    }

    public static bool CustomColorsEnabled() => customColors;

    /// <summary>The point at s along the body from the head chunk (0) to the hips (1).</summary>
    public PlayerSpineData SpinePosition(float s, float timeStacker)
    {
        // timeStacker is ignored, so only the chunks' current positions are used; the game blends
        // each chunk's last and current position by timeStacker to smooth drawing between frames.
        BodyChunk a = player.bodyChunks[0], b = player.bodyChunks[1];
        Vector2 dir = Custom.DirVec(b.pos, a.pos);
        return new PlayerSpineData { pos = a.pos + (b.pos - a.pos) * s, dir = dir, perp = Custom.PerpendicularVector(dir), rad = Mathf.Lerp(a.rad, b.rad, s) };
    }

    /// <summary>The body, hips, tail mesh (four vertices a segment) and head, placed in the camera's containers.</summary>
    public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam) => Hook.Run(MethodBase.GetCurrentMethod(), (Action<PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera>)((_, sl, cam) =>
    {
        sl.sprites = new FSprite[] { new("Body"), new("Hips"), new TriangleMesh("Futile_White", tail.Length * 4), new("Head") };
        AddToContainer(sl, cam, null);
    }), this, sLeaser, rCam);

    public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer) => Hook.Run(MethodBase.GetCurrentMethod(), (Action<PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, FContainer>)((_, sl, cam, container) =>
    {
        container ??= cam.ReturnFContainer("Midground");
        foreach (FSprite sprite in sl.sprites) container.AddChild(sprite);
    }), this, sLeaser, rCam, newContainer);

    public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos) => Hook.Run(MethodBase.GetCurrentMethod(), (Action<PlayerGraphics, RoomCamera.SpriteLeaser, RoomCamera, float, Vector2>)((_, sl, _, _, cam) =>
    {
        // The stub draws from current positions only, ignoring timeStacker, and places only the
        // body, head and tail vertices, so the hips sprite never moves; the game's version places
        // every sprite.
        Vector2 hips = player.bodyChunks[1].pos - cam, top = player.bodyChunks[0].pos - cam;
        (sl.sprites[0].x, sl.sprites[0].y, sl.sprites[3].x, sl.sprites[3].y) = (hips.x, hips.y, top.x, top.y);
        var mesh = (TriangleMesh)sl.sprites[2];
        for (int i = 0; i < mesh.vertices.Length; i++) mesh.vertices[i] = tail[i / 4].pos - cam;
    }), this, sLeaser, rCam, timeStacker, camPos);

    public void Update() => Hook.Run(MethodBase.GetCurrentMethod(), (Action<PlayerGraphics>)(_ =>
    {
        // The stub's graphics update only counts blink down; nothing here moves the head or tail,
        // which the game's version does each frame, so the tail stays where its constructor put
        // it.
        if (blink > 0) blink--;
    }), this);
}

public class RoomCamera
{
    public class SpriteLeaser
    {
        public FSprite[] sprites;
        public readonly PlayerGraphics drawableObject;

        public SpriteLeaser(PlayerGraphics obj, RoomCamera rCam)
        {
            drawableObject = obj;
            rCam.spriteLeasers.Add(this);
            obj.InitiateSprites(this, rCam);
        }
    }

    public struct RoomPalette
    {
        public Color blackColor;
    }

    public Vector2 pos;
    public RoomPalette currentPalette = new() { blackColor = new Color(0.01f, 0.01f, 0.01f) };
    public readonly List<SpriteLeaser> spriteLeasers = new();
    readonly Dictionary<string, FContainer> containers = new();

    public FContainer ReturnFContainer(string layer) => containers.TryGetValue(layer, out var c) ? c : containers[layer] = new FContainer();

    public void DrawUpdate(float timeStacker)
    {
        foreach (SpriteLeaser sLeaser in spriteLeasers) sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, pos);
    }
}
