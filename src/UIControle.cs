/*
 * Switches between the menu, game and game-over windows, and shows the score, the best and a
 * message for a forgotten astronaut. Play and Restart start a round through the GameControle on
 * the same GameObject; the other public methods take values sent from game events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[System.Serializable]
public class StringEvent : UnityEvent<string>
{

}

public class UIControle : MonoBehaviour
{
    private GameControle gameControle;

    public GameObject GameWindow;
    public GameObject MenuWindow;
    public GameObject GameOverWindow;

    public Text ScoreGameText;
    public Text ScoreGameOverText;

    public GameObject ForgetAstronaut;

    public Text ForgetText;

    public Text BestGameOver;
    public Text BestGame;

    private void Awake()
    {
        gameControle = GetComponent<GameControle>();

        // The best shown at start is the stored value, which is 0 when none is saved.
        BestGame.text = PlayerPrefs.GetInt("Astronauts").ToString();
        BestGameOver.text = BestGame.text;
    }

    public void Play()
    {
        AdMob.Instance.RequestBanner();
        ChangeScore("0");
        gameControle.Initialization();

        BackgroundChange.Instance.PlayMoved();

        GameWindow.SetActive(true);
        MenuWindow.SetActive(false);

        // When no local best exists but the leaderboard has one, it is restored locally once it
        // has loaded. The spawn loop reads PlayerPrefs every tick, so the best marker uses the
        // restored value from then on.
        if(PlayerPrefs.GetInt("Astronauts") == 0)
            GPGDemo.GetScore((long loaded) =>
            {
                // A loaded 0 means the leaderboard has no best, so nothing is stored.
                if (loaded != 0)
                {
                    int tempScore = (int)loaded;
                    PlayerPrefs.SetInt("Astronauts", tempScore);
                    ChangeBest(tempScore.ToString());
                }
            });
    }

    public void ChangeScore(string score)
    {
        ScoreGameText.text = score;
    }

    public void ChangeBest(string best)
    {
        BestGame.text = best;
    }

    public void GameOver()
    {
        // The game-over panel copies the texts already on screen, so it shows whatever the last
        // score and best events set.
        BestGameOver.text = BestGame.text;
        ScoreGameOverText.text = ScoreGameText.text;

        GameOverWindow.SetActive(true);
        GameWindow.SetActive(false);
        MenuWindow.SetActive(false);

        ForgetAstronaut.SetActive(false);
        BackgroundChange.Instance.StopMoved();
    }

    public void DrawAstronautFogot(float xPos, float yPos)
    {
        ForgetAstronaut.SetActive(true);

        // Int Range excludes 4, so values 0 to 3 pick one of the four texts evenly.
        int randText = Random.Range(0, 4);

        ForgetText.text = randText == 0 ? "Forget?" : randText == 1 ? "Really?" : randText == 2 ? "Hey!" : "Missed!";

        if (AdMob.Instance.InternetConection)
        {
            ForgetAstronaut.transform.position = new Vector2(xPos, yPos + 1);
        }
        else
        {
            ForgetAstronaut.transform.position = new Vector2(xPos, yPos);
        }
    }


    public void OnButtonLeaderboardClick()
    {
        GPGDemo.OnShowLeaderBoard();
        print("LeaderBoard Shown");
    }

    public void Restart()
    {
        BackgroundChange.Instance.PlayMoved();

        GameOverWindow.SetActive(false);

        // Unlike Play, no banner is requested and the best is not fetched from the leaderboard.
        gameControle.Restart();

        GameWindow.SetActive(true);
        MenuWindow.SetActive(false);
    }
}
