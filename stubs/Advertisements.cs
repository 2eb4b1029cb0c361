// Stand-in for Unity Ads (UnityEngine.Advertisements), the video ad service. It plays nothing:
// a video is always ready and reports Finished, unless a test's own call sets another answer.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool ReadyForTests = true;
        public static ShowResult ResultForTests = ShowResult.Finished;

        public static bool IsReady(string placementId) { return ReadyForTests; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.WriteLine("Ad: " + placementId + " " + ResultForTests);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ResultForTests);
            }
        }
    }
}
