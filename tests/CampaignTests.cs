/*
 * Tests how the spearslug campaign differs from the others in spear spawns, needle feeding and the
 * slugpup limit. Each test builds a story game with Story, turns on one ModOptions value and reads
 * the results back. GameTest's constructor sets every option to off before each test, so the
 * asserts made before an option is set show the default behaviour. Spawn chances are compared
 * against White and a null name, needle feeding against a thrower from a White story, and the
 * slugpup limit against a White story.
 */
using System;
using SpearSlug;

public class CampaignTests : GameTest
{
    [Fact]
    public void The_spearslug_campaign_has_its_own_spear_spawn_chances()
    {
        var spearslug = new SlugcatStats.Name("spearslug");
        // For spearslug the modifier raises the given chance to the power 0.8, so 0.5 becomes
        // about 0.574, and the explosive and electric chances are 0.012 and 0.082.
        Assert.Equal((MathF.Pow(0.5f, 0.8f), 0.012f, 0.082f),
            (SlugcatStats.SpearSpawnModifier(spearslug, 0.5f), SlugcatStats.SpearSpawnExplosiveRandomChance(spearslug), SlugcatStats.SpearSpawnElectricRandomChance(spearslug)));
        // A null name is checked beside White: both return the modifier's input unchanged (0.5
        // stays 0.5) and give 0.008 and 0.02.
        foreach (SlugcatStats.Name other in new[] { new SlugcatStats.Name("White"), null })
        {
            Assert.Equal((0.5f, 0.008f, 0.02f),
                (SlugcatStats.SpearSpawnModifier(other, 0.5f), SlugcatStats.SpearSpawnExplosiveRandomChance(other), SlugcatStats.SpearSpawnElectricRandomChance(other)));
        }
    }

    [Fact]
    public void A_spearslug_needle_feeds_while_connected_with_needle_feed_on()
    {
        var game = Story("spearslug");
        Spear needle = NewSpear(game);
        needle.Spear_makeNeedle(0, true);
        needle.thrownBy = game.SpawnPlayer();
        // needleFeed is still off from the GameTest constructor, so even this spearslug's needle
        // cannot feed.
        Assert.False(needle.Spear_NeedleCanFeed());

        ModOptions.needleFeed.Value = true;
        Assert.True(needle.Spear_NeedleCanFeed());
        // With the option on, feeding also needs spearmasterNeedle_hasConnection and a spearslug
        // thrower; the lines below break each of these in turn.
        needle.spearmasterNeedle_hasConnection = false;
        Assert.False(needle.Spear_NeedleCanFeed());

        needle.spearmasterNeedle_hasConnection = true;
        // A player spawned in a White story is not a spearslug, so the needle stops feeding even
        // though it is connected again.
        needle.thrownBy = Story("White").SpawnPlayer();
        Assert.False(needle.Spear_NeedleCanFeed());
    }

    [Fact]
    public void A_feeding_needle_that_sticks_takes_one_meat_but_not_from_every_creature()
    {
        ModOptions.needleFeed.Value = true;
        var game = Story("spearslug");
        Player thrower = game.SpawnPlayer();
        // Throws a fresh feeding needle from the spearslug at a new creature and returns the meat
        // left on it; the flags choose an appendage hit, a dead target, a hit that does not stick,
        // and the starting meat.
        int MeatAfterHit(Func<AbstractCreature, World, Creature> make, bool onAppendage = false, bool dead = false, bool sticks = true, int meat = 3)
        {
            Spear needle = NewSpear(game);
            needle.Spear_makeNeedle(0, true);
            needle.thrownBy = thrower;
            Creature creature = make(new AbstractCreature(game.world, default, game.GetNewID()), game.world);
            (creature.State.meatLeft, creature.dead) = (meat, dead);
            // A hit with neither a chunk nor an appendage position stands for a needle that does
            // not stick, and HitSomething must then return false; an appendage hit has a position
            // but no chunk.
            var hit = new SharedPhysics.CollisionResult { obj = creature, chunk = sticks && !onAppendage ? creature.firstChunk : null, onAppendagePos = onAppendage ? new() : null };
            Assert.Equal(sticks, needle.HitSomething(hit, false));
            return creature.State.meatLeft;
        }

        // A live lizard or vulture that starts with 3 meat loses exactly one, ending at 2.
        Assert.Equal(2, MeatAfterHit((a, w) => new Lizard(a, w)));
        Assert.Equal(2, MeatAfterHit((a, w) => new Vulture(a, w)));
        // A creature with no meat left stays at 0.
        Assert.Equal(0, MeatAfterHit((a, w) => new Lizard(a, w), meat: 0));
        // A needle that does not stick, or one that hits a dead creature, takes nothing.
        Assert.Equal(3, MeatAfterHit((a, w) => new Lizard(a, w), sticks: false));
        Assert.Equal(3, MeatAfterHit((a, w) => new Lizard(a, w), dead: true));
        // Garbage worms and deer keep all their meat, and so do hits on a DaddyLongLegs' or a
        // vulture's appendage.
        Assert.Equal(3, MeatAfterHit((a, w) => new GarbageWorm(a, w)));
        Assert.Equal(3, MeatAfterHit((a, w) => new Deer(a, w)));
        Assert.Equal(3, MeatAfterHit((a, w) => new DaddyLongLegs(a, w), onAppendage: true));
        Assert.Equal(3, MeatAfterHit((a, w) => new Vulture(a, w), onAppendage: true));
        // Once the thrower's stomach is full, even a live lizard keeps all 3 meat.
        thrower.FoodInStomach = thrower.MaxFoodInStomach;
        Assert.Equal(3, MeatAfterHit((a, w) => new Lizard(a, w)));
    }

    [Fact]
    public void The_spearslug_campaign_allows_two_slugpups_with_the_option()
    {
        // With the option off the spearslug story allows one slugpup; with it on that rises to
        // two, while a White story stays at one.
        Assert.Equal(1, Story("spearslug").session.slugPupMaxCount);
        ModOptions.enableSlugpups.Value = true;
        Assert.Equal((2, 1), (Story("spearslug").session.slugPupMaxCount, Story("White").session.slugPupMaxCount));
    }
}
