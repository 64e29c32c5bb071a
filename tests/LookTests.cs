/*
 * Checks how a spearslug looks: its colours from the character JSON, its own tail, and the twelve
 * speckle sprites and one spear sprite added to the player's sprites, as well as how they are
 * drawn each frame. Sprites are read from the camera's first sprite leaser, where a spearslug has
 * 17 against White's 4. The four body sprites come first, then speckles at 4 to 15 and the spear
 * at 16. The last test holds Q to grow a spear, then turns on needleFeed and
 * PlayerGraphics.customColors to watch the spear's colour change.
 */
using System.Linq;
using SpearSlug;
using UnityEngine;

public class LookTests : GameTest
{
    /// <summary>
    /// Splits a 0xRRGGBB number into channels from 0 to 1, so 0x7A8C6E gives 122/255, 140/255 and
    /// 110/255.
    /// </summary>
    static Color Rgb(int hex) => new(((hex >> 16) & 255) / 255f, ((hex >> 8) & 255) / 255f, (hex & 255) / 255f);
    static TailSegment[] Tail(Player player) => ((PlayerGraphics)player.graphicsModule).tail;

    [Fact]
    public void Spearslug_has_the_colours_of_its_json_and_a_tail_of_its_own()
    {
        Player adult = Story("spearslug").SpawnPlayer(), pup = Story("spearslug").SpawnPlayer(isPup: true);
        PlayerEx ex = adult.SpearSlug();
        Assert.Equal((Rgb(0x7A8C6E), Rgb(0xE8D36A), Rgb(0x3E5C8A)), (ex.bodyColor, ex.speckleColor, ex.tailColor));
        // The spearslug tail has four segments that narrow by 2 from a radius of 8, where White's
        // first segment has a radius of 6.
        Assert.Equal([8f, 6f, 4f, 2f], Tail(adult).Select(segment => segment.rad));
        // Each of a pup's segments sits at half the adult's connection distance.
        Assert.Equal(Tail(adult).Select(segment => segment.connectionRad / 2f), Tail(pup).Select(segment => segment.connectionRad));

        var survivor = Story("White");
        Assert.Equal(6f, Tail(survivor.SpawnPlayer())[0].rad);
        Assert.Equal(4, survivor.camera.spriteLeasers[0].sprites.Length);
    }

    [Fact]
    public void InitiateSprites_adds_twelve_speckles_and_a_spear_in_front_of_the_body()
    {
        var game = Story("spearslug");
        game.SpawnPlayer();
        FSprite[] sprites = game.camera.spriteLeasers[0].sprites;
        // 4 body sprites, 12 speckles and 1 spear make 17.
        Assert.Equal(17, sprites.Length);
        Assert.All(sprites[4..16], sprite => Assert.Equal("tinyStar", sprite.element.name));
        Assert.StartsWith("BioSpear", sprites[16].element.name);

        FContainer midground = game.camera.ReturnFContainer("Midground");
        Assert.All(sprites, sprite => Assert.Same(midground, sprite.container));
        // Every added sprite comes after sprite 0 among the Midground children, so it is drawn
        // over the body.
        Assert.All(sprites[4..], sprite => Assert.True(midground.children.IndexOf(sprite) > midground.children.IndexOf(sprites[0])));
    }

    [Fact]
    public void Each_frame_draws_the_colours_the_speckles_and_the_growing_spear()
    {
        var game = Story("spearslug");
        Player player = game.SpawnPlayer();
        PlayerEx ex = player.SpearSlug();
        var graphics = (PlayerGraphics)player.graphicsModule;
        FSprite[] sprites = game.camera.spriteLeasers[0].sprites;
        game.Update();

        Color[] tail = ((TriangleMesh)sprites[2]).shownColors;
        // The tail mesh starts in the body colour and shifts towards the tail colour along its
        // length; colour 15 is 0.90625 of the way there.
        Assert.Equal([ex.bodyColor, ex.bodyColor], tail[..2]);
        Assert.Equal(Color.Lerp(ex.bodyColor, ex.tailColor, 0.90625f), tail[15]);
        // The first speckle is tinted only a fifth of the way from the body colour towards the
        // speckle colour.
        Assert.Equal(Color.Lerp(ex.bodyColor, ex.speckleColor, 0.2f), sprites[4].color);
        // Every speckle lies vertically between the second body chunk and the first.
        Assert.All(sprites[4..16], speckle => Assert.InRange(speckle.y, player.bodyChunks[1].pos.y, player.bodyChunks[0].pos.y));
        Assert.Equal(0, graphics.blink);

        Input.held.Add(KeyCode.Q);
        RunUntil(game, () => ex.spearProg > 0.3f);
        FSprite chosen = sprites[4 + ex.spearRow * 3 + ex.spearLine], spear = sprites[16];
        // The chosen speckle stretches by twice spearProg (1.6 tall at 0.3), and the spear sprite
        // sits on it with a negative height of half the progress.
        Assert.Equal(1f + ex.spearProg * 2f, chosen.scaleY);
        Assert.Equal((chosen.x, chosen.y, -ex.spearProg * 0.5f), (spear.x, spear.y, spear.scaleY));
        // With neither option on the spear is drawn in the palette's black; needleFeed gives it
        // the chosen speckle's colour, and customColors on top of that gives the plain speckle
        // colour.
        Assert.Equal(game.camera.currentPalette.blackColor, spear.color);
        Assert.Equal(5, graphics.blink);

        ModOptions.needleFeed.Value = true;
        game.Update();
        Assert.Equal(chosen.color, spear.color);
        PlayerGraphics.customColors = true;
        game.Update();
        Assert.Equal(ex.speckleColor, spear.color);
    }
}
