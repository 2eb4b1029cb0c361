/*
 * Keeps static purchase and ad state and passes purchase requests, license loading and completions
 * to listeners on its events. Awake records the instance that the static methods go through, keeps
 * it across scene loads and reads the ad flag. Start loads the license and reports "Remove.Ads" as
 * completed when ads are already off. Purchase raises OnPurchaseProductEvent only once the license
 * has been loaded. FullFill stores the bought product in PlayerPrefs and raises
 * OnPurchaseCompletedEvent. RestoreTransactions turns restored licenses into library unlocks and
 * ad removal.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;



public class TALTADORInAppPurchase : MonoBehaviour
{
	public static bool			IsTestMode = false;
	/// <summary>
	/// Copied from AllowAds in Awake; the fill handler reads it to widen the band of screen where
	/// taps are ignored.
	/// </summary>
	public static bool ShowAds = true;
	public static Dictionary<string, string> ProductsPrices = new Dictionary<string, string>();
	public static bool IsLicenseReady = false;
	private static bool isLicenseLoaded = false;
	public Action OnLoadLicenseEvent;
	public Action<string> OnWatchVideoEvent;
	public event OnPurchaseCompletedEventHandler OnPurchaseCompletedEvent;
	public event Action<string> OnPurchaseProductEvent;
	public event Action<string> OnWatchVideoCompletedEvent;
	public delegate void	OnPurchaseCompletedEventHandler(string productName);
	private static TALTADORInAppPurchase m_Instance;

	void Awake()
	{
		ShowAds = AllowAds;
		// The static methods reach events through Instance, so they depend on Awake having run.
		m_Instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	#region Properties

	public static TALTADORInAppPurchase Instance { get { return m_Instance; } }

	public static void RestoreTransactions(Dictionary<string, int> licenses)
	{
		// A license counts only when its value is exactly 1, and every matched product also
		// removes ads.
		if (licenses.ContainsKey("colors.palette") && licenses["colors.palette"] == 1)
        {
            PlayerPrefs.SetInt("colors.palette", 99);
            ENKUIMainMenu.Instance.CheckPurchasedColors();
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("unlock.all.packs") && licenses["unlock.all.packs"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockAllGroups();
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("mandala.pack") && licenses["mandala.pack"] == 1)
        {
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("mandala.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("geometry.pack") && licenses["geometry.pack"] == 1)
        {
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("geometry.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("matryoshka.pack") && licenses["matryoshka.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("matryoshka.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("animals.pack") && licenses["animals.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("animals.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("christmas.pack") && licenses["christmas.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("christmas.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("sea.pack") && licenses["sea.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("sea.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("florals.pack") && licenses["florals.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("florals.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("animals2.pack") && licenses["animals2.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("animals2.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("mandala2.pack") && licenses["mandala2.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("mandala2.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		if (licenses.ContainsKey("paintings.pack") && licenses["paintings.pack"] == 1)
		{
			ENKUIMainMenu.Instance.m_Library.UnlockGroup("paintings.pack");
			ENKUIMainMenu.Instance.RemoveAds();
		}
		// One save covers all the PlayerPrefs writes made above.
		PlayerPrefs.Save();
    }

	public void OnVideoWatchComplete(string imgName)
    {
		if (OnWatchVideoCompletedEvent != null)
		{
			OnWatchVideoCompletedEvent(imgName);
		}
    }

	public static bool AllowAds
	{
		get
		{
			// 99 is the marker FullFill writes; any other value, including 0 for a missing key,
			// allows ads.
			if (PlayerPrefs.GetInt("NoAds") == 99)
			{
				return false;
			}
			return true;
		}
	}

	#endregion Properties

	#region Methods

	void Start()
	{
		LoadLicense();
		if (!AllowAds)
		{
			if (OnPurchaseCompletedEvent != null)
			{
				OnPurchaseCompletedEvent("Remove.Ads");
			}
		}
	}

	public static void	LoadLicense()
	{
		// Set before the event, so a listener that calls Purchase goes straight through.
		isLicenseLoaded = true;
		if(Instance.OnLoadLicenseEvent != null)
		{
			Instance.OnLoadLicenseEvent();
		}
	}

	public static void	FullFill(string productID)
	{
		Debug.Log("FullFill Item");
        // Any product ID containing "Ads" (case-sensitive) sets the flag, for example
        // "Remove.Ads".
        if (productID.Contains("Ads"))
        {
            PlayerPrefs.SetInt("NoAds", 99);
        }
        else if (productID == "colors.palette")
        {
            PlayerPrefs.SetInt("colors.palette", 99);
        }

        PlayerPrefs.Save();
        if(Instance.OnPurchaseCompletedEvent != null)
		{
			Instance.OnPurchaseCompletedEvent(productID);
		}
	}

	public static void Purchase(string productID)
	{
		// The first call before loading only loads the license and drops this request; the caller
		// must call Purchase again.
		if (!isLicenseLoaded)
		{
			LoadLicense();
			return;
		}

		if (Instance.OnPurchaseProductEvent != null)
		{
			Instance.OnPurchaseProductEvent(productID);
		}
	}

	public void RemoveAds()
	{
		Debug.Log("Clicked remove ads");
		Purchase("Remove.Ads");
	}

	#endregion Methods



    // Update is called once per frame
    void Update()
    {

	}
}
