/*
 * Validates the new-game form as its fields change. Each input listener writes a pass or fail flag
 * into a dictionary, and the create button is enabled only while every flag is true. CreateGame
 * rechecks the flags, builds a Team from the name, player count and chosen locale, hands it to the
 * GameManager and then switches the current locale. An invalid form raises a notification instead.
 */
using System.Collections.Generic;
using Prilalia.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text.RegularExpressions;

public class NewGame : Screen
{
    [SerializeField] private Button CreateGameButton;
    [SerializeField] private InputField TeamNameInput;
    [SerializeField] private InputField PlayersCountInput;
    [SerializeField] private Dropdown LocaleDropdown;

    /// <summary>
    /// Holds one flag per field. IsFormValid is true only when every entry is true, and also when
    /// the dictionary is empty.
    /// </summary>
    private Dictionary<string, bool> validations = new Dictionary<string, bool>();

    private Team team;

    protected override void Start()
    {
        InitLocaleDropdown();
        
        this.TeamNameInput.onValueChanged.AddListener((string data) => ValidateTeamName(data));
        this.PlayersCountInput.onValueChanged.AddListener((string data) => ValidatePlayersCount(data));
        
        // Both flags start false, so the button stays disabled until the initial validation below
        // runs.
        validations.Add("name", false);
        validations.Add("playerscount", false);

        // Invoking the listeners with the current texts validates any prefilled values once at
        // startup.
        this.TeamNameInput.onValueChanged.Invoke(TeamNameInput.text);
        this.PlayersCountInput.onValueChanged.Invoke(PlayersCountInput.text);
        
        OnFormModified();
    }

    private void InitLocaleDropdown()
    {
        this.LocaleDropdown.ClearOptions();
        // The option text is used as the locale code in CreateGame.
        this.LocaleDropdown.AddOptions(new List<string>() { "FR", "EN" });
    }

    private void ValidateTeamName(string name)
    {
        // Needs at least five characters: "Alpha" passes and "Team" fails.
        validations["name"] = name.Length > 4;
        OnFormModified();
    }

    private void ValidatePlayersCount(string playersCount)
    {
        // One or more ASCII digits that fit an int: "0" and "12" pass, while "-1", "2 ", an empty
        // string and "99999999999" fail.
        validations["playerscount"] = Regex.IsMatch(playersCount, "^[0-9]+$") && int.TryParse(playersCount, out _);
        OnFormModified();
    }

    /**
     * Evaluates the validity of the form
     */
    private void OnFormModified()
    {
        CreateGameButton.interactable = IsFormValid();
    }

    private bool IsFormValid()
    {
        foreach (KeyValuePair<string, bool> item in validations)
        {
            if (!item.Value)
            {
                return false;
            }
        }

        return true;
    }

    /**
     * Function called to create a new game. This function is almost called on the button press.
     */
    public void CreateGame()
    {
        if (IsFormValid())
        {
            string locale = this.LocaleDropdown.options[this.LocaleDropdown.value].text;
            // The player-count check makes this parse succeed whenever the form is valid.
            team = new Team(this.TeamNameInput.text, int.Parse(this.PlayersCountInput.text), locale);
            
            FindObjectOfType<GameManager>().InitNewGame(this.team);

            Singleton<LocalizationManager>.Instance.SetCurrentLocale(locale);
        }
        else
        {
            Singleton<NotificationManager>.Instance.AddNotification("Fom is invalid, please check all fields", null);
        }
    }
}
