// Stand-in for the Google Play Games plug-in's PlayGamesPlatform: the social platform that gets its
// client from the project's PlayGamesClientFactory and becomes Social.Active on Activate.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;

        readonly IPlayGamesClient client;
        readonly PlayGamesLocalUser user;

        PlayGamesPlatform(IPlayGamesClient client)
        {
            this.client = client;
            user = new PlayGamesLocalUser(client);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
                    instance = new PlayGamesPlatform(PlayGamesClientFactory.GetPlatformPlayGamesClient(config));
                }
                return instance;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            OurUtils.Logger.d("PlayGamesPlatform activated");
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void ReportScore(long score, string leaderboardId, Action<bool> callback)
        {
            client.SubmitScore(leaderboardId, score, callback);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            client.ReportProgress(achievementId, progress, callback);
        }

        public void ShowAchievementsUI()
        {
            client.ShowAchievementsUI();
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            client.ShowLeaderboardUI(leaderboardId);
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        readonly IPlayGamesClient client;

        internal PlayGamesLocalUser(IPlayGamesClient client)
        {
            this.client = client;
        }

        public bool authenticated
        {
            get { return client.IsAuthenticated(); }
        }

        public void Authenticate(Action<bool> callback)
        {
            client.Authenticate(callback);
        }
    }
}
