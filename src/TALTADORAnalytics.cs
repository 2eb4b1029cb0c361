/*
 * Sends the app's analytics events to GoogleAnalyticsV4.instance. Each static helper sets its own
 * category string and integer value, and passes through an image, palette, group or link name. The
 * component itself logs when it starts and when the application quits.
 */
using UnityEngine;
using System;

public class TALTADORAnalytics : MonoBehaviour
{
	public static event Action<string,string,string,int> OnLogEvent;

	/// <summary>
	/// Every helper below routes through here, so GoogleAnalyticsV4.instance must already exist
	/// when any of them is called.
	/// </summary>
	public static void LogEvent(string category,string eventName,string desc,int num)
	{
		GoogleAnalyticsV4.instance.LogEvent (category, eventName, desc, num);
	}

	public static void LogUnlockImageWithVideo(string imageName)
	{
		LogEvent ("UnlockImageWithVideo", imageName, imageName,0);
	}

	public static void LogClickOnToons(String pLink)
	{
		// Unlike the other helpers, this one uses a fixed event name and puts the link in the
		// description.
		LogEvent ("ClickOnInHouseAd", "Click On In House Ad", pLink,17);
	}

	public static void LogUnlockPaletteWithVideo(string paletteName)
	{
		LogEvent ("UnlockPaletteWithVideo", paletteName, paletteName,1);
	}

	public static void LogPurchaseAllGroups()
	{
		LogEvent ("PurchasedAllGroups", "All groups","All groups",2);
	}

	public static void LogPurchaseAllPalettes()
	{
		LogEvent ("PurchaseAllPalettes", "All Palettes","All Palettes",3);
	}

	public static void LogStartColoringImage(string imageName)
	{
		LogEvent ("StartColoring", imageName,imageName,4);
	}

	public static void LogPurchaseOneGroup(string groupName)
	{
		LogEvent ("PurchaseOneGroup", groupName,groupName,5);
	}

	public static void LogShareImage(String imageName)
	{
		LogEvent ("ShareImage", imageName, imageName,6);
	}

	void Start ()
	{
        // Runs once, when this component first becomes active; the matching closing event is
        // logged in OnApplicationQuit.
        LogEvent("App Start", String.Empty,String.Empty,7);
	}

	void OnApplicationQuit()
	{
        LogEvent("App Closed", String.Empty,String.Empty,8);
	}

	// Update is called once per frame
	void Update ()
	{

	}
}
