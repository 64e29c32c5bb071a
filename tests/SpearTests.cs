/*
 * Tests growing a spear by holding Q. A spearslug that stands still with Q held grows a needle
 * over many frames and then grabs it. Moving, jumping, full submersion or a spear already in hand
 * stops the growth, and releasing Q brings the progress back to zero. Dual wield lets it hold one
 * spear one-handed and grow a second into the other hand. The last test checks that IsSpearSlug
 * and SpearSlug return the PlayerEx whose spearProg each frame updates, and RunUntil caps every
 * wait at 200 frames.
 */
using System;
using System.Linq;
using SpearSlug;
using UnityEngine;

public class SpearTests : GameTest
{
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void A_still_spearslug_holding_Q_grows_a_needle_into_its_free_hand(bool needleFeed)
    {
        ModOptions.needleFeed.Value = needleFeed;
        var game = Story("spearslug");
        Player player = game.SpawnPlayer();
        PlayerEx ex = player.SpearSlug();
        Input.held.Add(KeyCode.Q);
        int growingType = -1;
        RunUntil(game, () =>
        {
            // spearType is read while spearProg is above zero, because the progress is back at 0
            // once the needle is in hand, and the needle's type must match what was growing.
            if (ex.spearProg > 0f) growingType = ex.spearType;
            return player.grasps[0] != null;
        });

        var spear = Assert.IsType<Spear>(player.grasps[0].grabbed);
        // The needle goes into the first free hand only.
        Assert.Null(player.grasps[1]);
        Assert.Equal((true, growingType, needleFeed), (spear.spearmasterNeedle, spear.spearmasterNeedleType, spear.spearmasterNeedle_hasConnection));
        Assert.Contains(spear, game.room.updateList);
        // The pull sound plays before the grab sound, and no other sound plays.
        Assert.Equal(["SM_Spear_Pull", "SM_Spear_Grab"], game.room.soundsPlayed.Select(sound => sound.value));
        // Growing leaves four water drips and five sparks in the room and jolts the head.
        Assert.Equal((4, 5), (game.room.updateList.OfType<WaterDrip>().Count(), game.room.updateList.OfType<Spark>().Count()));
        Assert.NotEqual(0f, ((PlayerGraphics)player.graphicsModule).head.vel.magnitude);
        Assert.Equal(0f, ex.spearProg);
    }

    [Fact]
    public void Letting_go_moving_jumping_swimming_or_holding_a_spear_grows_nothing()
    {
        var game = Story("spearslug");
        Player player = game.SpawnPlayer();
        PlayerEx ex = player.SpearSlug();
        Input.held.Add(KeyCode.Q);
        RunUntil(game, () => ex.spearProg > 0.5f);
        Input.held.Clear();
        // With Q released, the progress falls back to 0 within the frame limit.
        RunUntil(game, () => ex.spearProg == 0f);
        Assert.Equal(0f, ex.spearProg);

        Input.held.Add(KeyCode.Q);
        // Each action is one cause that blocks growth: moving sideways, jumping, full submersion,
        // or a spear already in hand.
        Action[] stops = [() => player.input[0].x = 1, () => player.input[0].jmp = true, () => player.mainBodyChunk.submersion = 1f, () => player.SlugcatGrab(NewSpear(game), 0)];
        foreach (Action stop in stops)
        {
            (player.input[0], player.mainBodyChunk.submersion, player.grasps[0]) = (default, 0f, null);
            stop();
            game.Update();
            Assert.Equal(0f, ex.spearProg);
        }

        var survivor = Story("White");
        Player other = survivor.SpawnPlayer();
        survivor.Update();
        // Even with Q still held, a White player grows nothing and grabs nothing.
        Assert.Equal((0f, -1), (other.SpearSlug().spearProg, Array.FindIndex(other.grasps, g => g != null)));
    }

    [Fact]
    public void Dual_wield_holds_weapons_one_handed_and_grows_a_second_spear()
    {
        var game = Story("spearslug");
        Player player = game.SpawnPlayer();
        Spear first = NewSpear(game);
        // Without dual wield a spear is grabbed as BigOneHand; the option makes it OneHand, which
        // leaves room for the second spear.
        Assert.Equal(Player.ObjectGrabability.BigOneHand, player.Grabability(first));

        ModOptions.duelWield.Value = true;
        Assert.Equal(Player.ObjectGrabability.OneHand, player.Grabability(first));
        player.SlugcatGrab(first, 0);
        Input.held.Add(KeyCode.Q);
        RunUntil(game, () => player.grasps[1] != null);

        // The spear already held stays in the first hand, and the new one goes to the second.
        Assert.Same(first, player.grasps[0].grabbed);
        Assert.IsType<Spear>(player.grasps[1].grabbed);
    }

    [Fact]
    public void The_public_calls_give_the_state_that_the_hooks_update()
    {
        var game = Story("spearslug");
        Player player = game.SpawnPlayer();
        Assert.True(player.IsSpearSlug(out PlayerEx ex));
        Assert.True(player.IsSpearSlug());
        Assert.Same(ex, player.SpearSlug());

        Input.held.Add(KeyCode.Q);
        game.Update();
        // One frame with Q held adds 0.011 to spearProg, compared to five decimal places.
        Assert.Equal(0.011f, ex.spearProg, 5);
        Assert.False(Story("White").SpawnPlayer().IsSpearSlug());
    }
}
