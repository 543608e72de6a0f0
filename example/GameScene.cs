// The scene that the Unity editor would hold, built in code, and Unity's part in running it:
// frames, touches and button presses from typed commands. The tests build it too.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Load must run before Run, Wait or State, which read Control, UI and the static Engine state that
/// Load fills.
/// </summary>
public class GameScene
{
    public const string Commands = "commands: play, restart, leaderboard, touch, release, wait SECONDS";

    public GameControle Control;
    public UIControle UI;
    /// <summary>
    /// Null while no finger is down, and a release is ignored then; a touch command sets Began, and
    /// Wait turns Began into Stationary and Ended into null after each frame, so scripts see Began
    /// and Ended for exactly one frame each.
    /// </summary>
    private TouchPhase? touch;

    public GameObject Player => Control.Player;

    public static GameScene Load()
    {
        // Clearing first lets the tests call Load again: objects, coroutines, queued callbacks and
        // PlayerPrefs from an earlier scene would otherwise stay in Engine and be found by
        // FindObjectsOfType.
        Engine.Clear();
        // Gravity points along +x, so a simulated body with gravity scale 1 gains 9.81/60 ≈ 0.16
        // units/s of sideways speed each frame.
        Physics2D.gravity = new Vector2(9.81f, 0);
        // Camera.main finds this camera by its MainCamera tag; size 5 with aspect 9/16 makes the
        // view 2 × 5 × 0.5625 = 5.625 units wide and 10 high.
        var camera = Make("Main Camera", null, "MainCamera").AddComponent<Camera>();
        camera.orthographicSize = 5;
        camera.aspect = 9f / 16;

        var player = Make("Player", null, "Player");
        player.transform.position = new Vector3(0, -3.5f, 0);
        var effects = player.AddComponent<RocketVisualEffects>();
        effects.Fire = Part<ParticleSystem>("Fire", player);
        effects.Fire.gameObject.SetActive(false);
        effects.LeftGass = Part<ParticleSystem>("LeftGass", player);
        effects.RightGass = Part<ParticleSystem>("RightGass", player);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<CapsuleCollider2D>().size = new Vector2(0.6f, 1.2f);
        var rocket = player.AddComponent<RocketControle>();

        var game = Make("GameControle");
        var s = new GameScene { Control = game.AddComponent<GameControle>() };
        s.Control.Player = player;
        s.UI = game.AddComponent<UIControle>();
        game.AddComponent<GPGDemo>();
        var pools = game.AddComponent<PoolSetup>();

        var canvas = Make("Canvas");
        s.UI.MenuWindow = Make("Menu", canvas);
        s.UI.GameWindow = Make("Game", canvas);
        s.UI.GameOverWindow = Make("GameOver", canvas);
        s.UI.BestGame = Part<Text>("Best", canvas);
        s.UI.ScoreGameText = Part<Text>("Score", s.UI.GameWindow);
        s.UI.ScoreGameText.text = "0";
        s.UI.ScoreGameOverText = Part<Text>("Score", s.UI.GameOverWindow);
        s.UI.BestGameOver = Part<Text>("Best", s.UI.GameOverWindow);
        s.UI.ForgetAstronaut = Make("ForgetAstronaut", s.UI.GameOverWindow);
        s.UI.ForgetText = Part<Text>("ForgetText", s.UI.ForgetAstronaut);
        s.UI.GameWindow.SetActive(false);
        s.UI.GameOverWindow.SetActive(false);

        var background = Make("Background").AddComponent<BackgroundChange>();
        background.StarsStait = Part<ParticleSystem>("Stars", background.gameObject);

        // The events as the inspector wires them.
        (s.Control.OnScoreChange = new StringEvent()).AddListener(s.UI.ChangeScore);
        (s.Control.OnBestChange = new StringEvent()).AddListener(s.UI.ChangeBest);
        (s.Control.OnGameOver = new UnityEvent()).AddListener(s.UI.GameOver);
        (s.Control.OnAstronauOutNeedDraw = new DoubleFloatEvent()).AddListener(s.UI.DrawAstronautFogot);
        (rocket.OnHitAsteroid = new DeadEvent()).AddListener(s.Control.GameOver);
        (rocket.OnOutZone = new DeadEvent()).AddListener(s.Control.GameOver);
        (rocket.OnHitAstronaut = new UnityEvent()).AddListener(s.Control.Sucsess);

        // Prefabs stay inactive, so the scene never wakes them; the pools copy them.
        var asteroid = Prefab("Asteroid_1", "Asteroid");
        asteroid.gameObject.AddComponent<Asteroid>().Boom = Part<ParticleSystem>("Boom", asteroid.gameObject);
        var body = asteroid.gameObject.AddComponent<CapsuleCollider2D>();
        body.isTrigger = true;
        body.size = new Vector2(0.7f, 1.2f);
        Part<ObjectRotator>("Sprite", asteroid.gameObject);
        pools.pools.Add(new PoolManager.PoolPart { name = "Asteroid_1", prefab = asteroid, count = 3 });
        foreach (var name in new[] { "Astronaut_1", "Astronaut_Best" })
        {
            var astronaut = Prefab(name, "Astronaut");
            astronaut.gameObject.AddComponent<Astonaut>();
            astronaut.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.9f);
            astronaut.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
            pools.pools.Add(new PoolManager.PoolPart { name = name, prefab = astronaut, count = name == "Astronaut_1" ? 5 : 1 });
        }

