/*
 * Runs each round of the game. Initialization resets the speeds and starts PreInit, which puts the
 * rocket back at its start pose, turns its physics on and starts the spawn coroutine. While a
 * round runs, Update passes touch input and movement to RocketControle, Sucsess counts each point
 * and speeds the game up in steps, and GameOver stops spawning and freezes the rocket. Restart
 * returns every spawned object to its pool before initializing again. Score and best go out as
 * strings through UnityEvents, and the best is kept in PlayerPrefs under "Astronauts".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DoubleFloatEvent : UnityEvent<float, float>
{

}
public class GameControle : MonoBehaviour
{
    public static GameControle Instance;
    [Header("Events")]
    public StringEvent OnScoreChange;
    public StringEvent OnBestChange;
    public UnityEvent OnGameOver;
    public DoubleFloatEvent OnAstronauOutNeedDraw;

    public GameObject Player;

    [Header("Setup parameters")]
    public static float AsteroidSpeed = 1.2f;
    public static float AstronautSpeed = 1.7f;

    public static float RightSpeed = 1.9f;
    public static float LeftSpeed = 1.1f;
    public static float VelocityMax = 9;

    private Vector2 StartPosition;
    private RocketControle rocketControle;

    private bool init = false;
    private int score = 0;
    private bool gameOver = false;

    public static float _asteroidSpeed = 0;
    public static float _astronautSpeed = 0;
    /// <summary>
    /// Points per difficulty step; nextScoreBound is the score that must be passed before the next
    /// step.
    /// </summary>
    private int scoreBound = 10;
    private int nextScoreBound = 0;
    private float gameSpeed = 2;

    private int counterToAsteroid = 0;
    private int spawnedAstronaut = 0;
    private bool shownBest = false;

    private int restartCount = 0;

    private bool canMove;
    /// <summary>
    /// One iterator is created in Awake and reused, so stopping it and starting it again resumes
    /// its loop where it paused and keeps its current toAsteroid.
    /// </summary>
    private IEnumerator generating;
    private List<GameObject> spawned;

    private void Awake()
    {
        Instance = this;
        StartPosition = Player.transform.position;
        generating = Generating();
        spawned = new List<GameObject>();
        gameOver = true;
    }

    private void Start()
    {
    }

    private IEnumerator PreInit()
    {
        score = 0;
        OnScoreChange.Invoke(score.ToString());
        counterToAsteroid = 0;
        Player.SetActive(true);
        rocketControle = Player.GetComponent<RocketControle>();

        gameOver = false;

        //назначем начальную позицию
        Player.transform.position = StartPosition;
        Player.transform.eulerAngles = Vector3.zero;

        RocketVisualEffects.Instance.PlayFire();
        // The 0.3 s and 0.1 s waits turn physics on only after the fire effect starts, and let
        // movement begin a moment later; until init is set at the end, Update does nothing.
        yield return new WaitForSeconds(0.3f);

        rocketControle.Initialization();
        yield return new WaitForSeconds(0.1f);

        canMove = true;

        spawnedAstronaut = 0;
        counterToAsteroid = 0;
        shownBest = false;
        gameSpeed = 2;

        StartCoroutine(generating);

        init = true;
    }

    public void Initialization()
    {
        _asteroidSpeed = AsteroidSpeed;
        _astronautSpeed = AstronautSpeed;

        nextScoreBound = scoreBound;
        StartCoroutine(PreInit());
    }

    private void HideAllSpawned()
    {
        if (spawned == null)
            return;

        foreach (GameObject go in spawned)
        {
            go.GetComponent<PoolObject>().ReturnToPool();
        }
    }

    private IEnumerator Generating()
    {
        // Int Range excludes the top value, so the first asteroid follows 0 to 4 other spawns.
        // After an asteroid the counter ends at 1, so a new toAsteroid of 3 gives two astronauts
        // and then the next asteroid.
        int toAsteroid = Random.Range(0, 5);
        while (true)
        {
            int best = PlayerPrefs.GetInt("Astronauts");
            // Once per run, after as many astronauts as the stored best, the next spawn is the best
            // marker; with a best of 0 it is the very first spawn.
            if (!shownBest && spawnedAstronaut >= best)
            {
                spawnedAstronaut += 1;
                shownBest = true;
                spawned.Add(Generator.Generate("Astronaut_Best"));
            }
            else
            {
                if (counterToAsteroid >= toAsteroid)
                {
                    counterToAsteroid = 0;
                    toAsteroid = Random.Range(3, 9);
                    spawned.Add(Generator.Generate("Asteroid_1"));
                }
                else
                {
                    spawnedAstronaut += 1;
                    spawned.Add(Generator.Generate("Astronaut_1"));
                }
            }
            counterToAsteroid += 1;

            yield return new WaitForSeconds(gameSpeed);

        }
    }

    public void ChangeBestScore()
    {
        if (score > PlayerPrefs.GetInt("Astronauts"))
        {
            GPGDemo.OnAddScoreToLeaderBoard(score);
            PlayerPrefs.SetInt("Astronauts", score);
            OnBestChange.Invoke(score.ToString());
        }
    }

    public void GameOver(DeadType deadType, params object[] param)
    {
        restartCount += 1;
        // Counts game overs; on every eighth one the counter resets and an interstitial ad is
        // requested and shown.
        if (restartCount > 7)
        {
            restartCount = 0;

            AdMob.Instance.RequestInterstitial();
            AdMob.Instance.ShowInterstitial();
        }
        StopCoroutine(generating);

        OnGameOver.Invoke();

        if (deadType == DeadType.FogotAstronaut)
            OnAstronauOutNeedDraw.Invoke((float)param[0], (float)param[1]);

        Astonaut.Stop();

        gameOver = true;
        canMove = false;
        rocketControle.Freeze();
    }

    public void Sucsess()
    {
        score += 1;

        // With scoreBound 10, the step happens when the score reaches 11: nextScoreBound becomes
        // 20, asteroid speed goes from 1.2 to 1.4, astronaut speed from 1.7 to 1.9 and the spawn
        // delay from 2 to 1.9. Each value changes only while it is below 2.2, below 2.7 or above
        // 1.
        if (score > nextScoreBound)
        {
            nextScoreBound += scoreBound;
            if (_asteroidSpeed < 2.2f)
                _asteroidSpeed += 0.2f;
            if (_astronautSpeed < 2.7f)
                _astronautSpeed += 0.2f;
            if (gameSpeed > 1)
                gameSpeed -= 0.1f;
        }
        ChangeBestScore();

        OnScoreChange.Invoke(score.ToString());
    }

    public void Restart()
    {
        // Each spawned object must carry a PoolObject; the list is replaced so the next round
        // tracks only its own spawns.
        HideAllSpawned();
        spawned = new List<GameObject>();

        Initialization();
    }

    private void Update()
    {

        if (!init)
            return;


        if (!gameOver)
        {
            rocketControle.InputControlling();
        }

        if (canMove)
        {
            rocketControle.Move();
        }
    }
}
