// Stand-in for the Google Play Games plug-in, which can't be had here. Sign-in always succeeds.
// Each leaderboard keeps the player's highest reported score in a text file in the working
// directory (leaderboard_ID.txt), so that, like the server, it outlives a start of the game.
// Loaded scores, like the server's answers, reach the game on the next frame.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }
    public enum LeaderboardCollection { Public = 1, Social = 2 }
    public enum LeaderboardTimeSpan { Daily = 1, Weekly = 2, AllTime = 3 }

    public class LeaderboardScoreData
    {
        public IScore PlayerScore { get; internal set; }
    }

    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; private set; }
        bool signedIn;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Instance ??= new PlayGamesPlatform();
            Social.Active = Instance;
            Log("activated");
            return Instance;
        }

        public ILocalUser localUser => this;

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Log("signed in");
            callback(true);
        }

        public void SignOut()
        {
            signedIn = false;
            Log("signed out");
        }

        /// <summary>Needs a signed-in player; keeps the highest score.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn && score > Stored(board)) File.WriteAllText(FileOf(board), score.ToString());
            callback(signedIn);
        }

        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) =>
            Engine.NextFrame(() => callback(new LeaderboardScoreData { PlayerScore = new Score(board, Stored(board)) }));

        public void ShowLeaderboardUI(string board) => Console.WriteLine($"Leaderboard {board}: your best {Stored(board)}");

        static string FileOf(string board) => $"leaderboard_{board}.txt";

        static long Stored(string board) => File.Exists(FileOf(board)) ? long.Parse(File.ReadAllText(FileOf(board))) : 0;

        static void Log(string what)
        {
            if (DebugLogEnabled) Debug.Log("Play Games: " + what);
        }
    }
}
