/*
 * Picks the Play Games client at runtime. Inside the Unity editor it returns a DummyClient and
 * ignores the configuration; on every other platform it returns a NativeClient built from the
 * config and a new AndroidClient.
 */
namespace GooglePlayGames {
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.OurUtils;
    using GooglePlayGames.Android;
    using GooglePlayGames.Native;
    using UnityEngine;

    class PlayGamesClientFactory {
        internal static IPlayGamesClient GetPlatformPlayGamesClient(
            PlayGamesClientConfiguration config) {
            if (Application.isEditor) {
                OurUtils.Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            } else {
                OurUtils.Logger.d("Creating Android IPlayGamesClient Client");
                return new NativeClient(config, new AndroidClient());
            }
        }
    }
}
