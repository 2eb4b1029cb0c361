/*
 * Keeps the catalogue of images per collection, builds the scrolling preview and My Work button
 * lists from thumbnails stored in PlayerPrefs, and tracks which images stay locked until bought.
 * Start fills the lists and sets a flag so that Update calls GenerateAllThumbs once per frame,
 * making any missing thumbnail from the Small resources while a waiting screen fills in.
 * GeneratePreview and GenerateMyWork read those thumbnails back through LoadTexture, and
 * SetWorkingImage either sends a locked image to purchase or passes the chosen image to m_Filler
 * in the editor. SaveProgress and SaveOnShare store the full image and a reduced thumbnail, and
 * set a _Modified flag that puts the image into My Work. PlayerPrefs keys are built as
 * collection_name with _Thumb, _w, _h and _Modified suffixes, plus name_Unlocked for purchases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// Just handles the image library
/// </summary>
public class TALTADORLibrary : MonoBehaviour {
    /// <summary>
    /// Receives the border, texture and sketch for the image chosen in SetWorkingImage.
    /// </summary>
    public TALTADORFillHandler m_Filler;

    /// <summary>
    /// Cloned for every button in both lists; each clone must have Panel/Image and Panel/LockImage
    /// children, which are looked up by path.
    /// </summary>
    public GameObject m_PreviewButtomTemplate;
    /// <summary>
    /// Parent of the current collection's buttons; children are named after the image so
    /// UnlockImage and ReGeneratePreview can find them.
    /// </summary>
    public GameObject m_PreviewScrollPanel;
    /// <summary>
    /// Parent of the My Work buttons, rebuilt by GenerateMyWork.
    /// </summary>
    public GameObject m_MyWorkScrollPanel;

    /// <summary>
    /// Shown only while GenerateAllThumbs actually has to create a thumbnail, and hidden once every
    /// collection has been walked.
    /// </summary>
    public GameObject m_WaitingScreen;

    /// <summary>
    /// Chooses between the VerticalLayoutGroup and HorizontalLayoutGroup on both panels and sets
    /// which scroll axis is reset.
    /// </summary>
    public bool m_IsLandscape;
    /// <summary>
    /// Progress markers switched on one by one in GenerateAllThumbs; switched on markers are not
    /// turned off again here.
    /// </summary>
    public GameObject[] m_WaitingFlowLeaves;

    //Common
    public TextureFormat m_ThumbnailTextureFormat = TextureFormat.RGBA32;
    /// <summary>
    /// Integer divisor for both thumbnail dimensions: a 1024x768 image with factor 2 gives 512x384,
    /// and with factor 3 a width of 1000 becomes 333. It must not be zero.
    /// </summary>
    public int m_ThumbnailScalarFactor = 2;

    /// <summary>
    /// Collection name to image names; both the resource paths and the PlayerPrefs keys are built
    /// from these pairs.
    /// </summary>
    private Dictionary<string, List<string>> m_FilesList = new Dictionary<string, List<string>>();
    /// <summary>
    /// Collections whose images need a purchase. It has no Standard entry, so Standard images are
    /// never locked.
    /// </summary>
    private Dictionary<string, List<string>> m_LockedList = new Dictionary<string, List<string>>();

    /// <summary>
    /// Collection shown in the preview panel and used as the key prefix when saving work that was
    /// not opened from My Work.
    /// </summary>
    private String m_CurrentCollection;
    private String m_CurrentTextureName;

    /// <summary>
    /// Cursor over m_FilesList for GenerateAllThumbs, used together with m_j as the index inside
    /// the current collection's list. It is taken after Start fills the dictionary; adding to
    /// m_FilesList later would make MoveNext throw InvalidOperationException.
    /// </summary>
    private Dictionary<string, List<string>>.Enumerator m_Enumerator;

    /// <summary>
    /// True while the image being edited was opened from My Work; m_MyWorkCollectionName then holds
    /// the collection parsed from its sprite name.
    /// </summary>
    private bool m_BackToMyWork = false;
    private string m_MyWorkCollectionName;
    /// <summary>
    /// Set by SaveProgress so the next GenerateMyWork rebuilds the list instead of keeping its
    /// existing buttons.
    /// </summary>
    private bool m_HasChanged;
    private int m_i = 0;
    private int m_j = 0;

    private bool m_StartGeneration = false;
    /// <summary>
    /// Float so the progress index in GenerateAllThumbs is computed without integer division; with
    /// the lists in Start it comes to 73.
    /// </summary>
    private float m_TotalThumbsCount = 0;
    private float m_ThumbsGenerationCounter = 0;

    [HideInInspector]
    public string m_SelectedImageName;

    public string CurrentTextureName {
        get { return m_CurrentTextureName; }
    }

    /// <summary>
    /// Maps the current collection to its purchase id. Standard, or any name not listed, gives an
    /// empty string.
    /// </summary>
    public string GetCurrentGroupProductID() {
        string result = string.Empty;
        switch (m_CurrentCollection) {
            case "Animals":
                result = "animals.pack";
                break;
            case "Geometry":
                result = "geometry.pack";
                break;
            case "Matryoshka":
                result = "matryoshka.pack";
                break;
            case "Mandala":
                result = "mandala.pack";
                break;
            case "Christmas":
                result = "christmas.pack";
                break;
            case "Sea":
                result = "sea.pack";
                break;
            case "Florals":
                result = "florals.pack";
                break;
            case "Animals2":
                result = "animals2.pack";
                break;
            case "Paintings":
                result = "paintings.pack";
                break;
            case "Mandala2":
                result = "mandala2.pack";
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Inverse of GetCurrentGroupProductID; an unknown id gives an empty string.
    /// </summary>
    public string GetGroupByID(string id) {
        string result = string.Empty;
        switch (id) {
            case "animals.pack":
                result = "Animals";
                break;
            case "geometry.pack":
                result = "Geometry";
                break;
            case "matryoshka.pack":
                result = "Matryoshka";
                break;
            case "mandala.pack":
                result = "Mandala";
                break;
            case "christmas.pack":
                result = "Christmas";
                break;
            case "sea.pack":
                result = "Sea";
                break;
            case "florals.pack":
                result = "Florals";
                break;
            case "animals2.pack":
                result = "Animals2";
                break;
            case "mandala2.pack":
                result = "Mandala2";
                break;
            case "paintings.pack":
                result = "Paintings";
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// An image counts as locked only if it appears in some list of m_LockedList and has not been
    /// marked unlocked. Images found in no list, such as the Standard ones, are always open.
    /// </summary>
    public bool IsLocked(string imageName) {
        foreach (KeyValuePair<string, List<string>> pair in m_LockedList) {
            if (pair.Value.Contains(imageName)) {
                // PlayerPrefs.GetInt returns 0 for a missing key, so an image with no purchase
                // record stays locked; 99 is the marker that UnlockImage writes.
                int val = PlayerPrefs.GetInt(imageName + "_Unlocked");
                if (val == 99) {
                    return false;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Records the unlock and can hide the lock badge on the matching preview button. Batch callers
    /// pass savePrefs false and save once at the end.
    /// </summary>
    public void UnlockImage(string imageName, bool savePrefs = true, bool removeLockImage = true) {
        PlayerPrefs.SetInt(imageName + "_Unlocked", 99);
        if (savePrefs) {
            PlayerPrefs.Save();
        }

        if (removeLockImage) {
            try {
                // Only the collection shown at the moment has buttons, so for an image from
                // another collection trans is null and only the stored flag changes.
                Transform trans = m_PreviewScrollPanel.transform.FindChild(imageName);
                if (trans != null) {
                    trans.FindChild("Panel/LockImage").gameObject.SetActive(false);
                }
            }
            catch (Exception ex) {
                // A button without Panel/LockImage throws here; the error is logged and the unlock
                // flag stays written.
                Debug.LogError(ex.Message);
            }
        }
    }

    /// <summary>
    /// An id that GetGroupByID does not know gives an empty group name, and indexing m_LockedList
    /// with it throws KeyNotFoundException before anything is unlocked.
    /// </summary>
    public void UnlockGroup(string groupId) {
        string group = GetGroupByID(groupId);
        foreach (string imageName in m_LockedList[group]) {
            UnlockImage(imageName, false, true);
        }
        PlayerPrefs.Save();
    }

    public void UnlockAllGroups() {
        foreach (KeyValuePair<string, List<string>> pair in m_LockedList) {
            foreach (string imageName in pair.Value) {
                UnlockImage(imageName, false, true);
            }
        }
        PlayerPrefs.Save();
    }

    void Start() {
        // Names must not contain '_', because SetWorkingImage splits My Work sprite names on that
        // character to recover collection and image.
        m_FilesList.Add("Standard", new List<string> { "S1", "S2", "S3", "S4", "S5", "S6" });
        m_FilesList.Add("Matryoshka", new List<string> { "M1", "M2", "M3", "M4", "M5", "M6" });
        m_FilesList.Add("Mandala", new List<string> { "Mandala1", "Mandala2", "Mandala3", "Mandala4", "Mandala5", "Mandala6", "Mandala7", "Mandala8" });
        m_FilesList.Add("Geometry", new List<string> { "G1", "G2", "G3", "G4", "G5", "G6", "G7", "G8", "G9", "G10" });
        m_FilesList.Add("Animals", new List<string> { "A1", "A2", "A3", "A4", "A5", "A6" });
        m_FilesList.Add("Christmas", new List<string> { "C1", "C2", "C3", "C4", "C5", "C6" });
        m_FilesList.Add("Sea", new List<string> { "Se1", "Se2", "Se3", "Se4", "Se5", "Se6" });
        m_FilesList.Add("Florals", new List<string> { "F1", "F2", "F3", "F4", "F5", "F6", "F7" });
        m_FilesList.Add("Mandala2", new List<string> { "Mn1", "Mn2", "Mn3", "Mn4", "Mn5", "Mn6" });
        m_FilesList.Add("Paintings", new List<string> { "W1", "W2", "W3", "W4", "W5", "W6" });
        m_FilesList.Add("Animals2", new List<string> { "Y1", "Y2", "Y3", "Y4", "Y5", "Y6" });

        m_LockedList.Add("Matryoshka", new List<string> { "M1", "M2", "M3", "M4", "M5", "M6" });
        m_LockedList.Add("Mandala", new List<string> { "Mandala1", "Mandala2", "Mandala3", "Mandala4", "Mandala5", "Mandala6", "Mandala7", "Mandala8" });
        m_LockedList.Add("Geometry", new List<string> { "G1", "G2", "G3", "G4", "G5", "G6", "G7", "G8", "G9", "G10" });
        m_LockedList.Add("Animals", new List<string> { "A1", "A2", "A3", "A4", "A5", "A6" });
        m_LockedList.Add("Christmas", new List<string> { "C1", "C2", "C3", "C4", "C5", "C6" });
        m_LockedList.Add("Sea", new List<string> { "Se1", "Se2", "Se3", "Se4", "Se5", "Se6" });
        m_LockedList.Add("Florals", new List<string> { "F1", "F2", "F3", "F4", "F5", "F6", "F7" });
        m_LockedList.Add("Mandala2", new List<string> { "Mn1", "Mn2", "Mn3", "Mn4", "Mn5", "Mn6" });
        m_LockedList.Add("Paintings", new List<string> { "W1", "W2", "W3", "W4", "W5", "W6" });
        m_LockedList.Add("Animals2", new List<string> { "Y1", "Y2", "Y3", "Y4", "Y5", "Y6" });

        // Arms Update so thumbnail generation starts on the first frame, one image per frame.
        m_StartGeneration = true;
        foreach (KeyValuePair<string, List<string>> pair in m_FilesList) {
            m_TotalThumbsCount += pair.Value.Count;
        }

        m_Enumerator = m_FilesList.GetEnumerator();
    }

    /// <summary>
    /// Writes the full image under collection_image and a thumbnail with the _Modified flag. Work
    /// opened from My Work is saved under the collection it came from rather than the one currently
    /// previewed.
    /// </summary>
    public void SaveProgress(Texture2D tex) {
        string savedImageName = m_CurrentCollection + "_" + m_CurrentTextureName;
        if (m_BackToMyWork) {
            savedImageName = m_MyWorkCollectionName + "_" + m_CurrentTextureName;
        } else {
            // Only saves from the preview side mark My Work as stale. Images reopened from My Work
            // already have a button there, and ReGeneratePreview refreshes its picture.
            m_HasChanged = true;
        }

        SaveTexture(tex, savedImageName);
        generateThumnail(tex, savedImageName, true);
    }

    /// <summary>
    /// Swaps the sprite on the button of the image just edited for its freshly saved thumbnail. The
    /// old sprite's name is copied so later lookups by sprite name in SetWorkingImage still match.
    /// </summary>
    public void ReGeneratePreview() {
        if (!m_BackToMyWork) {
            GameObject btn = m_PreviewScrollPanel.transform.FindChild(m_CurrentTextureName).FindChild("Panel/Image").gameObject;
            Sprite prev = btn.GetComponent<Image>().sprite;

            // prev.name is the plain image name that GeneratePreview gave the sprite, so this
            // rebuilds the same collection_image key that SaveProgress wrote.
            string savedImageName = m_CurrentCollection + "_" + prev.name;
            Texture2D tex = LoadTexture(savedImageName + "_Thumb");
            // The pivot is passed in pixels (tex.width / 2), while Sprite.Create reads its pivot
            // as a normalised 0 to 1 value.
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2), 100f);
            sp.name = prev.name;
            btn.GetComponent<Image>().sprite = sp;

        } else {
            GameObject btn = m_MyWorkScrollPanel.transform.FindChild(m_CurrentTextureName).FindChild("Panel/Image").gameObject;
            Sprite prev = btn.GetComponent<Image>().sprite;

            string savedImageName = m_MyWorkCollectionName + "_" + m_CurrentTextureName;
            Texture2D tex = LoadTexture(savedImageName + "_Thumb");
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2), 100f);
            sp.name = prev.name;
            btn.GetComponent<Image>().sprite = sp;
        }
    }

    /// <summary>
    /// Rebuilds the My Work list from every image whose collection_image_Modified key exists. It
    /// returns early when the list already has buttons and nothing was saved from the preview
    /// since.
    /// </summary>
    public void GenerateMyWork() {
        if (m_MyWorkScrollPanel.transform.childCount > 0 && !m_HasChanged) {
            return;
        }

        m_HasChanged = false;
        foreach (Transform child in m_MyWorkScrollPanel.transform) {
            // Destroy takes effect at the end of the frame, so the old buttons are still children
            // while the new ones are added in this same frame.
            GameObject.Destroy(child.gameObject);
        }
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        if (!m_IsLandscape) {
            // The layout components are switched on only for the frame in which buttons are added;
            // waitToDisableMyWorkLayout turns them off again after the frame is drawn.
            m_MyWorkScrollPanel.GetComponent<VerticalLayoutGroup>().enabled = true;
        } else {
            m_MyWorkScrollPanel.GetComponent<HorizontalLayoutGroup>().enabled = true;
        }

        m_MyWorkScrollPanel.GetComponent<ContentSizeFitter>().enabled = true;

        foreach (KeyValuePair<string, List<string>> pair in m_FilesList) {
            foreach (string fileName in pair.Value) {
                if (PlayerPrefs.HasKey(pair.Key + "_" + fileName + "_Modified")) {
                    GameObject mod = Instantiate<GameObject>(m_PreviewButtomTemplate);
                    mod.name = fileName;
                    GameObject btn = mod.transform.FindChild("Panel/Image").gameObject;

                    string savedImageName = pair.Key + "_" + fileName;
                    Texture2D tex = LoadTexture(savedImageName + "_Thumb");
                    Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2), 100f);
                    // The _Modified suffix is how SetWorkingImage tells a My Work button apart;
                    // for example Sea_Se3_Modified is later split into collection Sea and image
                    // Se3.
                    sp.name = pair.Key + "_" + fileName + "_Modified";
                    btn.GetComponent<Image>().sprite = sp;

                    mod.transform.SetParent(m_MyWorkScrollPanel.transform, false);
                    mod.SetActive(true);
                }
            }
        }

        // Stops any leftover scrolling and jumps to the start: the top in portrait (vertical 1) or
        // the left edge in landscape (horizontal 0).
        m_MyWorkScrollPanel.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
        if (!m_IsLandscape) {
            m_MyWorkScrollPanel.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
        } else {
            m_MyWorkScrollPanel.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = 0f;
        }
        // Started by name, so renaming the coroutine method breaks this call without any compile
        // error.
        StartCoroutine("waitToDisableMyWorkLayout");
    }

    /// <summary>
    /// Waits until the frame is drawn, then turns off the layout and size fitter, so the buttons
    /// keep the places worked out in that frame.
    /// </summary>
    IEnumerator waitToDisableMyWorkLayout() {

        yield return new WaitForEndOfFrame();

        if (!m_IsLandscape) {
            m_MyWorkScrollPanel.GetComponent<VerticalLayoutGroup>().enabled = false;
        } else {
            m_MyWorkScrollPanel.GetComponent<HorizontalLayoutGroup>().enabled = false;
        }


        m_MyWorkScrollPanel.GetComponent<ContentSizeFitter>().enabled = false;

    }


    /// <summary>
    /// Tests only the key of the base64 thumbnail; its _w and _h keys are written in the same
    /// SaveTexture call.
    /// </summary>
    private bool isThumbExists(string name) {
       return PlayerPrefs.HasKey(name + "_Thumb");
    }

    /// <summary>
    /// Thumbnail built from raw pixels, used by SaveOnShare. It always sets the _Modified flag, so
    /// a shared image is listed in My Work.
    /// </summary>
    private void generateThumnail(Color32[] colors, string name, int width, int height) {
        PlayerPrefs.SetInt(name + "_Modified", 1);
        PlayerPrefs.Save();
        Texture2D thumb = new Texture2D(width, height, m_ThumbnailTextureFormat, false);
        // thumb starts at full size and is passed to TextureScale.Bilinear with the divided
        // dimensions, e.g. 800x600 with factor 2 asks for 400x300.
        TextureScale.Bilinear(thumb, colors, thumb.width / m_ThumbnailScalarFactor, thumb.height / m_ThumbnailScalarFactor);

        SaveTexture(thumb, name+ "_Thumb");
        // thumb has already been encoded into PlayerPrefs by SaveTexture, so its native texture is
        // freed at once instead of waiting for garbage collection.
        UnityEngine.Object.DestroyImmediate(thumb);
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Same scaling as the pixel overload, starting from a Texture2D. isModified is false for the
    /// stock thumbnails made by GenerateAllThumbs, so those never appear in My Work.
    /// </summary>
    private void generateThumnail(Texture2D tex, string name, bool isModified = false) {
        if (isModified) {
            PlayerPrefs.SetInt(name + "_Modified", 1);
            PlayerPrefs.Save();
        }
        Texture2D thumb = new Texture2D(tex.width, tex.height, m_ThumbnailTextureFormat, false);
        // GetPixels32 only works on a texture with readable pixels, so the resources loaded in
        // GenerateAllThumbs must be imported that way.
        Color32[] c = tex.GetPixels32();
        TextureScale.Bilinear(thumb, c, thumb.width / m_ThumbnailScalarFactor, thumb.height / m_ThumbnailScalarFactor);

        SaveTexture(thumb, name + "_Thumb");

        UnityEngine.Object.DestroyImmediate(thumb);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Does at most one image per call and is driven each frame by Update. m_j == 0 means the
    /// current collection is finished or not started, so the enumerator moves to the next
    /// collection; when none is left, generation stops and the waiting screen closes.
    /// </summary>
    public void GenerateAllThumbs() {
        try {
            if (m_j == 0 && !m_Enumerator.MoveNext()) {
                m_StartGeneration = false;
                m_WaitingScreen.SetActive(false);
                return;
            }

            m_ThumbsGenerationCounter++;
            // Maps progress to a marker index: with 10 markers and 73 thumbnails, the 1st call
            // gives 1*9/73 = 0 and the 73rd gives 73*9/73 = 9, the last marker. The counter rises
            // for images that already have thumbnails too.
            int idx = (int) (m_ThumbsGenerationCounter * (m_WaitingFlowLeaves.Length - 1) / m_TotalThumbsCount);
            m_WaitingFlowLeaves[idx].SetActive(true);

            string fileName = m_Enumerator.Current.Value[m_j];
            string path = "Art/" + m_Enumerator.Current.Key + "/Small";
            // Thumbnails already in PlayerPrefs are skipped, so only the first run, or a run after
            // new images are added, shows the waiting screen.
            if (!isThumbExists(m_Enumerator.Current.Key + "_" + fileName)) {
                if (!m_WaitingScreen.activeSelf) {
                    m_WaitingScreen.SetActive(true);
                }
                Texture2D tex = Resources.Load<Texture2D>(path + "/" + fileName);
                // tex.name is the asset name Resources.Load gives, the file name, so the key is
                // collection_image, as built by GeneratePreview.
                generateThumnail(tex, m_Enumerator.Current.Key + "_" + tex.name, false);
            }
            
            // Moves to the next image or wraps to 0; the wrap makes the next call advance to the
            // following collection.
            if (m_j < m_Enumerator.Current.Value.Count - 1) {
                m_j++;
            } else {
                m_j = 0;
            }
        }
        catch (Exception ex) {
            Debug.LogError(ex.Message);
            if (ex.InnerException != null) {
                Debug.LogError(ex.InnerException.Message);
            }
        }
        finally {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Rebuilds the preview list for a collection; asking again for the collection already shown
    /// does nothing, unless the last edit came from My Work.
    /// </summary>
    public void GeneratePreview(string collectionName) {
        if (m_CurrentCollection != collectionName || m_BackToMyWork) {
            Clear();
            m_BackToMyWork = false;
        } else {
            return;
        }

        if (!m_IsLandscape) {
            m_PreviewScrollPanel.GetComponent<VerticalLayoutGroup>().enabled = true;
        } else {
            m_PreviewScrollPanel.GetComponent<HorizontalLayoutGroup>().enabled = true;
        }

        m_PreviewScrollPanel.GetComponent<ContentSizeFitter>().enabled = true;

        m_CurrentCollection = collectionName;
        // An unknown collection name throws KeyNotFoundException here, after the old buttons were
        // cleared.
        string[] files = m_FilesList[m_CurrentCollection].ToArray();
        foreach (string fileName in files) {
            GameObject go = Instantiate<GameObject>(m_PreviewButtomTemplate);
            go.name = fileName;
            GameObject btn = go.transform.FindChild("Panel/Image").gameObject;

            string savedImageName = collectionName + "_" + fileName;
            GameObject lockImage = go.transform.FindChild("Panel/LockImage").gameObject;

            if (IsLocked(fileName)) {
                lockImage.SetActive(true);
            }

            // Relies on a collection_image_Thumb entry, made by GenerateAllThumbs or by a later
            // save, being present.
            Texture2D tex = LoadTexture(savedImageName + "_Thumb");
            Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(tex.width / 2, tex.height / 2), 100f);
            // The plain image name is what SetWorkingImage and ReGeneratePreview read back from
            // the sprite.
            sp.name = fileName;
            btn.GetComponent<Image>().sprite = sp;
            go.transform.SetParent(m_PreviewScrollPanel.transform, false);
            go.SetActive(true);
        }

        m_PreviewScrollPanel.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
        if (!m_IsLandscape) {
            m_PreviewScrollPanel.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1f;
        } else {
            m_PreviewScrollPanel.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = 0f;
        }
        StartCoroutine("waitToDisable");
    }

    /// <summary>
    /// Same end-of-frame step as waitToDisableMyWorkLayout, for the preview panel; it is also
    /// started by name.
    /// </summary>
    IEnumerator waitToDisable() {
      
        yield return new WaitForEndOfFrame();
        
        if (!m_IsLandscape) {
            m_PreviewScrollPanel.GetComponent<VerticalLayoutGroup>().enabled = false;
        } else {
            m_PreviewScrollPanel.GetComponent<HorizontalLayoutGroup>().enabled = false;
        }

        m_PreviewScrollPanel.GetComponent<ContentSizeFitter>().enabled = false;

    }

    /// <summary>
    /// Opens the image behind a clicked button, or the purchase screen if it is locked. My Work
    /// sprite names end in _Modified and match no locked list entry, so those images open directly.
    /// </summary>
    public void SetWorkingImage(GameObject sender) {
        Image img = sender.transform.FindChild("Panel/Image").gameObject.GetComponent<Image>();

        string imgName = img.sprite.name.Replace("_Thumb", string.Empty);
        if (IsLocked(imgName)) {
            m_SelectedImageName = imgName;
            ENKUIMainMenu.Instance.OpenPurchaseImage();
            return;
        }

        // The editor set-up runs as a callback handed to OpenEditor, and it reads img.sprite.name
        // when called, not when the button was clicked.
        ENKUIMainMenu.Instance.OpenEditor(() => {
            m_Filler.Clear();
            ENKUIMainMenu.Instance.ResetCamera();
            string collectionName = m_CurrentCollection;
            if (img.sprite.name.Contains("_Modified")) {
                m_BackToMyWork = true;
                // For Sea_Se3_Modified the parts are Sea, Se3 and Modified; index 0 becomes the
                // collection and index 1 the image.
                string[] names = img.sprite.name.Split(new char[] { '_' });
                m_CurrentTextureName = names[1];
                collectionName = m_MyWorkCollectionName = names[0];
            } else {

                m_CurrentTextureName = img.sprite.name.Replace("_Thumb", string.Empty);
            }

            // Art/collection/image holds the sketch, and Art/collection/Small/image the reduced
            // picture used for the border and as the fallback texture.
            Texture2D sketch = Resources.Load<Texture2D>("Art/" + collectionName + "/" + m_CurrentTextureName);

            string savedImageName = collectionName + "_" + m_CurrentTextureName;
            Texture2D texture = LoadTexture(savedImageName);
            Texture2D temp = Resources.Load<Texture2D>("Art/" + collectionName + "/Small/" + m_CurrentTextureName);
            // A stored image wider than 256 pixels is passed on as the working texture; otherwise
            // the Small resource is used. The border is always generated from the Small one.
            if (texture.width > 256) {
                m_Filler.generateBorder(temp);
                m_Filler.SetTexture(texture, sketch, "Art/" + collectionName + "/Small/" + m_CurrentTextureName);
            } else {
                m_Filler.generateBorder(temp);
                m_Filler.SetTexture(temp, sketch, "Art/" + collectionName + "/Small/" + m_CurrentTextureName);
            }
            TALTADORAnalytics.LogStartColoringImage(m_CurrentTextureName);
        });
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so GeneratePreview can add its new buttons
    /// straight after.
    /// </summary>
    public void Clear() {
        foreach (Transform child in m_PreviewScrollPanel.transform) {
            GameObject.Destroy(child.gameObject);
        }
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Stores a texture as a base64 PNG string under saveAs, with its size under saveAs_w and
    /// saveAs_h; LoadTexture reads the same three keys.
    /// </summary>
    void SaveTexture(Texture2D tex, string saveAs) {
        byte[] data = tex.EncodeToPNG();
        string encodedBytes = Convert.ToBase64String(data);
        PlayerPrefs.SetString(saveAs, encodedBytes);
        PlayerPrefs.SetInt(saveAs + "_w", tex.width);
        PlayerPrefs.SetInt(saveAs + "_h", tex.height);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The caller passes bytes that are already encoded, so they are stored as they are. Like
    /// SaveProgress, work reopened from My Work keeps its original collection's keys.
    /// </summary>
    public void SaveOnShare(byte[] byteArray, Color32[] colors, int width, int height) {
        // Builds the same key SaveProgress would use for this image.
        string savedImageName = (m_BackToMyWork ? m_MyWorkCollectionName : m_CurrentCollection) + "_" + m_CurrentTextureName;
        string encodedBytes = Convert.ToBase64String(byteArray);
        PlayerPrefs.SetString(savedImageName, encodedBytes);
        PlayerPrefs.SetInt(savedImageName + "_w", width);
        PlayerPrefs.SetInt(savedImageName + "_h", height);
        PlayerPrefs.Save();
        encodedBytes = string.Empty;

        // The thumbnail is made from the pixel array, not by decoding byteArray; width and height
        // give the full-size dimensions.
        generateThumnail(colors, savedImageName, width, height);
    }

    /// <summary>
    /// Reverses SaveTexture. LoadImage resizes the texture to the PNG's own dimensions, so the
    /// stored width and height only set the starting size.
    /// </summary>
    Texture2D LoadTexture(string savedImageName) {
        string str = PlayerPrefs.GetString(savedImageName);
        int width = PlayerPrefs.GetInt(savedImageName + "_w");
        int height = PlayerPrefs.GetInt(savedImageName + "_h");

        var b64_bytes = Convert.FromBase64String(str);
        Texture2D texture = new Texture2D(width, height);
        texture.LoadImage(b64_bytes);
        return texture;
    }

    /// <summary>
    /// Runs one GenerateAllThumbs step per frame until it clears m_StartGeneration.
    /// </summary>
    void Update() {
        if (m_StartGeneration) {
            GenerateAllThumbs();
        }
    }
}
