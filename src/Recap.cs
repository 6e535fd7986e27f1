/*
 * Fills the recap screen from a GameSessionData: the total time in hours and minutes, the
 * used-clue count, and a star rating whose setter redraws the stars.
 */
using TMPro;
using UnityEngine;

public class Recap : Screen
{
    [SerializeField] private TextMeshProUGUI SessionTimeText;
    [SerializeField] private TextMeshProUGUI UsedCluesCount;
    [SerializeField] private StarsRating LevelRating;

    public void SetSessionValues(GameSessionData session)
    {
        // Shows hours and minutes, so 1 h 5 min 40 s reads "1:05".
        SessionTimeText.text = session.GetTotalElapsedTime().ToString("h\\:mm");
        UsedCluesCount.text = session.UsedClueCount.ToString();
        LevelRating.Rate = session.GetLevelRating();
    }
}
