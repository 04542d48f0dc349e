// Stand-in for the Google Play Games plug-in's native client (GooglePlayGames.Native.NativeClient):
// signs in at once, logs reported scores, records achievement progress and the UIs it is asked to show.
using System;
using System.Collections.Generic;
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.Native
{
    public class NativeClient : IPlayGamesClient
    {
        // What the game reported or asked to show, for tests to read (and Clear).
        public static readonly List<(string achievementId, double progress)> ReportedProgress = new List<(string, double)>();
        public static readonly List<string> ShownUIs = new List<string>();

        bool authenticated;

        public NativeClient(PlayGamesClientConfiguration config, AndroidClient androidClient)
        {
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Debug.Log("[PlayGames] signed in");
            callback?.Invoke(true);
        }

        public bool IsAuthenticated()
        {
            return authenticated;
        }

        public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
        {
            if (!authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            Debug.Log("[PlayGames] score " + score + " reported to " + leaderboardId);
            callback?.Invoke(true);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            if (!authenticated)
            {
                callback?.Invoke(false);
                return;
            }
            ReportedProgress.Add((achievementId, progress));
            Debug.Log("[PlayGames] achievement " + achievementId + " progress " + progress);
            callback?.Invoke(true);
        }

        public void ShowAchievementsUI()
        {
            ShownUIs.Add("achievements");
            Debug.Log("[PlayGames] achievements UI shown");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            ShownUIs.Add("leaderboard " + leaderboardId);
            Debug.Log("[PlayGames] leaderboard UI shown: " + leaderboardId);
        }
    }
}
