using UnityEngine;

public class StartGame : Screen
{
    [SerializeField] private LocalizedText WelcomeText;

    public override void Show()
    {
        base.Show();

        // Needs a current session. The {team_name} placeholder is replaced with the team name.
        WelcomeText.Text = WelcomeText.Text.Replace("{team_name}", FindObjectOfType<GameManager>().CurrentSession.TeamData.Name);
    }

    public void InitGame()
    {
        FindObjectOfType<GameManager>().StartGame();
    }
}
