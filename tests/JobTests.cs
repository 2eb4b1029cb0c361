/*
 * Drives the colouring example end to end through Play, which starts a game in its own temp
 * folder, feeds it text commands such as click, tap, drag, wait and back, and returns what the
 * game printed. Each test starts the game, usually through Play.Started, which already waits out
 * the two-second thumbnail start-up. It then walks a player's path and checks the printed lines,
 * scene objects found by path, the painted texture's pixels and the values left in PlayerPrefs.
 * Several tests start again with Play.Started(play.Folder) to check that a purchase or unlock
 * outlasts a restart. Static store switches are flipped by some tests, which is why the assembly
 * runs its tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of the game, run as a player runs it through the example.</summary>
public class JobTests
{
    [Fact]
    public void StartUpMakesEveryThumbnailBehindTheWaitingScreen()
    {
        // The raw constructor is used instead of Play.Started so the waiting screen can be checked
        // before any time has passed.
        Play play = new Play();
        // Right after start only the first leaf is expected on screen; the tenth is checked again
        // once the two-second wait is over.
        Assert.True(Play.Shown("Canvas/WaitingScreen/Leaf1"));
        Assert.False(Play.Shown("Canvas/WaitingScreen/Leaf10"));
        play.Do("wait 2");
        Assert.False(Play.Shown("Canvas/WaitingScreen"));
        // activeSelf rather than Shown, because Shown reads activeInHierarchy, which is false for
        // every child of the now hidden waiting screen.
        Assert.True(Play.Get("Canvas/WaitingScreen/Leaf10").activeSelf);
        string art = Path.Combine(AppContext.BaseDirectory, "Resources", "Art");
        string[] pictures = Directory.GetFiles(art, "*.png", SearchOption.AllDirectories);
        // The count pins the set of art files that sit in the test binaries' folder, so adding or
        // removing a picture means changing this number.
        Assert.Equal(146, pictures.Length);
        foreach (string file in pictures)
        {
            // For a file ending Art/Sea/Small/Se6.png the parent folder is Small and its parent,
            // Sea, is the collection, giving the expected key Sea_Se6_Thumb, the same key whose
            // width is checked below.
            string collection = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(file)));
            // Only pictures in a Small folder need a thumbnail key; other files are skipped.
            if (Path.GetFileName(Path.GetDirectoryName(file)) == "Small")
            {
                Assert.True(PlayerPrefs.HasKey(collection + "_" + Path.GetFileNameWithoutExtension(file) + "_Thumb"), file);
            }
        }
        Assert.Equal(256, PlayerPrefs.GetInt("Sea_Se6_Thumb_w"));
        // Both prices are expected to be filled in by the end of start-up, before any purchase
        // dialog opens.
        Assert.Equal("$1.99", TALTADORInAppPurchase.ProductsPrices["sea.pack"]);
        Assert.Equal("$9.99", TALTADORInAppPurchase.ProductsPrices["unlock.all.packs"]);
        Assert.Contains("Analytics: App Start", play.Log);
    }

    [Fact]
    public void MainTabsShowTheirPanelsAfterTheFade()
    {
        Play play = Play.Started();
        // A tab click alone prints no change; the panels switch only once the fade is over, which
        // the next call waits out.
        Assert.DoesNotContain("shown: MyWork", play.Do("click Canvas/Tabs/MyWork"));
        // An exact match: the new panel is printed as shown before the old one is printed as
        // hidden, and nothing else is printed in that second.
        Assert.Equal("shown: MyWork\nhidden: Library\n", play.Do("wait 1"));
        Assert.Contains("shown: Info", play.Do("click Canvas/Tabs/Info", "wait 1"));
        // Choosing Info turns the MyWork toggle off, so the tabs act as one group.
        Assert.False(Play.Get("Canvas/Tabs/MyWork").GetComponent<Toggle>().isOn);
        Assert.Contains("shown: Library", play.Do("click Canvas/Tabs/Library", "wait 1"));
    }

    [Fact]
    public void OpeningACollectionListsItsPicturesWithThumbnailsAndLocks()
    {
        Play play = Play.Started();
        // Animals sits on the second page but is clicked by path, so no page drag is needed first.
        play.Do(Play.Animals, "wait 1");
        Transform content = Play.Get("Canvas/Preview/Content").transform;
        Assert.Equal(6, content.childCount);
        Assert.True(Play.Shown("Canvas/Preview/Content/A6/Panel/LockImage"));
        Assert.Equal(256, Play.Thumb("Canvas/Preview/Content/A6").width);
        // Back leaves the Animals preview so the Standard collection can be opened into the same
        // content object.
        play.Do("back", "wait 1", Play.Standard, "wait 1");
        // Still six children, so the Animals items were replaced rather than added to.
        Assert.Equal(6, content.childCount);
        // Standard pictures carry no lock.
        Assert.False(Play.Shown("Canvas/Preview/Content/S1/Panel/LockImage"));
    }

    [Fact]
    public void PickingAPictureOpensTheEditorOrThePurchaseDialog()
    {
        Play play = Play.Started();
        string opened = play.Edit("S2");
        Assert.Contains("Analytics: StartColoring / S2", opened);
        Assert.Contains("shown: Painting", opened);
        // The editor holds two textures: a 512-wide one that gets painted and a 1024-wide one on
        // LargeImage.
        Assert.Equal(512, play.Game.m_Filler.GetComponent<Renderer>().sharedMaterial.mainTexture.width);
        Assert.Equal(1024, play.Game.m_Filler.LargeImage.sharedMaterial.mainTexture.width);
        // Two backs leave the editor and then the Standard preview, so Animals can be opened from
        // the library.
        play.Do("back", "wait 1", "back", "wait 1", Play.Animals, "wait 1");
        // A1 belongs to a locked pack, so clicking it opens the purchase dialog with the pack and
        // all-packs prices instead of the editor.
        Assert.Contains("shown: PurchaseImage", play.Do("click Canvas/Preview/Content/A1"));
        Assert.Equal("$1.99", Play.Get("Canvas/PurchaseImage/PackPrice").GetComponent<Text>().text);
        Assert.Equal("$9.99", Play.Get("Canvas/PurchaseImage/AllPrice").GetComponent<Text>().text);
        Assert.False(Play.Shown("Canvas/Painting"));
    }

    [Fact]
    public void ChoosingAColourSetsTheFillAndTheHistory()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // The palette needs half a second to open before a colour can be clicked; the second
        // Colors click closes it again.
        play.Do("click Canvas/Painting/Colors", "wait 0.5", "click Canvas/Colors/ColorPanelHolder1/Orange", "click Canvas/Painting/Colors");
        // The history starts as red, green, blue; a palette colour is pushed in front, so blue
        // drops off the end.
        Assert.Equal(Play.Orange, Play.ColorOf("Canvas/Painting/History/History1"));
        Assert.Equal(Play.Red, Play.ColorOf("Canvas/Painting/History/History2"));
        Assert.Equal(Play.Green, Play.ColorOf("Canvas/Painting/History/History3"));
        Assert.Contains("picture at the tap: " + Play.Orange, play.Do(Play.Center));
        // Clicking a history entry swaps it with the first: green and orange trade places while
        // red stays second.
        play.Do("click Canvas/Painting/History/History3");
        Assert.Equal(Play.Green, Play.ColorOf("Canvas/Painting/History/History1"));
        Assert.Equal(Play.Orange, Play.ColorOf("Canvas/Painting/History/History3"));
        Assert.Contains("picture at the tap: " + Play.Green, play.Do(Play.Center));
    }

    [Fact]
    public void ATapFillsTheRegionInTheFillColour()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // Middle reads index 256 * 512 + 256, row 256 and column 256 of the 512-wide texture;
        // before any tap it is transparent.
        Assert.Equal(Play.Clear, play.Middle());
        play.Do(Play.Center);
        Color32[] painted = play.Pixels();
        // Both the first and the last pixel turn red, so in S1 one tap fills the whole connected
        // region from corner to corner.
        Assert.Equal(Play.Red, painted[0]);
        Assert.Equal(Play.Red, painted[painted.Length - 1]);
    }

    [Fact]
    public void UndoTakesBackTheLastFill()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // The first fill paints red; clicking History2 swaps green to the front, so the second
        // fill paints green over the red.
        play.Do(Play.Center, "click Canvas/Painting/History/History2", Play.Center);
        Assert.Equal(Play.Green, play.Middle());
        play.Do("click Canvas/Painting/Undo");
        // Each undo takes back one fill, newest first, down to the unpainted art.
        Assert.Equal(Play.Red, play.Middle());
        play.Do("click Canvas/Painting/Undo");
        Assert.Equal(Play.Clear, play.Middle());
    }

    [Fact]
    public void ResetRestoresTheArtAndClosesThePanel()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // No must close the panel and leave the red fill alone; the 0.2 s wait lets the panel
        // finish closing.
        play.Do(Play.Center, "click Canvas/Painting/Reset", "click Canvas/ResetPanel/No", "wait 0.2");
        Assert.False(Play.Shown("Canvas/ResetPanel"));
        Assert.Equal(Play.Red, play.Middle());
        Assert.Contains("shown: ResetPanel", play.Do("click Canvas/Painting/Reset"));
        Assert.Contains("hidden: ResetPanel", play.Do("click Canvas/ResetPanel/Yes", "wait 0.2"));
        Assert.Equal(Play.Clear, play.Middle());
        play.Do("click Canvas/Painting/Undo");
        // Undo after a confirmed reset changes nothing, so the reset also empties the undo
        // history.
        Assert.Equal(Play.Clear, play.Middle());
    }

    [Fact]
    public void HomeSavesThePictureAndItsThumbnail()
    {
        Play play = Play.Started();
        play.Edit("S1");
        play.Do(Play.Center);
        // Home returns to the preview list after its one-second transition and saves on the way.
        Assert.Contains("shown: Preview", play.Do("click Canvas/Painting/Home", "wait 1"));
        Assert.Equal(1, PlayerPrefs.GetInt("Standard_S1_Modified"));
        // The picture is stored base64-encoded in prefs under collection_picture, which Play.Saved
        // decodes.
        Assert.Equal(Play.Red, Play.Saved("Standard_S1").GetPixels32()[0]);
        // The list thumbnail is refreshed to the painted version, while S2, never painted, keeps a
        // transparent one.
        Texture2D thumb = Play.Thumb("Canvas/Preview/Content/S1");
        Assert.Equal(256, thumb.width);
        Assert.Equal(Play.Red, thumb.GetPixels32()[0]);
        Assert.Equal(Play.Clear, Play.Thumb("Canvas/Preview/Content/S2").GetPixels32()[0]);
    }

    [Fact]
    public void MyWorkListsSavedPicturesAndReopensThem()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // S1 is painted and saved, then the player moves on to the Animals preview so MyWork is
        // opened from another collection.
        play.Do(Play.Center, "click Canvas/Painting/Home", "wait 1", "back", "wait 1", Play.Animals, "wait 1");
        play.Do("click Canvas/Tabs/MyWork", "wait 1");
        Transform content = Play.Get("Canvas/MyWork/Content").transform;
        Assert.Equal(1, content.childCount);
        // The listed image's sprite is named after the picture's _Modified key.
        Assert.Equal("Standard_S1_Modified", Play.Get("Canvas/MyWork/Content/S1/Panel/Image").GetComponent<Image>().sprite.name);
        // Opening the item loads the saved painting, so the middle is red again.
        play.Do("click Canvas/MyWork/Content/S1", "wait 1");
        Assert.Equal(Play.Red, play.Middle());
        // SaveOnShare stores the bytes base64-encoded under the open picture's key; the single
        // byte 1 encodes as AQ==.
        play.Game.m_Library.SaveOnShare(new byte[] { 1 }, new Color32[4], 2, 2);
        // The key is Standard_S1 although Animals was the last collection opened, so the picture
        // keeps its own collection, as the missing Animals_S1 key below confirms.
        Assert.Equal("AQ==", PlayerPrefs.GetString("Standard_S1"));
        // Home leads back to MyWork here because the picture was opened from MyWork.
        Assert.Contains("shown: MyWork", play.Do("click Canvas/Painting/History/History2", Play.Center, "click Canvas/Painting/Home", "wait 1"));
        Assert.Equal(Play.Green, Play.Thumb("Canvas/MyWork/Content/S1").GetPixels32()[0]);
        Assert.False(PlayerPrefs.HasKey("Animals_S1"));
        // Home overwrites the bytes stored just above with the newly painted green picture.
        Assert.Equal(Play.Green, Play.Saved("Standard_S1").GetPixels32()[0]);
    }

    [Fact]
    public void ShareWritesAJpgWithUnpaintedAreasWhite()
    {
        Play play = Play.Started();
        play.Edit("S1");
        byte[] handedOn = null;
        // The handler copies the file's bytes while the event runs and is removed right after the
        // click, since the event is static and would otherwise outlive this Play.
        Action<string> onShareFile = path => handedOn = File.ReadAllBytes(path);
        TALTADORFillHandler.OnShareFile += onShareFile;
        string shared = play.Do("click Canvas/Painting/Share");
        TALTADORFillHandler.OnShareFile -= onShareFile;
        string file = Path.Combine(play.Folder, "temp.jpg");
        // The bytes passed to the handler match the temp.jpg left in the game's folder.
        Assert.Equal(File.ReadAllBytes(file), handedOn);
        Assert.Contains("Share: Art Therapy, " + file, shared);
        Assert.Contains("Analytics: ShareImage / S1", shared);
        Texture2D jpg = new Texture2D(0, 0);
        Assert.True(jpg.LoadImage(File.ReadAllBytes(file)));
        // A picture with no fill comes out white in the JPEG, although its pixels are transparent
        // in the editor.
        Assert.Equal(new Color32(255, 255, 255, 255), jpg.GetPixels32()[0]);
        play.Do(Play.Center, "click Canvas/Painting/Share");
        jpg.LoadImage(File.ReadAllBytes(file));
        Color32 painted = jpg.GetPixels32()[0];
        // JPEG is lossy, so the red fill is checked within a margin rather than exactly.
        Assert.True(painted.r > 240 && painted.g < 15 && painted.b < 15);
    }

    [Fact]
    public void SaveOnShareStoresTheBytesAndAModifiedThumbnail()
    {
        Play play = Play.Started();
        play.Edit("S3");
        // A 64 by 32 transparent picture with one red pixel is passed as the painted pixels.
        Color32[] colors = new Color32[64 * 32];
        colors[0] = Play.Red;
        play.Game.m_Library.SaveOnShare(new byte[] { 1, 2, 3 }, colors, 64, 32);
        // The bytes 1, 2, 3 in base64 are AQID.
        Assert.Equal("AQID", PlayerPrefs.GetString("Standard_S3"));
        Assert.Equal(64, PlayerPrefs.GetInt("Standard_S3_w"));
        Assert.Equal(32, PlayerPrefs.GetInt("Standard_S3_h"));
        Assert.Equal(1, PlayerPrefs.GetInt("Standard_S3_Modified"));
        // The thumbnail is half the picture's height, 32 to 16, just as 512-wide art gets a
        // 256-wide thumbnail.
        Assert.Equal(16, PlayerPrefs.GetInt("Standard_S3_Thumb_h"));
    }

    [Fact]
    public void BuyingAPackUnlocksItOnlyWhenPaid()
    {
        Play play = Play.Started();
        play.Do(Play.Animals, "wait 1", "click Canvas/Preview/Content/A1");
        // Until PayForTests is set the store reports the purchase as not paid, and the lock stays.
        Assert.Contains("Store: animals.pack not paid", play.Do("click Canvas/PurchaseImage/BuyPack"));
        Assert.True(Play.Shown("Canvas/Preview/Content/A1/Panel/LockImage"));
        UnityPurchasing.PayForTests = true;
        play.Do("click Canvas/Preview/Content/A1", "click Canvas/PurchaseImage/BuyPack");
        // Paying unlocks every picture of the pack, not just the one clicked: A4 and A6 as well as
        // A1.
        Assert.False(Play.Shown("Canvas/Preview/Content/A4/Panel/LockImage"));
        // An unlocked picture is marked by the value 99 under name_Unlocked.
        Assert.Equal(99, PlayerPrefs.GetInt("A6_Unlocked"));
        // Pictures of the Sea pack stay untouched.
        Assert.False(PlayerPrefs.HasKey("Se1_Unlocked"));
        play.Do("click Canvas/Preview/Content/A2", "wait 1");
        Assert.True(Play.Shown("Canvas/Painting"));
    }

    [Fact]
    public void BuyingAllPacksUnlocksEveryPack()
    {
        Play play = Play.Started();
        play.Do(Play.Animals, "wait 1", "click Canvas/Preview/Content/A1");
        UnityPurchasing.PayForTests = true;
        // The all-packs purchase can be made straight from a single pack's dialog, which then
        // closes.
        Assert.Contains("Store: unlock.all.packs paid", play.Do("click Canvas/PurchaseImage/BuyAll"));
        Assert.False(Play.Shown("Canvas/PurchaseImage"));
        // Pictures of other packs, such as Se1 and Y6, get the unlock value 99 as well.
        Assert.Equal(99, PlayerPrefs.GetInt("Se1_Unlocked"));
        Assert.Equal(99, PlayerPrefs.GetInt("Y6_Unlocked"));
        Assert.False(Play.Shown("Canvas/Preview/Content/A1/Panel/LockImage"));
    }

    [Fact]
    public void BuyingThePalettesHidesEveryLockForGood()
    {
        Play play = Play.Started();
        play.Edit("S1");
        play.Do("click Canvas/Painting/Colors", "wait 0.5");
        // Purple lies in the second, locked palette, so clicking it opens PurchaseColors instead
        // of choosing the colour.
        Assert.Contains("shown: PurchaseColors", play.Do("click Canvas/Colors/ColorPanelHolder2/Purple"));
        Assert.Equal("$1.99", Play.Get("Canvas/PurchaseColors/Price").GetComponent<Text>().text);
        Assert.Contains("Store: colors.palette not paid", play.Do("click Canvas/PurchaseColors/Buy"));
        Assert.True(Play.Shown("Canvas/Colors/ColorPanelHolder2/Lock"));
        UnityPurchasing.PayForTests = true;
        // While the palette is still locked, clicking the lock itself reopens the purchase dialog.
        play.Do("click Canvas/Colors/ColorPanelHolder2/Lock", "click Canvas/PurchaseColors/Buy");
        Assert.False(Play.Shown("Canvas/Colors/ColorPanelHolder2/Lock"));
        play.Do("click Canvas/Colors/ColorPanelHolder2/Purple");
        // Once the palette is unlocked, the colour is chosen and pushed to the front of the
        // history.
        Assert.Equal(new Color32(128, 0, 160, 255), Play.ColorOf("Canvas/Painting/History/History1"));
        Play.Started(play.Folder);
        // activeSelf reads the lock's own switch whether or not its palette is open after the new
        // start.
        Assert.False(Play.Get("Canvas/Colors/ColorPanelHolder2/Lock").activeSelf);
    }

    [Fact]
    public void RemovingAdsTakesEffectAtTheNextStart()
    {
        Play play = Play.Started();
        play.Do("click Canvas/Tabs/Info", "wait 1", "click Canvas/Info/Content/RemoveAds");
        // The first, unpaid click leaves NoAds short of 99.
        Assert.NotEqual(99, PlayerPrefs.GetInt("NoAds"));
        UnityPurchasing.PayForTests = true;
        Assert.Contains("Store: Remove.Ads paid", play.Do("click Canvas/Info/Content/RemoveAds"));
        Assert.Equal(99, PlayerPrefs.GetInt("NoAds"));
        // NoAds is saved at once, but ShowAds stays true in the running game and is false only
        // after the next start.
        Assert.True(TALTADORInAppPurchase.ShowAds);
        Play.Started(play.Folder);
        Assert.False(TALTADORInAppPurchase.ShowAds);
    }

    [Fact]
    public void RestoringUnlocksOwnedProductsAndRemovesAds()
    {
        Play play = Play.Started();
        // Each product is marked owned with 1 or not owned with 0; animals.pack at 0 must stay
        // locked.
        TALTADORInAppPurchase.RestoreTransactions(new Dictionary<string, int> { { "colors.palette", 1 }, { "sea.pack", 1 }, { "paintings.pack", 1 }, { "animals.pack", 0 } });
        Assert.False(Play.Get("Canvas/Colors/ColorPanelHolder2/Lock").activeSelf);
        Assert.Equal(99, PlayerPrefs.GetInt("Se6_Unlocked"));
        Assert.Equal(99, PlayerPrefs.GetInt("W1_Unlocked"));
        Assert.NotEqual(99, PlayerPrefs.GetInt("A1_Unlocked"));
        // Restoring also sets NoAds although Remove.Ads is not among the restored products.
        Assert.Equal(99, PlayerPrefs.GetInt("NoAds"));
        Play.Started(play.Folder);
        Assert.False(TALTADORInAppPurchase.ShowAds);
    }

    [Fact]
    public void BackClosesTheTopmostLayerThenExits()
    {
        Play play = Play.Started();
        play.Edit("S1");
        // Opening the palette and then its purchase dialog stacks two layers over the editor.
        play.Do("click Canvas/Painting/Colors", "wait 0.5", "click Canvas/Colors/ColorPanelHolder2/Lock");
        // Each back closes only the topmost layer: first the purchase dialog, then the palette.
        Assert.Contains("hidden: PurchaseColors", play.Do("back"));
        Assert.Contains("hidden: Colors", play.Do("back"));
        Assert.Contains("shown: Preview", play.Do("back", "wait 1"));
        // Leaving the editor by back saves the picture as modified even without a fill.
        Assert.Equal(1, PlayerPrefs.GetInt("Standard_S1_Modified"));
        Assert.Contains("shown: Library", play.Do("back", "wait 1"));
        play.Do("click Canvas/Tabs/Info", "wait 1");
        // Back from another tab returns to Library rather than opening the exit dialog.
        Assert.Contains("shown: Library", play.Do("back", "wait 1"));
        // From Library, back opens the exit dialog and a second back closes it.
        Assert.Contains("shown: Exit", play.Do("back"));
        Assert.Contains("hidden: Exit", play.Do("back"));
        // A third back reopens the dialog, and Yes logs App Closed and stops the engine.
        string exit = play.Do("back", "click Canvas/Exit/Yes");
        Assert.Contains("Analytics: App Closed", exit);
        Assert.False(Engine.Running);
    }

    [Fact]
    public void ALinkIsLoggedAndOpened()
    {
        Play play = Play.Started();
        string opened = play.Do("click Canvas/Tabs/Info", "wait 1", "click Canvas/Info/Content/Link");
        // The link's address is expected both in the analytics line and in the OpenURL line.
        Assert.Contains("Analytics: ClickOnInHouseAd / Click On In House Ad / https://example.com/apps", opened);
        Assert.Contains("OpenURL: https://example.com/apps", opened);
    }

    [Fact]
    public void InfoContentFollowsTheDragThenCoastsToAStop()
    {
        Play play = Play.Started();
        play.Do("click Canvas/Tabs/Info", "wait 1");
        Transform content = Play.Get("Canvas/Info/Content").transform;
        play.Do("drag Canvas/Info 0 20");
        // Right after a 20-unit drag the content has moved at least the 20 units dragged, and at
        // most 38.
        Assert.InRange(content.localPosition.y, 20f, 38f);
        play.Do("wait 0.1");
        // It keeps moving after the drag ends, reaching 60 to 150 within a tenth of a second.
        Assert.InRange(content.localPosition.y, 60f, 150f);
        play.Do("wait 25");
        float stopped = content.localPosition.y;
        // After coasting it settles at 200.
        Assert.InRange(stopped, 199.9f, 200.1f);
        play.Do("wait 1");
        // Exact equality a second later shows the motion has stopped, not merely slowed.
        Assert.Equal(stopped, content.localPosition.y);
    }

    [Fact]
    public void CollectionPagesSnapToTheNextPreviousOrNearestPage()
    {
        Play play = Play.Started();
        Transform pages = Play.Get("Canvas/Library/Pages").transform;
        // Pages sit 768 units apart: a 300-unit drag to the left snaps to the second page at -768,
        // within a float margin of 0.01.
        play.Do("drag Canvas/Library -300 0", "wait 2");
        Assert.InRange(pages.localPosition.x, -768.01f, -767.99f);
        play.Do("drag Canvas/Library 300 0", "wait 2");
        Assert.InRange(pages.localPosition.x, -0.01f, 0.01f);
        // A half-unit drag is too small to turn a page, and the pages snap back to the nearest
        // one, the first.
        play.Do("drag Canvas/Library 0.5 0", "wait 2");
        Assert.InRange(pages.localPosition.x, -0.01f, 0.01f);
        // Two 600-unit drags in a row, with no wait between them, move two pages to -1536.
        play.Do("drag Canvas/Library -600 0", "drag Canvas/Library -600 0", "wait 3");
        Assert.InRange(pages.localPosition.x, -1536.01f, -1535.99f);
        play.Do("drag Canvas/Library 600 0", "wait 2");
        Assert.InRange(pages.localPosition.x, -768.01f, -767.99f);
        // From -768, a 300-unit drag right returns to the first page, then a 600-unit drag left
        // goes back to -768.
        play.Do("drag Canvas/Library 300 0", "wait 2", "drag Canvas/Library -600 0", "wait 2");
        Assert.InRange(pages.localPosition.x, -768.01f, -767.99f);
        // A drag exactly one page long moves one page, from -768 to -1536.
        play.Do("drag Canvas/Library -768 0", "wait 2");
        Assert.InRange(pages.localPosition.x, -1536.01f, -1535.99f);
    }
}
