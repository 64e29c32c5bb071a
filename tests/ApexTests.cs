/*
 * Checks that the apex predator option gives a spearslug the Artificer's jump. After one frame
 * with jump and pickup held, upward speed is 0 for spearslug, 10 for Artificer and 0 for White.
 * With the option on, spearslug also reaches 10 and the other two stay as they were.
 */
using SpearSlug;

public class ApexTests : GameTest
{
    // One frame of jump and pickup held: the Artificer's jump sends it up.
    static float JumpSpeed(string slugcat)
    {
        var game = Story(slugcat);
        Player player = game.SpawnPlayer();
        player.input[0] = new Player.InputPackage { jmp = true, pckp = true };
        game.Update();
        return player.mainBodyChunk.vel.y;
    }

    [Fact]
    public void Apex_predator_gives_spearslug_the_Artificers_mechanics()
    {
        Assert.Equal((0f, 10f, 0f), (JumpSpeed("spearslug"), JumpSpeed("Artificer"), JumpSpeed("White")));
        // GameTest's constructor sets every option back to false before each test, so turning this
        // one on reaches no other test.
        ModOptions.apexPreditor.Value = true;
        Assert.Equal((10f, 10f, 0f), (JumpSpeed("spearslug"), JumpSpeed("Artificer"), JumpSpeed("White")));
    }
}
