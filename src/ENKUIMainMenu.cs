/*
 * Awake publishes this component as Instance, and Start subscribes to TALTADORInAppPurchase's
 * purchase and video completion events. Most screen changes fade this object's TALTADORFade to 0,
 * then in the fade's OnComplete fade it back to 1 and invoke one of the UnityEvents, so listeners
 * swap panels while the root is invisible. Purchases and rewarded videos start here, and their
 * results come back through the two handlers subscribed in Start, which unlock groups, images or
 * palette buttons and log analytics. Update turns the Escape key into closing the topmost open
 * panel, and the color helpers keep a three-slot history with the newest color in slot 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

/// <summary>
/// Menu layer singleton. It drives screen changes through fades on this object's TALTADORFade and
/// sends purchase and video-unlock results on to the library and the palette buttons.
/// </summary>
public class ENKUIMainMenu : MonoBehaviour
{
    public GameObject m_WaitingSign;
    /// <summary>
    /// These renderers fade out with the root when leaving the editor and are faded back in only by
    /// OpenEditor. Start clears their shared material textures.
    /// </summary>
    public MeshRenderer[] m_QuadsRenderers;
    public static event Action OnUnityLoaded;
    public GameObject m_RootPanel;
    public GameObject m_CoverPanel;
    public TALTADORLibrary m_Library;
    public GameObject m_PurchaseImagePanel;
    public Button m_WatchVideoButton;
    public GameObject m_PaintingPanel;
    public GameObject m_ColorsPanel;
    /// <summary>
    /// This is the color history read and rotated by setHistoryColor and
    /// setHistoryColorFromHistoryPanel. Both index slots 0 to 2, so the array needs at least three
    /// entries, each with a TALTADORColorButton.
    /// </summary>
    public GameObject[] m_ColorHistory;
    public GameObject m_ResetPanel;
    public TALTADORFillHandler m_FillHandler;
    public float m_FadeDuration = 0.3f;

    public Toggle m_LibraryToggle;
    public Toggle m_MyWorkToggle;
    public Toggle m_InfoToggle;

    public UnityEvent m_OnToggleLibraryEvent;
    public UnityEvent m_OnToggleMyWorkEvent;
    public UnityEvent m_OnToggleInfoEvent;
    public UnityEvent m_OnOpenPurchaseImageEvent;
    public UnityEvent m_OnOpenEditorEvent;
    public UnityEvent m_OnGeneratePreviewEvent;
    public UnityEvent m_OnLeaveEditorToPreviewEvent;

    public Button m_HomeButton;

    public GameObject m_PreviewPanel;

    /// <summary>
    /// True when the reset panel is open or the painting panel is hidden. When
    /// m_Library.m_IsLandscape is false, it is also true while the colors panel is open.
    /// </summary>
    public bool Pause { get { if (!m_Library.m_IsLandscape) { return m_ColorsPanel.activeSelf || m_ResetPanel.activeSelf || !m_PaintingPanel.activeSelf; }
            return m_ResetPanel.activeSelf || !m_PaintingPanel.activeSelf; } }

    public static ENKUIMainMenu Instance { get; private set; }

    public GameObject m_PurchaseColorsPanel;
    public GameObject[] PurchaseColorsButtons;

    public Text m_PalettePriceText;
    public Text m_UnlockAllGroupsPrice;
    public Text m_UnlockGroupPrice;

    /// <summary>
    /// Holds the palette purchase button last clicked in OnPurchaseColorsClick. Its parent's name
    /// is the id sent for a video unlock and the PlayerPrefs key written when that video completes.
    /// </summary>
    private GameObject m_SelectedColorPaletteButton;
    public GameObject m_ExitPanel;

    void Awake()
    {
        // A later Awake on another instance overwrites this reference, so the last one to wake is
        // the one other code reaches.
        Instance = this;

        // Every unlock key in this class is compared against 99. A stored "remove.ads" of 99 makes
        // RemoveAds write 99 to "NoAds" on each launch.
        if (PlayerPrefs.GetInt("remove.ads") == 99)
        {
            RemoveAds();
        }
    }

    public void RemoveAds()
    {
        PlayerPrefs.SetInt("NoAds", 99);
    }
    
    #region Video
    public void OnVideoAdIsReady()
    {
        m_WatchVideoButton.interactable = true;
    }

    public void OnVideoAdError()
    {
        m_WatchVideoButton.interactable = false;
    }

    public void OnPurchaseGroup()
    {
        m_PurchaseImagePanel.SetActive(false);

        // The product id comes from the library's current group. The result arrives later in
        // Instance_OnPurchaseCompletedEvent.
        TALTADORInAppPurchase.Purchase(m_Library.GetCurrentGroupProductID());
    }

    public void OnPurchaseAllGroups()
    {
        m_PurchaseImagePanel.SetActive(false);

        TALTADORInAppPurchase.Purchase("unlock.all.packs");
    }

    public void OnWatchVideoButtonClicked()
    {
        m_PurchaseImagePanel.SetActive(false);
        // The selected image name is sent as the video id. Instance_OnWatchVideoCompletedEvent
        // treats any id without "ColorPanelHolder" as an image to unlock.
        if (TALTADORInAppPurchase.Instance.OnWatchVideoEvent != null)
        {
            TALTADORInAppPurchase.Instance.OnWatchVideoEvent(m_Library.m_SelectedImageName);
        }
    }

    public void OnUnlockSinglePaletteByVideoButtonClicked()
    {
        // Does nothing until a palette button has been clicked. The parent object's name is the
        // id, so palette holder names must contain "ColorPanelHolder" for the completion handler
        // to take the palette branch.
        if (m_SelectedColorPaletteButton != null)
        {
            m_PurchaseColorsPanel.SetActive(false);
            if (TALTADORInAppPurchase.Instance.OnWatchVideoEvent != null)
            {
                TALTADORInAppPurchase.Instance.OnWatchVideoEvent(m_SelectedColorPaletteButton.transform.parent.gameObject.name);
            }
        }
    }
    #endregion

    #region Transition
    public void OnLeaveEditor()
    {

        // Show waiting sign
        var rootFadeFX = GetComponent<TALTADORFade>().Fade(0, m_FadeDuration);
        m_WaitingSign.SetActive(true);

        // Fade quads
        foreach (var quad in m_QuadsRenderers)
        {
            quad.GetComponent<TALTADORFade>().Fade(0, m_FadeDuration);
        }

        // Only the root fades back in here. The quads stay at 0 until OpenEditor fades them in,
        // and the waiting sign stays up until the fade out completes.
        rootFadeFX.OnComplete = delegate
        {

            // Fade root back
            GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);
            // Go back to preview
            if (m_OnLeaveEditorToPreviewEvent != null)
            {
                m_OnLeaveEditorToPreviewEvent.Invoke();
            }

            m_WaitingSign.SetActive(false);
        };
    }

    public void OpenEditor(Action action)
    {
        m_WaitingSign.SetActive(true);
        // Fade root
        var rootFadeFX = GetComponent<TALTADORFade>().Fade(0, m_FadeDuration);
        rootFadeFX.OnComplete = delegate
        {

            // Leave
            if (action != null)
            {
                // Runs while the root is fully faded out, before the root and quads fade back in
                // and before the m_OnOpenEditorEvent listeners run. A null action is skipped.
                action();
            }

            // Fade root back
            GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);

            // Fade quads
            foreach (var quad in m_QuadsRenderers)
            {
                quad.GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);
            }

            // Open editor
            if (m_OnOpenEditorEvent != null)
            {
                m_OnOpenEditorEvent.Invoke();
            }

            m_WaitingSign.SetActive(false);
        };
    }

    public void OpenPurchaseImage()
    {
        // A price label is refreshed only when ProductsPrices already holds that product.
        // Otherwise it keeps its previous text.
        if (TALTADORInAppPurchase.ProductsPrices.ContainsKey("unlock.all.packs"))
        {
            m_UnlockAllGroupsPrice.text = TALTADORInAppPurchase.ProductsPrices["unlock.all.packs"];
        }
        if (TALTADORInAppPurchase.ProductsPrices.ContainsKey(m_Library.GetCurrentGroupProductID()))
        {
            m_UnlockGroupPrice.text = TALTADORInAppPurchase.ProductsPrices[m_Library.GetCurrentGroupProductID()];
        }
        if (m_OnOpenPurchaseImageEvent != null)
        {
            m_OnOpenPurchaseImageEvent.Invoke();
        }

            // Fade it
        m_PurchaseImagePanel.GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);
    }

    public void OnPurchaseColorsClick(GameObject sender)
    {
        // Remembered for the video unlock path, and so this button can be hidden once a video
        // unlocks its palette.
        m_SelectedColorPaletteButton = sender;
        if (TALTADORInAppPurchase.ProductsPrices.ContainsKey("colors.palette"))
        {
            m_PalettePriceText.text = TALTADORInAppPurchase.ProductsPrices["colors.palette"];
        }
        m_PurchaseColorsPanel.SetActive(true);
        m_PurchaseColorsPanel.GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);
    }
    public void OnDoPurchaseColors()
    {
        // "colors.palette" covers every palette. Its completion hides all PurchaseColorsButtons in
        // Instance_OnPurchaseCompletedEvent.
        TALTADORInAppPurchase.Purchase("colors.palette");

        m_PurchaseColorsPanel.SetActive(false);
    }
    
    public void ResetCamera()
    {
        // Restores the main camera to orthographic size 5, centered on x and y 0, keeping its
        // current z.
        Camera.main.orthographicSize = 5;
        Camera.main.transform.position = new Vector3(0, 0, Camera.main.transform.position.z);
    }
    #endregion

    void Start()
    {
        // Hides every palette button if "colors.palette" is stored as 99. checkColorPalettes below
        // then hides the individual palettes unlocked by video.
        CheckPurchasedColors();

        if (OnUnityLoaded != null)
        {
            OnUnityLoaded();
        }

        // Subscribed in Start, after every Awake, so TALTADORInAppPurchase.Instance must exist by
        // then.
        TALTADORInAppPurchase.Instance.OnPurchaseCompletedEvent += Instance_OnPurchaseCompletedEvent;
        TALTADORInAppPurchase.Instance.OnWatchVideoCompletedEvent += Instance_OnWatchVideoCompletedEvent;
        checkColorPalettes();

        foreach (var quad in m_QuadsRenderers)
        {
            // sharedMaterial is the material asset shared by every renderer using it, so this
            // clears the texture for all of them, not only these quads.
            quad.sharedMaterial.mainTexture = null;
        }
    }

    public void CheckPurchasedColors()
    {
        if (PlayerPrefs.GetInt("colors.palette") == 99)
        {
            foreach (var item in PurchaseColorsButtons)
            {
                item.SetActive(false);
            }
        }
    }

    void checkColorPalettes()
    {
        foreach (var item in PurchaseColorsButtons)
        {
            // Keyed by the parent's name, which is the same key
            // Instance_OnWatchVideoCompletedEvent writes after a palette video.
            if (PlayerPrefs.GetInt(item.transform.parent.gameObject.name) == 99)
            {
                item.SetActive(false);
            }
        }
    }
    void Instance_OnWatchVideoCompletedEvent(string imageName)
    {
        // The id decides the branch. A name containing "ColorPanelHolder" is a palette; anything
        // else is an image name passed to UnlockImage.
        if (!imageName.Contains("ColorPanelHolder"))
        {
            m_Library.UnlockImage(imageName, true, true);
            TALTADORAnalytics.LogUnlockImageWithVideo(imageName);
        }
        else
        {
            // Hides the button stored by the last OnPurchaseColorsClick, whose parent name
            // OnUnlockSinglePaletteByVideoButtonClicked sent as this id.
            m_SelectedColorPaletteButton.SetActive(false);
            TALTADORAnalytics.LogUnlockPaletteWithVideo(imageName);
            PlayerPrefs.SetInt(imageName, 99);
            // Saved at once so checkColorPalettes finds the unlock on the next Start.
            PlayerPrefs.Save();
        }
    }

    public void ExitApp()
    {
        Application.Quit();
    }

    void Instance_OnPurchaseCompletedEvent(string productName)
    {
        // Checks run in this order: the all-palettes product, then any name containing "pack"
        // other than "unlock.all.packs" as a single group, then "unlock.all.packs". Other names
        // are ignored. "unlock.all.packs" also contains "pack", and only the explicit inequality
        // keeps it out of the second branch.
        if (productName == "colors.palette")
        {
            //unlock
            foreach (var item in PurchaseColorsButtons) 
            {
                item.SetActive(false);
            }
            TALTADORAnalytics.LogPurchaseAllPalettes();
        }
        else if (productName.Contains("pack") && productName != "unlock.all.packs")
        {
            TALTADORAnalytics.LogPurchaseOneGroup(productName);
            m_Library.UnlockGroup(productName);
        }
        else if (productName == "unlock.all.packs")
        {
            TALTADORAnalytics.LogPurchaseAllGroups();
            m_Library.UnlockAllGroups();

        }
    }

    public void ResetButtonClicked()
    {
        m_ResetPanel.SetActive(true);
    }

    public void OnPreviewGroup(string groupName)
    {
        // Fade root
        var rootFadeFX = GetComponent<TALTADORFade>().Fade(0, m_FadeDuration);
        // Once the fade out completes, the root starts fading back, then the preview event fires,
        // then GeneratePreview runs.
        rootFadeFX.OnComplete = delegate
        {

            // Fade root back
            GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);

            // Open preview
            if (m_OnGeneratePreviewEvent != null)
            {
                m_OnGeneratePreviewEvent.Invoke();
            }

            // Generate preview
            m_Library.GeneratePreview(groupName);
        };
    }
    public void OnMainTogglesChanged()
    {
        // Fade root
        var rootFadeFX = GetComponent<TALTADORFade>().Fade(0, m_FadeDuration);
        // The first toggle found on, checked in the order Library, MyWork, Info, picks the event.
        // If none is on, only the fade out and back happens.
        rootFadeFX.OnComplete = delegate
        {

            // Fade root back
            GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);

            // Open specific tab
            if (m_LibraryToggle.isOn)
            {
                if (m_OnToggleLibraryEvent != null)
                {
                    m_OnToggleLibraryEvent.Invoke();
                }
            }
            else if (m_MyWorkToggle.isOn)
            {
                if (m_OnToggleMyWorkEvent != null)
                {
                    m_OnToggleMyWorkEvent.Invoke();
                }
            }
            else if (m_InfoToggle.isOn)
            {
                if (m_OnToggleInfoEvent != null)
                {
                    m_OnToggleInfoEvent.Invoke();
                }
            }
        };
    }

    #region Reset
    public void ResetImage()
    {
        m_FillHandler.ResetImage();
        // The coroutine is started by its name string, so renaming waitToCloseResetPanel breaks
        // both callers without a compile error. The panel closes 0.1 seconds later.
        StartCoroutine("waitToCloseResetPanel");
    }

    public void CancelReset()
    {
        StartCoroutine("waitToCloseResetPanel");
    }

    IEnumerator waitToCloseResetPanel()
    {
        yield return new WaitForSeconds(0.1f);
        m_ResetPanel.SetActive(false);
    }
    #endregion

    public void OpenLink(string link)
    {
        TALTADORAnalytics.LogClickOnToons(link);
        Application.OpenURL(link);
    }

    #region Colors
    /// <summary>
    /// Moves a color to the front of the history. If it is already in slot 0, nothing changes. If
    /// it is in slot 1 or 2, it swaps with slot 0, so [A,B,C] with C gives [C,B,A]. A new color D
    /// shifts the rest down and drops the last, giving [D,A,B].
    /// </summary>
    public void setHistoryColorFromHistoryPanel(Color pColor)
    {
        Color prev1 = m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color;
        Color prev2 = m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color;

        if (prev1 == pColor)
        {
            return;
        }
        int index = -1;
        // Takes the first matching slot; the index < 0 test keeps a later duplicate from replacing
        // it.
        for (int i = 0; i < 3; i++)
        {
            if (m_ColorHistory[i].GetComponent<TALTADORColorButton>().m_ColorImage.color == pColor && index < 0)
            {
                index = i;
            }
        }
        if (index >= 0)
        {
            Color lPrevColor = m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color;
            m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color = m_ColorHistory[index].GetComponent<TALTADORColorButton>().m_ColorImage.color;
            m_ColorHistory[index].GetComponent<TALTADORColorButton>().m_ColorImage.color = lPrevColor;


        }
        else
        {
            m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color = pColor;
            m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color = prev1;
            m_ColorHistory[2].GetComponent<TALTADORColorButton>().m_ColorImage.color = prev2;
        }
    }

    public void setHistoryColor(Color pColor)
    {
        Color prev1 = m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color;
        Color prev2 = m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color;

        if (prev1 == pColor)
        {
            return;
        }
     
        {
            // Pushes the color to the front without searching slots 1 and 2, so [A,B,C] with B
            // gives [B,A,B].
            m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color = pColor;
            m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color = prev1;
            m_ColorHistory[2].GetComponent<TALTADORColorButton>().m_ColorImage.color = prev2;
        }
    }

    public void ToggleColorsPanel()
    {
        if (m_ColorsPanel.activeSelf)
        {
            // Hide panel
            m_ColorsPanel.GetComponent<CanvasGroup>().alpha = 0;
            // Alpha is set to 0 before deactivating, so the panel is transparent when the show
            // branch reactivates it and fades it to 1.
            m_ColorsPanel.SetActive(false);
        }
        else
        {
            // Show panel
            m_ColorsPanel.SetActive(true);
            m_ColorsPanel.GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);
        }
    }
    #endregion

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Each Escape press takes one action, from the first matching case in this order:
            // palette purchase panel, image purchase panel, painting screen, a non-library tab,
            // preview, then the exit panel.
            if (m_PurchaseColorsPanel.activeSelf)
            {
                m_PurchaseColorsPanel.SetActive(false);
            }
            else if (m_PurchaseImagePanel.activeSelf)
            {
                m_PurchaseImagePanel.SetActive(false);
            }
            else if (m_PaintingPanel.activeSelf)
            {
                if (m_ColorsPanel.activeSelf)
                {
                    ToggleColorsPanel();
                }
                else
                {
                    // Leaves painting through the home button's own onClick listeners, exactly as
                    // a tap would.
                    m_HomeButton.onClick.Invoke();
                }
            }
            else if (m_MyWorkToggle.isOn || m_InfoToggle.isOn)
            {
                // Switches tabs by turning the library toggle on, so the change goes through that
                // toggle's own listeners.
                m_LibraryToggle.isOn = true;
            }
            else if (m_PreviewPanel.activeSelf)
            {
                // Uses the same fade out and back as OnMainTogglesChanged, but always opens the
                // library.
                var rootFadeFX = GetComponent<TALTADORFade>().Fade(0, m_FadeDuration);
                rootFadeFX.OnComplete = delegate
                {

                    // Fade root back
                    GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);

                    // Open library
                    if (m_OnToggleLibraryEvent != null)
                    {
                        m_OnToggleLibraryEvent.Invoke();
                    }
                };
            }
            else if (!m_ExitPanel.activeSelf)
            {
                m_ExitPanel.SetActive(true);
                // The exit panel fades in here and is hidden below by resetting its alpha to 0
                // first, as in ToggleColorsPanel.
                m_ExitPanel.GetComponent<TALTADORFade>().Fade(1, m_FadeDuration);
            }
            else if (m_ExitPanel.activeSelf)
            {
                m_ExitPanel.GetComponent<CanvasGroup>().alpha = 0;
                m_ExitPanel.SetActive(false);
            }
        }
    }
}
