using UnityEngine;

public class StartGame : Screen
{
    [SerializeField] private LocalizedText WelcomeText;

    public override void Show()
    {
        base.Show();

        // Needs a current session. InvalidateText restores the localized base text first, so the
        // {team_name} placeholder is there to be replaced with this team's name.
        WelcomeText.InvalidateText();
        WelcomeText.Text = WelcomeText.Text.Replace("{team_name}", FindObjectOfType<GameManager>().CurrentSession.TeamData.Name);
    }

    public void InitGame()
    {
        FindObjectOfType<GameManager>().StartGame();
    }
}
