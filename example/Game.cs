/*
 * Creates every object of the scene: a root Canvas holding the menu, library, tabs, screens and
 * dialogs, plus a camera, two quads and root objects for the store, analytics and touch input.
 * Each reference a component needs is put in a field, and each button gets a listener. The
 * constructor resets the engine and sets the save folder before Build runs, then runs one frame.
 * Run splits a command line and acts through Click, Tap, Drag or the Input fields. It then
 * compares the active direct children of the canvas before and after the command and prints each
 * one that appeared or vanished. Show keeps exactly the listed members of m_Screens active, and
 * the menu's event hooks call it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Lean;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Does the engine's part: builds in code the scene that the scripts sit in, with their fields
/// set as the inspector would set them, then runs frames and the player's typed commands.
/// </summary>
public class Game
{
    /// <summary>
    /// The "wait" command turns seconds into frames with this value, so "wait 0.5" runs round(0.5 ×
    /// 60) = 30 frames.
    /// </summary>
    public const float FrameTime = 1f / 60;
    /// <summary>
    /// Buttons go four to a page, index i on Page(i / 4 + 1), so these eleven names fill Page1 and
    /// Page2 with four each and Page3 with three.
    /// </summary>
    static readonly string[] Collections = { "Standard", "Matryoshka", "Mandala", "Geometry", "Animals", "Christmas", "Sea", "Florals", "Mandala2", "Paintings", "Animals2" };

    public ENKUIMainMenu m_Menu;
    public TALTADORLibrary m_Library;
    public TALTADORFillHandler m_Filler;
    public TALTADORInAppPurchase m_Purchase;
    /// <summary>
    /// Panels lists the active direct children of this object, so only they are reported as shown
    /// or hidden.
    /// </summary>
    private GameObject m_Canvas;
    /// <summary>
    /// These are the only objects Show switches on and off; the dialogs and waiting panels are left
    /// as they are.
    /// </summary>
    private GameObject[] m_Screens;

    public Game(string folder)
    {
        // Clears the objects, coroutines, input and test answers left by any earlier Game, so each
        // game starts from an empty scene.
        Engine.Reset();
        // Set before any component exists or any frame runs, so the path is already in place when
        // Awake and Start run.
        Application.persistentDataPath = folder;
        Build();
        // This frame sends Awake and Start to every component Build added, so the scene is live
        // before the first command.
        Frames(1);
    }

    void Build()
    {
        m_Canvas = Make("Canvas", null);
        GameObject canvas = m_Canvas;
        canvas.AddComponent<CanvasGroup>();
        canvas.AddComponent<TALTADORFade>();
        ENKUIMainMenu menu = m_Menu = canvas.AddComponent<ENKUIMainMenu>();
        TALTADORLibrary library = m_Library = canvas.AddComponent<TALTADORLibrary>();
        menu.m_Library = library;

        GameObject cam = Make("Main Camera", null);
        cam.AddComponent<Camera>().orthographicSize = 5;
        cam.transform.position = new Vector3(0, 0, -10);
        // Only this quad gets a MeshCollider, so Tap's raycast can hit it. LargeImage at z -0.01
        // has none, so the ray passes through it.
        MeshRenderer quad = MakeQuad("Quad", 0);
        quad.gameObject.AddComponent<MeshCollider>();
        TALTADORFillHandler filler = m_Filler = quad.gameObject.AddComponent<TALTADORFillHandler>();
        MeshRenderer sketch = MakeQuad("LargeImage", -0.01f);
        filler.m_Library = library;
        filler.LargeImage = sketch;
        library.m_Filler = menu.m_FillHandler = filler;
        menu.m_QuadsRenderers = new MeshRenderer[] { quad, sketch };

        GameObject tabs = Make("Tabs", canvas);
        ToggleGroup group = tabs.AddComponent<ToggleGroup>();
        menu.m_LibraryToggle = MakeToggle("Library", tabs, group, true);
        menu.m_MyWorkToggle = MakeToggle("MyWork", tabs, group, false);
        menu.m_InfoToggle = MakeToggle("Info", tabs, group, false);

        GameObject libraryPanel = Make("Library", canvas);
        // One screen wide and 800 high. The Pages content is widened below to hold every page side
        // by side.
        libraryPanel.transform.sizeDelta = new Vector2(Screen.width, 800);
        ScrollRect pagesRect = libraryPanel.AddComponent<ScrollRect>();
        pagesRect.vertical = false;
        GameObject pages = Make("Pages", libraryPanel);
        pagesRect.content = pages.transform;
        HorizontalScrollSnap snap = libraryPanel.AddComponent<HorizontalScrollSnap>();
        snap.ScreensContainer = pages.transform;
        snap.ItemWidth = Screen.width;
        for (int i = 0; i < Collections.Length; i++)
        {
            // Reuses a page made for an earlier index: i 0–3 give Page1, 4–7 give Page2, 8–10 give
            // Page3.
            Transform page = pages.transform.FindChild("Page" + (i / 4 + 1));
            GameObject pageObject = page != null ? page.gameObject : Make("Page" + (i / 4 + 1), pages);
            // Copied into a local made fresh for each pass. A lambda reading Collections[i] would
            // capture the single loop variable and see i == 11 when clicked.
            string collection = Collections[i];
            MakeButton(collection, pageObject, () => menu.OnPreviewGroup(collection), collection);
        }
        // childCount is now the page count, so three pages make the content 3 × Screen.width wide.
        pages.transform.sizeDelta = new Vector2(Screen.width * pages.transform.childCount, 800);

        GameObject preview = Make("Preview", canvas, false);
        // MakeScroll returns the Content child, not the panel, so the library gets the object that
        // holds the scrolled items.
        library.m_PreviewScrollPanel = MakeScroll(preview);
        menu.m_PreviewPanel = preview;
        GameObject myWork = Make("MyWork", canvas, false);
        library.m_MyWorkScrollPanel = MakeScroll(myWork);

        GameObject info = Make("Info", canvas, false);
        ENKUIScroll infoScroll = info.AddComponent<ENKUIScroll>();
        infoScroll.m_Content = Make("Content", info);
        MakeButton("Link", infoScroll.m_Content, () => menu.OpenLink("https://example.com/apps"), "More apps");
        // A root object, not under the canvas, so Panels never reports it.
        GameObject store = Make("Store", null);
        TALTADORInAppPurchase purchase = m_Purchase = store.AddComponent<TALTADORInAppPurchase>();
        store.AddComponent<TALTADORAndroidIAP>();
        store.AddComponent<TALTADORVideoAds>();
        MakeButton("RemoveAds", infoScroll.m_Content, purchase.RemoveAds, "Remove ads");

        GameObject template = Make("PreviewButtonTemplate", canvas, false);
        Button templateButton = template.AddComponent<Button>();
        // The listener passes whatever object is selected when it fires. Click selects the clicked
        // object before invoking, so that object is passed rather than the template.
        templateButton.onClick.AddListener(() => library.SetWorkingImage(EventSystem.current.currentSelectedGameObject));
        GameObject panel = Make("Panel", template);
        Make("Image", panel).AddComponent<Image>();
        Make("LockImage", panel, false).AddComponent<Image>();
        library.m_PreviewButtomTemplate = template;

        GameObject painting = menu.m_PaintingPanel = Make("Painting", canvas, false);
        menu.m_HomeButton = MakeButton("Home", painting, () => { filler.SaveCurrentProgress(); menu.OnLeaveEditor(); }, null);
        MakeButton("Undo", painting, filler.Undo, null);
        MakeButton("Reset", painting, menu.ResetButtonClicked, null);
        MakeButton("Share", painting, filler.SaveToJPG, null);
        MakeButton("Colors", painting, menu.ToggleColorsPanel, null);
        GameObject history = Make("History", painting);
        // Being in this array is what makes TALTADORColorButton take its history path. The three
        // buttons start red, green and blue.
        menu.m_ColorHistory = new GameObject[] { MakeColor("History1", history, 255, 0, 0), MakeColor("History2", history, 0, 160, 0), MakeColor("History3", history, 0, 0, 255) };

        GameObject colors = menu.m_ColorsPanel = MakeDialog("Colors", canvas);
        GameObject holder1 = Make("ColorPanelHolder1", colors);
        MakeColor("Yellow", holder1, 255, 220, 0);
        MakeColor("Orange", holder1, 255, 128, 0);
        MakeColor("Green", holder1, 0, 160, 0);
        GameObject holder2 = Make("ColorPanelHolder2", colors);
        MakeColor("Purple", holder2, 128, 0, 160);
        MakeColor("Pink", holder2, 255, 120, 180);
        MakeColor("Brown", holder2, 120, 70, 20);
        // Declared before the call so the lambda can capture the variable that receives the
        // button's object. The lambda only reads it on a click, after that assignment.
        GameObject paletteLock = null;
        // Named "Lock" and placed beside Purple, Pink and Brown. While it is active, Click sends
        // their clicks to it.
        paletteLock = MakeButton("Lock", holder2, () => menu.OnPurchaseColorsClick(paletteLock), null).gameObject;
        menu.PurchaseColorsButtons = new GameObject[] { paletteLock };

        GameObject purchaseImage = menu.m_PurchaseImagePanel = MakeDialog("PurchaseImage", canvas);
        MakeButton("BuyPack", purchaseImage, menu.OnPurchaseGroup, "Buy this pack");
        menu.m_UnlockGroupPrice = MakeText("PackPrice", purchaseImage, string.Empty);
        MakeButton("BuyAll", purchaseImage, menu.OnPurchaseAllGroups, "Buy all packs");
        menu.m_UnlockAllGroupsPrice = MakeText("AllPrice", purchaseImage, string.Empty);
        menu.m_WatchVideoButton = MakeButton("WatchVideo", purchaseImage, menu.OnWatchVideoButtonClicked, "Watch a video");
        // Close only deactivates the dialog; it does not go through the dialog's fade.
        MakeButton("Close", purchaseImage, () => purchaseImage.SetActive(false), null);

        GameObject purchaseColors = menu.m_PurchaseColorsPanel = MakeDialog("PurchaseColors", canvas);
        MakeButton("Buy", purchaseColors, menu.OnDoPurchaseColors, "Buy the palettes");
        menu.m_PalettePriceText = MakeText("Price", purchaseColors, string.Empty);
        MakeButton("WatchVideo", purchaseColors, menu.OnUnlockSinglePaletteByVideoButtonClicked, "Watch a video");

        GameObject reset = menu.m_ResetPanel = Make("ResetPanel", canvas, false);
        MakeButton("Yes", reset, menu.ResetImage, "Reset the picture?");
        MakeButton("No", reset, menu.CancelReset, null);
        GameObject exit = menu.m_ExitPanel = MakeDialog("Exit", canvas);
        MakeButton("Yes", exit, menu.ExitApp, "Exit?");
        MakeButton("No", exit, () => exit.SetActive(false), null);
        menu.m_WaitingSign = Make("WaitingSign", canvas, false);
        MakeText("Text", menu.m_WaitingSign, "Please wait");
        // One object serves as both the library's waiting screen and the menu's cover panel.
        GameObject waiting = library.m_WaitingScreen = menu.m_CoverPanel = Make("WaitingScreen", canvas, false);
        // Ten leaves, Leaf1 to Leaf10, all created hidden.
        library.m_WaitingFlowLeaves = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            library.m_WaitingFlowLeaves[i] = Make("Leaf" + (i + 1), waiting, false);
        }
        menu.m_RootPanel = canvas;

        m_Screens = new GameObject[] { tabs, libraryPanel, preview, myWork, info, painting };
        // Each hook gets its own UnityEvent with a single listener.
        menu.m_OnToggleLibraryEvent = Event(() => Show(tabs, libraryPanel));
        menu.m_OnToggleMyWorkEvent = Event(() => { Show(tabs, myWork); library.GenerateMyWork(); });
        menu.m_OnToggleInfoEvent = Event(() => Show(tabs, info));
        menu.m_OnGeneratePreviewEvent = Event(() => Show(tabs, preview));
        menu.m_OnOpenPurchaseImageEvent = Event(() => purchaseImage.SetActive(true));
        GameObject[] shownBeforeEditor = null;
        // Records which screens are active when the editor opens, then shows only painting. The
        // captured shownBeforeEditor is how the next hook knows what to restore.
        menu.m_OnOpenEditorEvent = Event(() => { shownBeforeEditor = Array.FindAll(m_Screens, screen => screen.activeSelf); Show(painting); });
        // Brings back the screens that were active when the editor last opened.
        menu.m_OnLeaveEditorToPreviewEvent = Event(() => { Show(shownBeforeEditor); library.ReGeneratePreview(); });

        GameObject analytics = Make("Analytics", null);
        analytics.AddComponent<TALTADORAnalytics>();
        analytics.AddComponent<GoogleAnalyticsV4>();
        Make("LeanTouch", null).AddComponent<LeanTouch>();
    }

    void Show(params GameObject[] shown)
    {
        foreach (GameObject panel in m_Screens)
        {
            // For example, Show(tabs, info) leaves tabs and info active and turns the other four
            // screens off.
            panel.SetActive(Array.IndexOf(shown, panel) >= 0);
        }
    }

    static UnityEvent Event(UnityAction call)
    {
        UnityEvent e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        // A null parent makes a root object, which Engine.Roots and Locate find by name.
        go.transform.SetParent(parent == null ? null : parent.transform);
        go.SetActive(active);
        return go;
    }

    static GameObject MakeDialog(string name, GameObject parent)
    {
        // Dialogs start inactive and fully transparent.
        GameObject go = Make(name, parent, false);
        go.AddComponent<CanvasGroup>().alpha = 0;
        go.AddComponent<TALTADORFade>();
        return go;
    }

    static GameObject MakeScroll(GameObject panel)
    {
        // Same size as the library panel. Only horizontal scrolling is turned off, so the content
        // scrolls vertically.
        panel.transform.sizeDelta = new Vector2(Screen.width, 800);
        ScrollRect rect = panel.AddComponent<ScrollRect>();
        rect.horizontal = false;
        GameObject content = Make("Content", panel);
        content.AddComponent<VerticalLayoutGroup>().enabled = false;
        content.AddComponent<ContentSizeFitter>().enabled = false;
        rect.content = content.transform;
        return content;
    }

    static MeshRenderer MakeQuad(string name, float z)
    {
        GameObject go = Make(name, null);
        go.transform.position = new Vector3(0, 0, z);
        // With the camera's orthographicSize of 5 the view is 10 units high, so a 7.5-unit quad
        // covers three quarters of it.
        go.transform.localScale = new Vector3(7.5f, 7.5f, 1);
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        // Each quad gets its own material. White with alpha 0 makes it invisible until something
        // changes the colour.
        renderer.sharedMaterial = new Material(null);
        renderer.sharedMaterial.color = new Color(1, 1, 1, 0);
        go.AddComponent<TALTADORFade>();
        return renderer;
    }

    static Text MakeText(string name, GameObject parent, string text)
    {
        Text t = Make(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button MakeButton(string name, GameObject parent, UnityAction onClick, string label)
    {
        GameObject go = Make(name, parent);
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        // A null label leaves the button with no Text child, so Print shows only its name.
        if (label != null)
        {
            MakeText("Text", go, label);
        }
        return button;
    }

    Toggle MakeToggle(string name, GameObject parent, ToggleGroup group, bool on)
    {
        Toggle toggle = Make(name, parent).AddComponent<Toggle>();
        toggle.group = group;
        // isOn is set before the listener is added, so the starting state does not call the menu
        // during Build.
        toggle.isOn = on;
        // Fires for both on and off changes and ignores the value. m_Menu is read only when the
        // listener fires.
        toggle.onValueChanged.AddListener(value => m_Menu.OnMainTogglesChanged());
        return toggle;
    }

    static GameObject MakeColor(string name, GameObject parent, byte r, byte g, byte b)
    {
        GameObject go = Make(name, parent);
        TALTADORColorButton colorButton = go.AddComponent<TALTADORColorButton>();
        colorButton.m_ColorImage = go.AddComponent<Image>();
        colorButton.m_ColorImage.color = new Color32(r, g, b, 255);
        // This Button is what Click invokes; the colour component alone would not be clickable.
        go.AddComponent<Button>().onClick.AddListener(colorButton.OnColorButtonClicked);
        return go;
    }

    public void Frames(int count)
    {
        // Stops early once Engine.Running turns false, so a "wait" after the game quits runs no
        // more frames.
        for (int i = 0; i < count && Engine.Running; i++)
        {
            Engine.Frame(FrameTime);
        }
    }

    /// <summary>Runs one typed command; afterwards prints the panels it showed or hid.</summary>
    public void Run(string line)
    {
        // Empty entries are dropped, so extra spaces still give one part per word. A blank line
        // returns before any panel is listed.
        string[] a = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return;
        }
        List<string> before = Panels();
        try
        {
            switch (a[0])
            {
                case "click":
                    // One frame lets Update and coroutines react to the click before the panels
                    // are compared.
                    Click(a[1]);
                    Frames(1);
                    break;
                case "tap":
                    Tap(new Vector3(Number(a[1]), Number(a[2]), 0));
                    // Tap runs its own two frames.
                    break;
                case "drag":
                    Drag(a[1], new Vector2(Number(a[2]), Number(a[3])));
                    Frames(1);
                    break;
                case "back":
                    // Set for one frame only, because Engine.Frame resets keyUp at its end.
                    Input.keyUp = KeyCode.Escape;
                    Frames(1);
                    break;
                case "wait":
                    // "wait 1" runs 60 frames and "wait 0.01" rounds 0.6 up to 1. Anything under
                    // 1/120 s rounds to 0 frames.
                    Frames((int)Math.Round(Number(a[1]) / FrameTime));
                    break;
                case "screen":
                    // Starts at the canvas. Inactive objects are skipped together with everything
                    // under them.
                    Print(m_Canvas.transform, string.Empty);
                    break;
                default:
                    Console.WriteLine("Error: unknown command " + a[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("Error: " + a[0] + " needs other arguments");
        }
        List<string> after = Panels();
        // Compares by name: a panel counts as shown if it is active now and was not before.
        foreach (string shown in after.FindAll(p => !before.Contains(p)))
        {
            Console.WriteLine("shown: " + shown);
        }
        foreach (string hidden in before.FindAll(p => !after.Contains(p)))
        {
            Console.WriteLine("hidden: " + hidden);
        }
    }

    List<string> Panels()
    {
        List<string> names = new List<string>();
        // Iterating a Transform visits only its direct children, so nested panels are never
        // listed.
        foreach (Transform child in m_Canvas.transform)
        {
            if (child.gameObject.activeSelf)
            {
                names.Add(child.name);
            }
        }
        return names;
    }

    static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same on every machine locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>The object at a path such as "Canvas/Tabs/Library", shown or not.</summary>
    public static Transform Locate(string path)
    {
        // The split makes at most two parts: "Canvas/Tabs/Library" gives "Canvas" and
        // "Tabs/Library". The first root with the first name is used, and the rest of the path
        // goes to FindChild.
        string[] parts = path.Split(new char[] { '/' }, 2);
        GameObject root = Engine.Roots().Find(o => o.name == parts[0]);
        return root == null ? null : parts.Length == 1 ? root.transform : root.transform.FindChild(parts[1]);
    }

    /// <summary>The object at that path, if it is on screen.</summary>
    static GameObject Find(string path)
    {
        Transform t = Locate(path);
        // activeInHierarchy needs every ancestor to be active, so a button inside a hidden dialog
        // counts as not on screen.
        if (t == null || !t.gameObject.activeInHierarchy)
        {
            Console.WriteLine("Error: " + path + (t == null ? " is not in the scene" : " is not on screen"));
            return null;
        }
        return t.gameObject;
    }

    static void Click(string path)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            return;
        }
        // A lock drawn over a palette takes the clicks meant for the colours under it.
        Transform cover = target.transform.parent == null ? null : target.transform.parent.FindChild("Lock");
        if (cover != null && cover.gameObject.activeSelf)
        {
            target = cover.gameObject;
        }
        // Selected before any listener runs, so a listener that reads the selection sees this
        // target.
        EventSystem.current.currentSelectedGameObject = target;
        Console.WriteLine("clicked " + target.name);
        Toggle toggle = target.GetComponent<Toggle>();
        Button button = target.GetComponent<Button>();
        // A toggle is checked before a button and is only ever turned on, whether or not it is
        // interactable.
        if (toggle != null)
        {
            toggle.isOn = true;
        }
        else if (button != null && button.interactable)
        {
            // A button with interactable false falls to the error below and its listeners do not
            // run.
            button.onClick.Invoke();
        }
        else
        {
            Console.WriteLine("Error: " + path + " can't be clicked");
        }
    }

    void Tap(Vector3 position)
    {
        // Held down for one frame and released the next, so code polling GetMouseButton(0) sees a
        // press and then a release.
        Input.mousePosition = position;
        Input.mouseDown = true;
        Frames(1);
        Input.mouseDown = false;
        Frames(1);
        RaycastHit hit;
        // Cast after the two frames, through the tapped screen point from the main camera.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit))
        {
            Texture2D tex = hit.collider.GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D;
            if (tex != null)
            {
                // Row-major lookup. On a 512×512 texture, UV (0.5, 0.25) gives x 256 and y 128, so
                // the index is 256 + 128 × 512 = 65792.
                Color32 c = tex.GetPixels32()[(int)(hit.textureCoord.x * tex.width) + (int)(hit.textureCoord.y * tex.height) * tex.width];
                Console.WriteLine("picture at the tap: " + c);
            }
        }
    }

    static void Drag(string path, Vector2 delta)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            return;
        }
        PointerEventData data = new PointerEventData();
        // Begin, drag and end share one event object. Its delta is zero during begin, and then the
        // whole delta is applied in a single drag step.
        target.GetComponents<IBeginDragHandler>().ForEach(h => h.OnBeginDrag(data));
        data.delta = delta;
        target.GetComponents<IDragHandler>().ForEach(h => h.OnDrag(data));
        target.GetComponents<IEndDragHandler>().ForEach(h => h.OnEndDrag(data));
    }

    static void Print(Transform t, string indent)
    {
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        string line = indent + t.name;
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        Button button = t.GetComponent<Button>();
        Toggle toggle = t.GetComponent<Toggle>();
        if (text != null)
        {
            line += " \"" + text.text + "\"";
        }
        if (image != null)
        {
            // A sprite is shown by name. Without one the colour is printed as bytes, such as an
            // RGBA of 255, 0, 0, 255.
            line += image.sprite != null ? " [" + image.sprite.name + "]" : " " + (Color32)image.color;
        }
        // Only disabled buttons are marked; enabled ones get no note.
        if (button != null && !button.interactable)
        {
            line += " (disabled)";
        }
        if (toggle != null && toggle.isOn)
        {
            line += " (on)";
        }
        Console.WriteLine(line);
        foreach (Transform child in t)
        {
            // Each level of depth adds two spaces of indent.
            Print(child, indent + "  ");
        }
    }
}
