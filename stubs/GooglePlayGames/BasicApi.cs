// Stand-in for the Google Play Games plug-in's basic API (GooglePlayGames.BasicApi): the client
// interface the project's PlayGamesClientFactory returns, its configuration, and the editor client.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback);
        bool IsAuthenticated();
        void SubmitScore(string leaderboardId, long score, Action<bool> callback);
        void ReportProgress(string achievementId, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI(string leaderboardId);
    }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    // The editor's client: cannot sign in, so every call fails.
    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback)
        {
            Debug.Log("[PlayGames] DummyClient cannot sign in");
            callback?.Invoke(false);
        }

        public bool IsAuthenticated()
        {
            return false;
        }

        public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            callback?.Invoke(false);
        }

        public void ShowAchievementsUI()
        {
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class Logger
    {
        public static void d(string msg)
        {
            Debug.Log("[PlayGames] " + msg);
        }
    }
}

namespace GooglePlayGames.Android
{
    // Stands in for the plug-in's Android platform helper; the native client only takes it.
    public class AndroidClient
    {
    }
}
