// Stand-in for video ads (UnityEngine.Advertisements): always ready; a shown video "plays" for a few
// seconds of game time and then reports that it finished.
using System;
using EngineStandIn;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static float videoLength = 3f;
        static ShowOptions showing;
        static float endsAt;
        public static bool isInitialized { get; private set; }
        public static bool isShowing => showing != null;

        static Advertisement()
        {
            Host.FrameUpdate += () =>
            {
                if (showing == null || Time.time < endsAt) return;
                ShowOptions done = showing;
                showing = null;
                Debug.Log("Ads: video finished");
                done.resultCallback?.Invoke(ShowResult.Finished);
            };
            Host.Resetting += () => showing = null;
        }

        /// <summary>
        /// The game id and test mode are ignored and the stub is ready at once, while Unity Ads
        /// initializes asynchronously.
        /// </summary>
        public static void Initialize(string gameId, bool testMode = false) => isInitialized = true;
        public static bool IsReady(string placementId = null) => isInitialized && showing == null;

        public static void Show(string placementId, ShowOptions options)
        {
            if (!IsReady(placementId)) { options?.resultCallback?.Invoke(ShowResult.Failed); return; }
            Debug.Log("Ads: playing video " + placementId);
            showing = options ?? new ShowOptions();
            endsAt = Time.time + videoLength;
        }
    }
}
