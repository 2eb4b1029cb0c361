/*
 * Checks the rules under the player paths: where taps are ignored, where a fill stops, how the
 * colour history reorders, which unlock value counts, which prefs each product sets, how
 * thumbnails are made once and scaled, when lists are rebuilt, and that bad commands are reported
 * without stopping the game. Some tests call library and store members directly instead of through
 * commands, and several start again in the same folder to see what a second start finds.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void TapsInTheBandsOrWhilePausedPaintNothing()
    {
        Play play = Play.Started();
        // A Center tap 0.31 s after the picture is clicked paints nothing.
        play.Do(Play.Standard, "wait 1", "click Canvas/Preview/Content/S1", "wait 0.31", Play.Center);
        Assert.Equal(Play.Clear, play.Middle());
        // A tap at y 200 paints nothing, and while the palette is open even the Center tap paints
        // nothing.
        play.Do("wait 0.1", "tap 384 200", "click Canvas/Painting/Colors", Play.Center);
        Assert.Equal(Play.Clear, play.Middle());
        // The same holds while the reset panel is open.
        play.Do("click Canvas/Painting/Colors", "click Canvas/Painting/Reset", Play.Center);
        Assert.Equal(Play.Clear, play.Middle());
        // Once the panel has closed, a tap at y 220 fills the middle red, so the boundary lies
        // between 200 and 220.
        play.Do("click Canvas/ResetPanel/No", "wait 0.2", "tap 384 220");
        Assert.Equal(Play.Red, play.Middle());

        // NoAds at 99 is saved for the restart in the same folder, after which a tap at y 150
        // fills.
        PlayerPrefs.SetInt("NoAds", 99);
        PlayerPrefs.Save();
        play = Play.Started(play.Folder);
        play.Edit("S2");
        play.Do("tap 384 150");
        Assert.Equal(Play.Red, play.Middle());
    }

    [Fact]
    public void AFillStopsAtTheOutlineAndSkipsBlackEdgeAndSameColourPixels()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // A 512 by 512 transparent texture with a black square outline from 200 to 312 on both
        // axes and one half-transparent black pixel at (100, 100).
        Color32[] art = new Color32[512 * 512];
        for (int i = 200; i <= 312; i++)
        {
            art[200 * 512 + i] = art[312 * 512 + i] = art[i * 512 + 200] = art[i * 512 + 312] = Play.Black;
        }
        art[100 * 512 + 100] = new Color32(0, 0, 0, 128);
        Texture2D tex = new Texture2D(512, 512);
        tex.SetPixels32(art);
        play.Game.m_Filler.generateBorder(tex);
        play.Game.m_Filler.SetTexture(tex, null, "Art/Standard/Small/S1");
        play.Do("wait 0.2", Play.Center);
        Color32[] painted = play.Pixels();
        // The Center tap fills only inside the outline: pixels just inside are red, the outline
        // stays black and the pixel just outside stays clear.
        Assert.Equal(Play.Red, painted[201 * 512 + 201]);
        Assert.Equal(Play.Red, painted[311 * 512 + 311]);
        Assert.Equal(Play.Black, painted[200 * 512 + 256]);
        Assert.Equal(Play.Clear, painted[199 * 512 + 256]);
        Assert.Equal(Play.Clear, painted[0]);

        // The first two taps aim at the outline and the half-transparent pixel and the third
        // re-taps the red inside; if any of them counted as a fill, one undo would not bring the
        // middle back to clear.
        play.Do("tap 300.5 512", "tap 150.75 278.75", Play.Center, "click Canvas/Painting/Undo");
        Assert.Equal(Play.Clear, play.Middle());
        painted = play.Pixels();
        // Both tapped pixels keep their original values.
        Assert.Equal(Play.Black, painted[256 * 512 + 200]);
        Assert.Equal(new Color32(0, 0, 0, 128), painted[100 * 512 + 100]);
    }

    [Fact]
    public void TheHistorySwapsItsOwnColoursAndPushesOthers()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // The history starts as red, green, blue; clicking the third swaps it with the first,
        // giving blue, green, red.
        play.Do("click Canvas/Painting/History/History3");
        Assert.Equal(Play.Blue, Play.ColorOf("Canvas/Painting/History/History1"));
        Assert.Equal(Play.Green, Play.ColorOf("Canvas/Painting/History/History2"));
        Assert.Equal(Play.Red, Play.ColorOf("Canvas/Painting/History/History3"));
        // Clicking the first entry changes nothing.
        play.Do("click Canvas/Painting/History/History1");
        Assert.Equal(Play.Blue, Play.ColorOf("Canvas/Painting/History/History1"));
        // A palette colour is pushed in front even when it is already in the history, so green
        // appears twice and red drops off.
        play.Do("click Canvas/Painting/Colors", "wait 0.5", "click Canvas/Colors/ColorPanelHolder1/Green");
        Assert.Equal(Play.Green, Play.ColorOf("Canvas/Painting/History/History1"));
        Assert.Equal(Play.Blue, Play.ColorOf("Canvas/Painting/History/History2"));
        Assert.Equal(Play.Green, Play.ColorOf("Canvas/Painting/History/History3"));
    }

    [Fact]
    public void OnlyPackPicturesLockAndOnly99Unlocks()
    {
        Play play = Play.Started();
        TALTADORLibrary library = play.Game.m_Library;
        Assert.False(library.IsLocked("S1"));
        Assert.True(library.IsLocked("W1"));
        PlayerPrefs.SetInt("W1_Unlocked", 1);
        // Any value other than 99 leaves the picture locked.
        Assert.True(library.IsLocked("W1"));
        library.UnlockGroup("paintings.pack");
        Assert.False(library.IsLocked("W6"));
        // Remove.Ads is a product but not a pack, so UnlockGroup throws.
        Assert.Throws<KeyNotFoundException>(() => library.UnlockGroup("Remove.Ads"));
    }

    [Fact]
    public void FulfilledProductsSetTheirOwnPrefs()
    {
        Play play = Play.Started();
        // A pack sets only its pictures' unlock prefs, neither NoAds nor the palette key.
        TALTADORInAppPurchase.FullFill("sea.pack");
        Assert.False(PlayerPrefs.HasKey("NoAds"));
        Assert.False(PlayerPrefs.HasKey("colors.palette"));
        Assert.False(play.Game.m_Library.IsLocked("Se2"));
        TALTADORInAppPurchase.FullFill("colors.palette");
        Assert.Equal(99, PlayerPrefs.GetInt("colors.palette"));
        Assert.False(PlayerPrefs.HasKey("NoAds"));
        TALTADORInAppPurchase.FullFill("Remove.Ads");
        Assert.Equal(99, PlayerPrefs.GetInt("NoAds"));
    }

    [Fact]
    public void ThumbnailsAreMadeOnceAndScaledBilinearly()
    {
        Play play = Play.Started();
        // The second Play redirects the console to its own writer, so second.Log holds only what
        // that start printed.
        Play second = new Play(play.Folder);
        // Thumbnails already exist in this folder, so the waiting screen is hidden before any time
        // passes.
        Assert.False(Play.Shown("Canvas/WaitingScreen"));
        second.Do("wait 2");
        Assert.DoesNotContain("WaitingScreen", second.Log);

        second.Edit("S1");
        // A 4 by 2 picture whose columns alternate red and transparent.
        Color32[] colors = { Play.Red, Play.Clear, Play.Red, Play.Clear, Play.Red, Play.Clear, Play.Red, Play.Clear };
        second.Game.m_Library.SaveOnShare(new byte[] { 1 }, colors, 4, 2);
        Texture2D thumb = Play.Saved("Standard_S1_Thumb");
        Assert.Equal(2, thumb.width);
        // The thumbnail halves it to 2 by 1; its second pixel covers columns 2 and 3, and
        // averaging red (255,0,0,255) with clear (0,0,0,0) gives 127.5, rounded to (128,0,0,128).
        Assert.Equal(new Color32(128, 0, 0, 128), thumb.GetPixels32()[1]);
    }

    [Fact]
    public void ListsAreRebuiltOnlyWhenTheyChange()
    {
        Play play = Play.Started();
        play.Do(Play.Standard, "wait 1");
        GameObject first = Play.Get("Canvas/Preview/Content/S1");
        play.Do("back", "wait 1", Play.Standard, "wait 1");
        // Reopening the same collection keeps the very same objects.
        Assert.Same(first, Play.Get("Canvas/Preview/Content/S1"));
        play.Do("click Canvas/Tabs/MyWork", "wait 1");
        Assert.Equal(0, Play.Get("Canvas/MyWork/Content").transform.childCount);
        // Painting S4 and going back saves it, which changes MyWork.
        play.Do("click Canvas/Tabs/Library", "wait 1", Play.Standard, "wait 1", "click Canvas/Preview/Content/S4", "wait 1", Play.Center, "back", "wait 1");
        play.Do("click Canvas/Tabs/MyWork", "wait 1");
        GameObject saved = Play.Get("Canvas/MyWork/Content/S4");
        play.Do("click Canvas/Tabs/Info", "wait 1", "click Canvas/Tabs/MyWork", "wait 1");
        // Switching tabs without a new save keeps MyWork's objects.
        Assert.Same(saved, Play.Get("Canvas/MyWork/Content/S4"));
    }

    [Fact]
    public void UnknownCommandsAndPathsPrintAnErrorAndGoOn()
    {
        Play play = Play.Started();
        Assert.Contains("Error: unknown command jump", play.Do("jump"));
        Assert.Contains("Error: Canvas/Nowhere is not in the scene", play.Do("click Canvas/Nowhere"));
        // Undo exists in the scene but is not on screen until the editor opens.
        Assert.Contains("Error: Canvas/Painting/Undo is not on screen", play.Do("click Canvas/Painting/Undo"));
        Assert.Contains("Error: tap needs other arguments", play.Do("tap 1"));
        // After all four errors the game still takes commands.
        Assert.Contains("shown: MyWork", play.Do("click Canvas/Tabs/MyWork", "wait 1"));
    }
}
