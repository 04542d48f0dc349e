using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;

public class SocialPlatformManager : MonoBehaviour
{
    static public SocialPlatformManager Instance { get; set; }

    private int count = 0;
    private static bool created = false;

    private static Action<bool> bpu;
    private static Action<bool> bpv;
    private static Action<bool> bpw;

    //구글 플레이 서비스 업적 , 랭킹 id //
    #region  Achievements ID
    public const string ACHIVEMENT_GET_OVER_10_WAVE = "Get_Over_10_Wave";
    public const string ACHIVEMENT_GET_OVER_30_WAVE = "Get_Over_30_Wave";
    public const string ACHIVEMENT_GET_OVER_50_WAVE = "Get_Over_50_Wave";
    public const string ACHIVEMENT_GET_OVER_100_WAVE = "Get_Over_100_Wave";
    public const string ACHIVEMENT_GET_LV5_PURPLE_FLOWER = "Get_Lv5_Purple_Flower";
    public const string ACHIVEMENT_GET_LV5_BLUE_FLOWER = "Get_Lv5_Blue_Flower";
    public const string ACHIVEMENT_GET_LV5_GREEN_FLOWER = "Get_Lv5_Green_Flower";
    public const string ACHIVEMENT_GET_LV5_YELLOW_FLOWER = "Get_Lv5_Yellow_Flower";
    public const string ACHIVEMENT_GET_LV5_PINK_FLOWER = "Get_Lv5_Pink_Flower";
    public const string ACHIVEMENT_GET_LV5_WHITE_FLOWER = "Get_Lv5_White_Flower";

    public const string IOS_LEADERBOARD = "Wave_Ranking";
    #endregion

    void Awake()
    {
        if (!created)
        {
            DontDestroyOnLoad (this.gameObject);
            created = true;
        } else
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = GetComponent<SocialPlatformManager>();

    }


    // Use this for initialization
    void Start()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.Activate();

        if (!Social.localUser.authenticated)
        {
            Social.localUser.Authenticate((bool success) => {
                if (success)
                {
                    Debug.Log("GPGS Login yesyes");
                }   
                else
                    Debug.Log("GPGS Login nonono");
            });


        }


    }

    public void CheckWaveAchivement()
    {
        int bestwave = M_DataManager.Instance.dbUser.bestScore;

        if (bestwave >= 10)
        {
            ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_OVER_10_WAVE", 100);
            Debug.Log(bestwave + "\t\t\t\t Wave 10");
        }


        if (bestwave >= 30)
        {
            ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_OVER_30_WAVE", 100);
            Debug.Log(bestwave + "\t\t\t\t Wave 30");
        }

        if (bestwave >= 50)
        {
            ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_OVER_50_WAVE", 100);
            Debug.Log(bestwave + "\t\t\t\t Wave 50");
        }


        if (bestwave >= 100)
        {
            ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_OVER_100_WAVE", 100);
            Debug.Log(bestwave + "\t\t\t\t Wave 100");
        }


    }

    public void CheckFlowerAchivement(int flowerNum)
    {
        switch (flowerNum)
        {
            case 0:
                //purple
                ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_LV5_PURPLE_FLOWER", 100);
                break;
            case 1:
                //blue
                ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_LV5_BLUE_FLOWER", 100);
                break;
            case 2:
                //green
                ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_LV5_GREEN_FLOWER", 100);
                break;
            case 3:
                //yellow
                ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_LV5_YELLOW_FLOWER", 100);
                break;
            case 4:
                //Pink
                ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_LV5_PINK_FLOWER", 100);
                break;
            case 5:
                //white
                ReportAchievementProgress("YOUR_ACHIEVEMENT_ID_LV5_WHITE_FLOWER", 100);
                break;
        }
    }

    public void ReportLeaderBoard()
    {
        

        
        int bestwave = M_DataManager.Instance.dbUser.bestScore;
        string Board = string.Empty;

#if UNITY_IOS
        Board = "YOUR_LEADERBOARD_ID_WAVE_RANKING";
#else
        Board = "YOUR_LEADERBOARD_ID_WAVE_RANKING";
#endif
       
        ReportLeaderBoardScore(Board, bestwave);
    }

    void HandleAuthenticated(bool success)
    {
        if (success)
        {
            Debug.Log("**** Handle Authenticated Success" + success);
          
        }
        else
        {
            Debug.Log("**** Handle Authenticated FAILED" + success);

        }
    }


    public void ReportLeaderBoardScore(string leaderboardID, long score)
    {
        if (Social.localUser.authenticated == true)
        {
            PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, (bool success) =>
            {
                if (success)
                    Debug.Log("****GoogleplayService Leaderboard Report Success****");
                else
                    Debug.Log("****GoogleplayService Leaderboard Report Failed****");
               
            });
        }
    }


    public void ReportAchievementProgress(string achievementId, double progress)
    {
        if (Social.localUser.authenticated == true)
        {
            PlayGamesPlatform.Instance.ReportProgress(achievementId, progress, (bool success) => {
            });

        }
    }

    void HandleAchivementReported(bool success)
    {
        if (success)
        {
            Debug.Log("**** HandleAchivementReported Success" + success);

        }
        else
        {
            Debug.Log("**** HandleAchivementReported FAILED" + success);

        }
    }

    void HandleProgressReported(bool success)
    {

    }

    public void ShowAchivements()
    {
        if (Social.localUser.authenticated == true)
        {
            Social.ShowAchievementsUI();
         
        }
        else
        {
            Social.localUser.Authenticate(HandleAuthenticated);
           
        }
    }

    public void ShowLeaderBoard()
    {
        if (Social.localUser.authenticated == true)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID_WAVE_RANKING");
           
        }
        else
        {
            Social.localUser.Authenticate(HandleAuthenticated);
           
        }
    }


}
