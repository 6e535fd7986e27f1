/*
 * Fills one row of the unsynchronized-session list with the session's start day and team name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnsynchronizedSession : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Date;
    
    [SerializeField] private TextMeshProUGUI TeamName;

    public void Init(SimpleSessionData session)
    {
        // The start date is the UTC day of the Unix seconds, and "/" takes the current culture's
        // date separator.
        this.Date.text = Prilalia.Utils.DateFromTimestamp(session.StartDate).ToString("dd/MM/yyyy");
        this.TeamName.text = session.Team.Name;
    }
}
