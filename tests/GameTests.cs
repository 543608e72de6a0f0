/*
 * Drives a GameScene through text commands such as play, wait, touch, release, restart and
 * leaderboard, then checks its State() summary line, the pooled objects, the rocket's body and
 * effects, and the console lines the game writes. Each test runs on a new instance, and the
 * constructor resets things in a set order before loading the scene. Waits are in seconds of game
 * time, so the timing checks hold only between the bounds each test asserts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Holds all console output since the constructor, so Logged counts lines written during scene
    /// loading as well as during the test.
    /// </summary>
    private readonly StringWriter log = new StringWriter();
    private readonly GameScene scene;

    public GameTests()
    {
        // Removes any leaderboard file left by an earlier test, so tests that read the board see a
        // best of 0.
        File.Delete("leaderboard_YOUR_LEADERBOARD_ID.txt");
        // Tests start offline; the missed-astronaut test switches this on to show that the
        // marker's y changes from -5 to -4.
        AdMob.Instance.InternetConection = false;
        // Must come before Load, because the sign-in message written while loading is asserted on
        // straight after construction.
        System.Console.SetOut(log);
        scene = GameScene.Load();
    }

    private Rigidbody2D Body => scene.Player.GetComponent<Rigidbody2D>();
    private RocketVisualEffects Effects => scene.Player.GetComponent<RocketVisualEffects>();
    /// <summary>
    /// Without includeInactive only active objects are found, so pooled objects waiting in their
    /// pool are not counted as in play.
    /// </summary>
    private static T[] InPlay<T>() where T : Component => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Escaping makes characters such as '?' or '(' in the text match literally.
    /// </summary>
    private int Logged(string text) => Regex.Matches(log.ToString(), Regex.Escape(text)).Count;

    private void Run(params string[] commands)
    {
        foreach (string command in commands) scene.Run(command);
    }

    /// <summary>
    /// The tests use x 5 as off screen; the short wait lets the game notice and end the run.
    /// </summary>
    private void LeaveTheScreen()
    {
        scene.Player.transform.position = new Vector3(5, -3.5f);
        Run("wait 0.02");
    }

    [Fact]
    public void StartShowsTheMenuWithTheStoredBestFillsThePoolsAndSignsIn()
    {
        Assert.Equal("[menu] score 0 best 0 | rocket x 0.00 | astronauts 0 asteroids 0", scene.State());
        // Passing true includes inactive objects, so this counts the five astronauts sitting idle
        // under their pool parent.
        Assert.Equal(5, Object.FindObjectsOfType<PoolObject>(true).Count(p => p.name == "Astronaut_1" && p.transform.parent != null));
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.Equal(1, Logged("Login Sucess"));
    }

    [Fact]
    public void PlayShowsTheGameThenStartsPhysicsSteeringAndSpawning()
    {
        Run("play");
        Assert.Equal(1, Logged("banner requested"));
        Assert.Equal("[game] score 0 best 0 | rocket x 0.00 | astronauts 0 asteroids 0", scene.State());
        Assert.True(BackgroundChange.Instance.StarsStait.isPlaying);
        Assert.True(Effects.Fire.gameObject.activeSelf);
        // The body stays unsimulated until somewhere between 0.28 and 0.33 seconds after play.
        Run("wait 0.28");
        Assert.False(Body.simulated);
        Run("wait 0.05");
        Assert.True(Body.simulated);
        // No object spawns before 0.33 seconds, and exactly one astronaut has spawned by 0.43.
        Assert.Empty(InPlay<PoolObject>());
        Run("wait 0.1");
        Assert.Single(InPlay<Astonaut>());
    }

    [Fact]
    public void TouchPushesLeftUpToVelocityMaxAndReleasePullsRight()
    {
        Run("play", "wait 0.5", "touch", "wait 0.3");
        // Holding the touch for 0.3 seconds saturates the leftward speed at VelocityMax, compared
        // to three decimal places.
        Assert.Equal(-GameControle.VelocityMax, Body.velocity.x, 3);
        Assert.True(scene.Player.transform.rotation.z > 0);
        Assert.True(Effects.RightGass.main.loop && !Effects.LeftGass.main.loop);
        Run("release", "wait 0.2");
        // Within 0.2 seconds of release the velocity has risen by more than 3 from its leftmost
        // value.
        Assert.True(Body.velocity.x > 3 - GameControle.VelocityMax);
        Assert.True(Effects.LeftGass.main.loop && !Effects.RightGass.main.loop);
    }

    [Fact]
    public void ATouchBeforePlayOrAfterAGameOverDoesNothing()
    {
        Run("touch", "wait 0.5");
        Assert.Equal("[menu] score 0 best 0 | rocket x 0.00 | astronauts 0 asteroids 0", scene.State());
        Assert.False(Effects.LeftGass.isPlaying || Effects.RightGass.isPlaying);
        // The release comes before play so that no touch is held while the new run starts.
        Run("release", "play", "wait 0.45");
        LeaveTheScreen();
        Run("touch", "wait 0.5");
        Assert.False(Effects.LeftGass.isPlaying || Effects.RightGass.isPlaying);
        Assert.Equal(Vector2.zero, Body.velocity);
    }

    [Fact]
    public void SpawnedObjectsEnterAboveTheTopFallAndGoBackToTheirPool()
    {
        Run("play", "wait 0.45");
        var astronaut = InPlay<Astonaut>().Single();
        // With a stored best of 0, the very first astronaut is the best-marker one.
        Assert.Equal("Astronaut_Best", astronaut.name);
        float y = astronaut.transform.position.y;
        Run("wait 0.1");
        // Falling speed is 6 units per second times the speed constant; with AstronautSpeed 1 it
        // would drop 0.6 in 0.1 seconds.
        Assert.Equal(y - 6 * 0.1f * GameControle.AstronautSpeed, astronaut.transform.position.y, 3);

        // Placed 1.5 below the bottom edge, the asteroid is deactivated within 0.07 seconds.
        var asteroid = PoolManager.GetObjectByName("Asteroid_1", new Vector3(-2, WorldPoint.Bottom - 1.5f), Quaternion.identity);
        Transform sprite = InPlay<ObjectRotator>().Single().transform;
        float angle = sprite.eulerAngles.z;
        Run("wait 0.02");
        Assert.NotEqual(angle, sprite.eulerAngles.z);
        Run("wait 0.05");
        Assert.False(asteroid.activeSelf);
    }

    [Fact]
    public void SpawnsFollowTheOrderAndStayInsideTheEdges()
    {
        // A stored best of 3 makes the fourth astronaut the best marker, giving the aaaB prefix
        // checked below.
        PlayerPrefs.SetInt("Astronauts", 3);
        // Without gravity the rocket stays where it is placed near the right edge, so spawn
        // positions aimed at it get clamped.
        Physics2D.gravity = Vector2.zero;
        Run("play");
        scene.Player.transform.position = new Vector3(2.7f, -3.5f);
        float overRocket = WorldPoint.Right - 0.5f;
        var spawns = new List<PoolObject>();
        var xs = new List<float>();
        // Each found object is returned to its pool straight away, so every later search finds
        // only new spawns.
        while (spawns.Count < 100)
        {
            Run("wait 0.02");
            foreach (var spawned in InPlay<PoolObject>())
            {
                spawns.Add(spawned);
                xs.Add(spawned.transform.position.x);
                Assert.InRange(xs.Last(), WorldPoint.Left + 0.5f, overRocket);
                Assert.True(spawned.transform.position.y > WorldPoint.Top);
                spawned.ReturnToPool();
            }
        }
        // A marks asteroids, a regular astronauts and B any other spawn, which here is the
        // best-marker astronaut.
        string order = string.Concat(spawns.Select(s => s.name == "Asteroid_1" ? 'A' : s.name == "Astronaut_1" ? 'a' : 'B'));
        Assert.StartsWith("aaaB", order.Replace("A", ""));
        Assert.Single(order, 'B');
        // Dropping the first and last pieces keeps only the runs between two asteroids, each of 2
        // to 7 other spawns.
        Assert.All(order.Split('A')[1..^1], between => Assert.InRange(between.Length, 2, 7));
        // Every asteroid spawns at the clamped x above the rocket, while other spawns vary but
        // sometimes share that x.
        Assert.All(Enumerable.Range(0, 100).Where(i => order[i] == 'A'), i => Assert.Equal(overRocket, xs[i], 3));
        Assert.Contains(xs, x => x != overRocket);
        Assert.Contains(Enumerable.Range(0, 100), i => order[i] == 'a' && xs[i] == overRocket);
    }

    [Fact]
    public void AFullPoolGrows()
    {
        // Select is lazy, and the chain below enumerates it once, so exactly four asteroids are
        // taken.
        var taken = Enumerable.Range(0, 4).Select(_ => PoolManager.GetObjectByName("Asteroid_1", Vector3.zero, Quaternion.identity));
        Assert.Equal(4, taken.Where(a => a.activeSelf).Distinct().Count());
    }

    [Fact]
    public void ACaughtAstronautScoresShrinksIntoTheRocketAndRaisesTheBest()
    {
        Physics2D.gravity = Vector2.zero;
        Run("play", "wait 0.45");
        var astronaut = InPlay<Astonaut>().Single();
        // One unit above the rocket and without gravity, the astronaut is caught within 0.1
        // seconds.
        astronaut.transform.position = scene.Player.transform.position + new Vector3(0, 1);
        Run("wait 0.1");
        Assert.Equal("[game] score 1 best 1 | rocket x 0.00 | astronauts 1 asteroids 0", scene.State());
        Assert.True(astronaut.transform.localScale.x < 1.3f);
        Assert.Equal(1, PlayerPrefs.GetInt("Astronauts"));
        Assert.Equal(1, Logged("Update Score Success"));
        Run("wait 0.5");
        Assert.Empty(InPlay<Astonaut>());
    }

    [Fact]
    public void EveryTenPointsSpeedUpTheRunUpToTheCapsAndEachRunStartsAfresh()
    {
        Run("play", "wait 0.45");
        // The first ten points leave the speeds at their base values; the eleventh raises
        // asteroids to 1.4 and astronauts and gameSpeed to 1.9.
        for (int i = 0; i < 10; i++) scene.Control.Sucsess();
        Assert.Equal(GameControle.AsteroidSpeed, GameControle._asteroidSpeed);
        scene.Control.Sucsess();
        Assert.Equal(1.4f, GameControle._asteroidSpeed, 3);
        Assert.Equal(1.9f, GameControle._astronautSpeed, 3);
        Assert.Equal(1.9f, GameSpeed(), 3);

        var asteroid = PoolManager.GetObjectByName("Asteroid_1", new Vector3(-2, 3), Quaternion.identity);
        Run("wait 0.1");
        // At speed 1.4 an asteroid falls 6 × 0.14 = 0.84 in 0.1 seconds.
        Assert.Equal(3 - 6 * 0.14f, asteroid.transform.position.y, 3);

        // After 211 points the speeds sit at 2.2 and 2.7, and gameSpeed reads 1.
        for (int i = 0; i < 200; i++) scene.Control.Sucsess();
        Assert.Equal(2.2f, GameControle._asteroidSpeed, 3);
        Assert.Equal(2.7f, GameControle._astronautSpeed, 3);
        Assert.Equal(1f, GameSpeed(), 3);

        LeaveTheScreen();
        // Restart puts the speeds back to base, so ten more points again change nothing.
        Run("restart");
        for (int i = 0; i < 10; i++) scene.Control.Sucsess();
        Assert.Equal(GameControle.AsteroidSpeed, GameControle._asteroidSpeed);
        Assert.Equal(GameControle.AstronautSpeed, GameControle._astronautSpeed);
        scene.Control.Sucsess();
        Assert.Equal(1.4f, GameControle._asteroidSpeed, 3);
    }

    /// <summary>
    /// Reads the private gameSpeed field by reflection, so renaming that field breaks this helper.
    /// </summary>
    private float GameSpeed() =>
        (float)typeof(GameControle).GetField("gameSpeed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene.Control);

    [Fact]
    public void HittingAnAsteroidExplodesAndEndsTheGame()
    {
        Run("play", "wait 0.35");
        // Spawning the asteroid on the rocket makes them collide within one short wait.
        var asteroid = PoolManager.GetObjectByName("Asteroid_1", scene.Player.transform.position, Quaternion.identity).GetComponent<Asteroid>();
        Run("wait 0.02");
        Assert.True(asteroid.Boom.gameObject.activeSelf && asteroid.Boom.isPlaying);
        Assert.StartsWith("[game over]", scene.State());
        Run("wait 0.1");
        Assert.False(scene.Player.activeSelf);
    }

    [Fact]
    public void AMissedAstronautEndsTheGameWithAMarkerAtItsX()
    {
        Physics2D.gravity = Vector2.zero;
        foreach (bool online in new[] { false, true })
        {
            AdMob.Instance.InternetConection = online;
            // The first pass starts with play and the second with restart, because by then the
            // first run is over.
            Run(online ? "restart" : "play", "wait 0.45");
            InPlay<Astonaut>().Single().transform.position = new Vector3(1, WorldPoint.Bottom - 1.1f);
            Run("wait 0.02");
            Assert.Matches($@"^\[game over\] .* \| (Forget\?|Really\?|Hey!|Missed!) at \(1\.00, {(online ? -4 : -5)}\.00, 0\.00\)", scene.State());
        }
    }

    [Fact]
    public void LeavingPastASideEdgeEndsTheGameOnce()
    {
        // Without any touch the rocket drifts right and is past the right edge within 1.5 seconds.
        Run("play", "wait 1.5");
        Assert.StartsWith("[game over]", scene.State());
        Assert.True(scene.Player.transform.position.x > WorldPoint.Right);
        Run("wait 1");
        // A single game over shows no interstitial.
        Assert.Equal(0, Logged("interstitial"));
    }

    [Fact]
    public void GameOverShowsScoreAndBestAndFreezesTheRun()
    {
        Run("play", "wait 0.45");
        scene.Control.Sucsess();
        var astronaut = InPlay<Astonaut>().Single();
        LeaveTheScreen();
        // Both positions must stay unchanged through the following wait, because game over freezes
        // the run.
        Vector3 astronautAt = astronaut.transform.position, rocketAt = scene.Player.transform.position;
        Run("wait 0.5");
        Assert.Equal(astronautAt, astronaut.transform.position);
        Assert.Equal(rocketAt, scene.Player.transform.position);
        Assert.False(Body.simulated);
        Assert.Equal(("1", "1"), (scene.UI.ScoreGameOverText.text, scene.UI.BestGameOver.text));
        Assert.True(scene.UI.GameOverWindow.activeSelf && !scene.UI.GameWindow.activeSelf);
        Assert.False(BackgroundChange.Instance.StarsStait.isPlaying);
    }

    [Fact]
    public void EveryEighthGameOverShowsAnInterstitial()
    {
        Run("play");
        for (int i = 1; i <= 8; i++)
        {
            Run("wait 0.5");
            LeaveTheScreen();
            // Integer division gives 0 for the first seven game overs and 1 at the eighth.
            Assert.Equal(i / 8, Logged("interstitial requested"));
            Assert.Equal(i / 8, Logged("interstitial shown"));
            Run("restart");
        }
    }

    [Fact]
    public void RestartReturnsSpawnedObjectsAndStartsANewRun()
    {
        Run("play", "wait 0.45");
        LeaveTheScreen();
        Run("restart");
        Assert.Equal("[game] score 0 best 0 | rocket x 0.00 | astronauts 0 asteroids 0", scene.State());
        Run("wait 0.45");
        Assert.True(Body.simulated);
        Assert.Single(InPlay<Astonaut>());
    }

    [Fact]
    public void TheLeaderboardButtonShowsTheBoard()
    {
        Run("leaderboard");
        // The constructor deleted the leaderboard file, so the board reports a best of 0.
        Assert.Equal(1, Logged("Leaderboard YOUR_LEADERBOARD_ID: your best 0"));
        Assert.Equal(1, Logged("LeaderBoard Shown"));
    }

    [Fact]
    public void PlayRestoresTheBestFromTheLeaderboardOnAFreshInstall()
    {
        // Reports a score of 4 before loading a second scene, which shows 0 until play and one
        // step later takes 4 from the board into its display and PlayerPrefs.
        GPGDemo.OnAddScoreToLeaderBoard(4);
        GameScene second = GameScene.Load();
        Assert.Equal("0", second.UI.BestGame.text);
        second.Run("play");
        second.Run("wait 0.02");
        Assert.Equal("4", second.UI.BestGame.text);
        Assert.Equal(4, PlayerPrefs.GetInt("Astronauts"));
    }

    [Fact]
    public void AfterSignOutScoreReportsFail()
    {
        // Once signed out, the score report logs a failure and the loaded best comes back as 0
        // after one step.
        GPGDemo.OnLogOut();
        GPGDemo.OnAddScoreToLeaderBoard(4);
        Assert.Equal(1, Logged("Update Score Fail"));
        long loaded = -1;
        GPGDemo.GetScore(best => loaded = best);
        Run("wait 0.02");
        Assert.Equal(0, loaded);
    }
}
