/*
 * Checks the rewarded-video path: WatchVideo in a purchase dialog plays an ad, and only a finished
 * video unlocks the picture or palette. Static Advertisement switches set the video's result and
 * readiness, and a restart in the same folder checks that an unlock is kept.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Pictures and palettes unlocked by watching a video.</summary>
public class VideoTests
{
    [Fact]
    public void AWatchedVideoUnlocksThePictureForGood()
    {
        Play play = Play.Started();
        play.Do(Play.Animals, "wait 1", "click Canvas/Preview/Content/A3");
        // A3 is a locked Animals picture; the finished video unlocks only that picture.
        string watched = play.Do("click Canvas/PurchaseImage/WatchVideo");
        Assert.Contains("Ad: rewardedVideo Finished", watched);
        Assert.Contains("Analytics: UnlockImageWithVideo / A3", watched);
        Assert.False(Play.Shown("Canvas/Preview/Content/A3/Panel/LockImage"));
        Assert.Contains("shown: Painting", play.Do("click Canvas/Preview/Content/A3", "wait 1"));
        play = Play.Started(play.Folder);
        string screen = play.Do(Play.Animals, "wait 1", "screen");
        // The screen dump lists a LockImage right under a locked item's Image line, so after the
        // restart A3 lacks it while A4 keeps it.
        Assert.DoesNotContain("Image [A3]\n          LockImage", screen);
        Assert.Contains("Image [A4]\n          LockImage", screen);
    }

    [Fact]
    public void AWatchedVideoUnlocksThePalette()
    {
        Play play = Play.Started();
        play.Edit("S1");
        play.Do("click Canvas/Painting/Colors", "wait 0.5", "click Canvas/Colors/ColorPanelHolder2/Pink");
        string watched = play.Do("click Canvas/PurchaseColors/WatchVideo");
        Assert.Contains("Analytics: UnlockPaletteWithVideo / ColorPanelHolder2", watched);
        Assert.Contains("hidden: PurchaseColors", watched);
        Assert.False(Play.Shown("Canvas/Colors/ColorPanelHolder2/Lock"));
        Play.Started(play.Folder);
        Assert.False(Play.Get("Canvas/Colors/ColorPanelHolder2/Lock").activeSelf);
    }

    [Fact]
    public void ASkippedOrMissingVideoUnlocksNothing()
    {
        Play play = Play.Started();
        play.Do(Play.Animals, "wait 1", "click Canvas/Preview/Content/A3");
        // A skipped video leaves the lock up and the pref below 99.
        Advertisement.ResultForTests = ShowResult.Skipped;
        play.Do("click Canvas/PurchaseImage/WatchVideo");
        Assert.True(Play.Shown("Canvas/Preview/Content/A3/Panel/LockImage"));
        Assert.NotEqual(99, PlayerPrefs.GetInt("A3_Unlocked"));
        Advertisement.ReadyForTests = false;
        play.Do("click Canvas/Preview/Content/A3");
        // With no video ready the button shows as disabled and a click is refused.
        Assert.Contains("WatchVideo (disabled)", play.Do("screen"));
        Assert.Contains("can't be clicked", play.Do("click Canvas/PurchaseImage/WatchVideo"));
        Advertisement.ReadyForTests = true;
        // After ReadyForTests is set back, a short wait lets the still open dialog enable the
        // button again.
        Assert.DoesNotContain("WatchVideo (disabled)", play.Do("wait 0.1", "screen"));
    }
}
