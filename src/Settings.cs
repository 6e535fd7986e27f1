/*
 * Fills the settings screen on every Show. It rebuilds one row per unsynchronized session and
 * enables the sync button only when such rows exist. It also appends the app version and data
 * version to their localized labels. The sync and update-search buttons call into the DataManager,
 * and a finished sync rebuilds the session list. Each label is reset with InvalidateText before a
 * suffix is added, so repeated Shows don't stack suffixes.
 */
using Prilalia.DesignPatterns;
using UnityEngine;
using UnityEngine.UI;

public class Settings : Screen
{
    [SerializeField] private LocalizedText unsyncSessionsTitle;
    [SerializeField] private GameObject unsyncSessionsContainer;
    [SerializeField] private GameObject unsyncSessionPrefab;
    [SerializeField] private Button SyncButton;
    
    [SerializeField] private LocalizedText DataVersionText;
    [SerializeField] private LocalizedText AppVersionText;

    [SerializeField] private Button SearchUpdateButton;

    public override void Show()
    {
        base.Show();
        
        InitUnsynchronizedSessions();

        // Removing before adding keeps each button from collecting a duplicate listener on every
        // Show.
        this.SyncButton.onClick.RemoveListener(OnSyncButtonClick);
        this.SyncButton.onClick.AddListener(OnSyncButtonClick);
        this.SearchUpdateButton.onClick.RemoveListener(OnSearchUpdateButtonClick);
        this.SearchUpdateButton.onClick.AddListener(OnSearchUpdateButtonClick);

        AppVersionText.InvalidateText();
        AppVersionText.Text = AppVersionText.Text + " : " + Application.version;

        Singleton<DataManager>.Instance.OnDataUpdated(OnDataUpdated);
        
        // Called directly so the current data version shows at once, not only after an update.
        OnDataUpdated();
    }

    private void InitUnsynchronizedSessions()
    {
        // Rows from the previous Show are removed before new ones are built.
        ClearContainer();
        
        SimpleSessionData[] sessions = Singleton<DataManager>.Instance.GetUnsyncSessions();

        if (sessions.Length > 0)
        {
            foreach (SimpleSessionData session in sessions)
            {
                var sessionObject = Instantiate(unsyncSessionPrefab, unsyncSessionsContainer.transform);
        
                sessionObject.GetComponent<UnsynchronizedSession>().Init(session);
            }
            
            SyncButton.interactable = true;
        }
        else
        {
            SyncButton.interactable = false;
        }
        
        unsyncSessionsTitle.InvalidateText();
        // With three sessions, the title ends in " (3)".
        unsyncSessionsTitle.Text = unsyncSessionsTitle.Text + " (" + sessions.Length  + ")";
    }

    private void OnUpdateAvailable()
    {
    }

    private void OnSearchUpdateButtonClick()
    {
        // Passes false here, where Index passes true.
        Singleton<DataManager>.Instance.CheckForDataUpdate(false);
    }

    private void OnDataUpdated()
    {
        Debug.Log("Settings : OnDataUpdated");
        DataVersionText.InvalidateText();
        DataVersionText.Text = DataVersionText.Text + " : " + Singleton<DataManager>.Instance.Data.Version;
    }

    private void OnSyncButtonClick()
    {
        Singleton<DataManager>.Instance.SynchronizeSessions(OnSessionsSynchronized);
    }

    private void OnSessionsSynchronized()
    {
        // Rebuilds the list and the sync button state after synchronizing.
        InitUnsynchronizedSessions();
    }

    private void ClearContainer()
    {
        foreach (Transform child in unsyncSessionsContainer.transform)
        {
            // Destroy takes effect at the end of the frame.
            Destroy(child.gameObject);
        }
    }
}
