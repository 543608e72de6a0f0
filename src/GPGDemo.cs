/*
 * Sets up Google Play Games in Start and signs the user in. It also offers static leaderboard
 * helpers that show the UI, load the player's score, report a score and sign out. Sign-in and
 * score reporting only log whether they succeeded. The helpers that cast Social.Active to
 * PlayGamesPlatform depend on Start having activated that platform first.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GPGDemo : MonoBehaviour
{
 
    // Use this for initialization
    void Start()
    {
        PlayGamesPlatform.DebugLogEnabled = true;
        // The builder is used with no options, so the client gets the default configuration.
        PlayGamesClientConfiguration playGames = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(playGames);
        PlayGamesPlatform.Activate();
        LogIn();


    }

 //Login
    public static void LogIn()
    {
        Social.localUser.Authenticate((bool success) => {
            if (success)
            {
                Debug.Log("Login Sucess");
            }
            else
            {
                Debug.Log("Login failed");
            }
        });
    }
    public static void OnShowLeaderBoard()
    {
        ((PlayGamesPlatform)Social.Active).ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }
    /// <summary>
    /// Scores load asynchronously, so the player's score is handed to onLoaded when it arrives.
    /// </summary>
    public static void GetScore(System.Action<long> onLoaded)
    {
        
        // This requests a single row centred on the player from the public all-time board, and
        // only data.PlayerScore is read from the result.
        PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID",
              LeaderboardStart.PlayerCentered,
              1,
              LeaderboardCollection.Public,
              LeaderboardTimeSpan.AllTime,
              (data) => {
                  onLoaded(data.PlayerScore.value);
               
              });
        
    }


    public static void OnAddScoreToLeaderBoard(long score)
    {
        Social.ReportScore(score, "YOUR_LEADERBOARD_ID", (bool success) => {
            if (success)
            {
                Debug.Log("Update Score Success");
            }
            else
            {
                Debug.Log("Update Score Fail");
            }
        });
    }

    public static void OnLogOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }
}
