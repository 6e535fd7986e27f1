/*
 * Drives one game from team setup to the recap screen. Start waits until DataManager and
 * LocalizationManager report ready, initializes ScreenManager and shows the first screen once it
 * is ready. InitNewGame must run before StartGame, because it creates the session and takes the
 * game data. StartGame plays the introduction video, after which the map for the first challenge
 * is shown. Choosing a challenge on the map loads its scene additively, and EndChallenge unloads
 * it and plays its outro. When the outro ends, the game moves to the next challenge or, after the
 * last one, saves the session and shows the recap.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private ScreenManager ScreenManager;

    [SerializeField]
    private Index IndexScreen;

    [SerializeField]
    private Video VideoScreen;

    [SerializeField]
    private Map MapViewScreen;

    [SerializeField]
    private Recap EndGameScreen;

    private GameData GameData;

    private int CurrentChallengeIndex;

    private ChallengeData CurrentChallenge;

    private long StartDate;

    private long EndDate;

    private GameSessionData _gameSession;

    public GameSessionData CurrentSession
    {
        get { return _gameSession; }
    }

    IEnumerator Start()
    {
        while (!Prilalia.DesignPatterns.Singleton<DataManager>.Instance.IsReady() ||
             !Prilalia.DesignPatterns.Singleton<LocalizationManager>.Instance.IsReady())
        {
            yield return null;
        }

        ScreenManager.Init();

        while (!ScreenManager.IsReady())
        {
            yield return null;
        }

        ScreenManager.ShowFirstScreen();
    }

    public void InitNewGame(Team team)
    {
        _gameSession = new GameSessionData(team, SystemInfo.deviceUniqueIdentifier);

        GameData = Prilalia.DesignPatterns.Singleton<DataManager>.Instance.Data;

        MapViewScreen.OnChallengeSelected(StartChallenge);
    }

    public void StartGame()
    {
        _gameSession.Start();

        FindObjectOfType<ScreenManager>().ShowScreen(VideoScreen);
        VideoScreen.Play(Path.Combine(Application.streamingAssetsPath, Constants.IntroductionVideoName), OnIntroductionVideoFinished);
    }

    private void EndGame()
    {
        _gameSession.End(GameData.Challenges);

        Prilalia.DesignPatterns.Singleton<DataManager>.Instance.SaveGameSession(_gameSession);

        EndGameScreen.SetSessionValues(_gameSession);

        FindObjectOfType<ScreenManager>().ShowScreen(EndGameScreen);
    }

    private void InitChallenge(ChallengeData challenge)
    {
        CurrentChallenge = challenge;

        FindObjectOfType<ScreenManager>().ShowScreen(MapViewScreen);
    }

    private void OnVideoOutroFinished()
    {
        // The next challenge follows the Index of the one just played, not the number played.
        // Example: with three challenges, Index 1 leads to Challenges[2] and Index 2 ends the
        // game.
        if (CurrentChallenge.Index < GameData.Challenges.Length - 1)
        {
            Debug.Log("Initing challenge : " + GameData.Challenges[CurrentChallenge.Index + 1].ToString());

            InitChallenge(GameData.Challenges[CurrentChallenge.Index + 1]);
        }
        else
        {
            EndGame();
        }
    }

    private void OnIntroductionVideoFinished()
    {
        InitChallenge(GameData.Challenges[0]);
    }

    private void StartChallenge(ChallengeData challenge)
    {
        FindObjectOfType<ScreenManager>().Hide();

        MapViewScreen.Hide();

        CurrentChallenge = challenge;

        // The challenge Id is also the scene name. EndChallenge unloads by the same Id, so
        // CurrentChallenge must stay unchanged in between.
        SceneManager.LoadSceneAsync(CurrentChallenge.Id, LoadSceneMode.Additive);
    }

    public void EndChallenge()
    {
        FindObjectOfType<ScreenManager>().Show();

        SceneManager.UnloadSceneAsync(CurrentChallenge.Id);

        FindObjectOfType<ScreenManager>().ShowScreen(VideoScreen);
        VideoScreen.Play(CurrentChallenge.OutroVideoPath, OnVideoOutroFinished);
    }

    public void QuitGame()
    {
        FindObjectOfType<ScreenManager>().ShowScreen(IndexScreen);
    }
}