        // Load runs last, once every field and listener is set, so Awake, OnEnable and Start see a
        // wired scene; the inactive prefabs are skipped.
        Engine.Load();
        return s;
    }

    private static GameObject Make(string name, GameObject parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent?.transform);
        return go;
    }

    private static T Part<T>(string name, GameObject parent) where T : Component
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// Deactivated before the PoolObject is added, so Load never wakes the prefab, and any copy
    /// made by Instantiate also starts inactive until something activates it.
    /// </summary>
    private static PoolObject Prefab(string name, string tag)
    {
        var go = Make(name, null, tag);
        go.SetActive(false);
        return go.AddComponent<PoolObject>();
    }

    /// <summary>
    /// One typed command: a button (only while its window shows), a touch, its release, or a wait of
    /// some seconds in frames of 1/60 s.
    /// </summary>
    public void Run(string command)
    {
        // Blank or whitespace input leaves no words, so it falls to the default case and prints
        // the command list, as any unknown word does.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.Length == 0 ? "" : words[0])
        {
            case "play": Press(UI.MenuWindow, UI.Play); break;
            case "leaderboard": Press(UI.MenuWindow, UI.OnButtonLeaderboardClick); break;
            case "restart": Press(UI.GameOverWindow, UI.Restart); break;
            case "touch": touch = TouchPhase.Began; break;
            case "release": if (touch != null) touch = TouchPhase.Ended; break;
            // Needs exactly one number, read with the invariant culture so "wait 1.5" means 1.5 s
            // in any locale; "wait", "wait x" or extra words print the command list.
            case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                Wait(seconds);
                break;
            default: Console.WriteLine(Commands); break;
        }
    }

    private static void Press(GameObject window, Action button)
    {
        if (window.activeInHierarchy)
            button();
        else
            Console.WriteLine("That button is not shown.");
    }

    public void Wait(float seconds)
    {
        // Math.Round gives the frame count: 0.5 s makes 30 frames, while 0.005 s rounds 0.3 down
        // to none, so nothing runs and the touch phase does not advance; negative times also run
        // no frame.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            // Touches are set before the frame, so every Update of that frame sees the same phase.
            Input.touches = touch == null ? new Touch[0] : new[] { new Touch { phase = touch.Value } };
            Engine.Frame();
            touch = touch == TouchPhase.Began ? TouchPhase.Stationary : touch == TouchPhase.Ended ? null : touch;
        }
    }

    public string State()
    {
        // The first active window wins, in the order menu, game, game over.
        string window = UI.MenuWindow.activeSelf ? "menu" : UI.GameWindow.activeSelf ? "game" : UI.GameOverWindow.activeSelf ? "game over" : "none";
        // ForgetAstronaut sits under the game-over window, so this part shows only while that
        // window and the object itself are active.
        string forget = UI.ForgetAstronaut.activeInHierarchy ? $" | {UI.ForgetText.text} at {UI.ForgetAstronaut.transform.position}" : "";
        // The invariant culture keeps the decimal point in rocket x; the counts include only
        // active objects, so pooled objects that wait inactive are not counted.
        return FormattableString.Invariant($"[{window}] score {UI.ScoreGameText.text} best {UI.BestGame.text}{forget} | rocket x {Player.transform.position.x:0.00}")
            + $" | astronauts {UnityEngine.Object.FindObjectsOfType<Astonaut>().Length} asteroids {UnityEngine.Object.FindObjectsOfType<Asteroid>().Length}";
    }
}
