// Stand-in for the Supersonic ads plug-in: Supersonic.Agent, SupersonicEvents, SupersonicPlacement
// and SupersonicError. A shown rewarded video raises its events at once and logs them.
using System;
using UnityEngine;

namespace Supersonic
{
    public static class Agent
    {
        static bool videoReady;

        public static void start()
        {
            Debug.Log("[Supersonic] start");
        }

        public static void initRewardedVideo(string appKey, string userId)
        {
            videoReady = true;
            Debug.Log("[Supersonic] rewarded video initialised for " + userId);
            SupersonicEvents.RaiseInitialised();
        }

        public static bool isRewardedVideoAvailable()
        {
            return videoReady;
        }

        public static void showRewardedVideo()
        {
            if (!videoReady)
            {
                Debug.Log("[Supersonic] no rewarded video available");
                return;
            }
            Debug.Log("[Supersonic] rewarded video shown");
            SupersonicEvents.RaiseVideoShown(new SupersonicPlacement());
        }

        public static void onPause()
        {
            Debug.Log("[Supersonic] pause");
        }

        public static void onResume()
        {
            Debug.Log("[Supersonic] resume");
        }
    }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoInitSuccessEvent;
#pragma warning disable CS0067 // the stand-in's init never fails
    public static event Action<SupersonicError> onRewardedVideoInitFailEvent;
#pragma warning restore CS0067
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<bool> onVideoAvailabilityChangedEvent;
    public static event Action onVideoStartEvent;
    public static event Action onVideoEndEvent;

    internal static void RaiseInitialised()
    {
        onRewardedVideoInitSuccessEvent?.Invoke();
        onVideoAvailabilityChangedEvent?.Invoke(true);
    }

    // A watched video: opened, start, end, rewarded, closed.
    internal static void RaiseVideoShown(SupersonicPlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onVideoStartEvent?.Invoke();
        onVideoEndEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }
}

public class SupersonicPlacement
{
}

public class SupersonicError
{
    int code;
    string description;

    public int getCode()
    {
        return code;
    }

    public string getDescription()
    {
        return description;
    }
}
