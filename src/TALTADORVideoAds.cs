using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows a rewarded video when the menu asks for one, and unlocks what it was asked for once the
/// video has been watched to the end. Keeps the watch-video button enabled only while a video
/// is ready.
/// </summary>
public class TALTADORVideoAds : MonoBehaviour
{
	public string m_Placement = "rewardedVideo";

	void Start()
	{
		TALTADORInAppPurchase.Instance.OnWatchVideoEvent = ShowVideo;
	}

	void ShowVideo(string unlockName)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = result =>
		{
			// Skipped or failed videos unlock nothing.
			if (result == ShowResult.Finished)
			{
				TALTADORInAppPurchase.Instance.OnVideoWatchComplete(unlockName);
			}
		};
		Advertisement.Show(m_Placement, options);
	}

	void Update()
	{
		if (Advertisement.IsReady(m_Placement))
		{
			ENKUIMainMenu.Instance.OnVideoAdIsReady();
		}
		else
		{
			ENKUIMainMenu.Instance.OnVideoAdError();
		}
	}
}
