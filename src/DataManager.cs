/*
 * Keeps the game data and play sessions in sync between persistent storage and a web server. Start
 * loads the JSON data file from disk or, if it is absent, downloads it, and marks the manager
 * ready once data exists. An update check fetches a version number. When that number is higher
 * than the loaded data's version, it posts a notification whose buttons call UpdateData or
 * CancelUpdateData. A download overwrites the file, reloads it and fires the updated callback.
 * Finished sessions are written one file each to a sessions folder, then uploaded one by one, and
 * each file is deleted once its upload succeeds.
 */
using Prilalia;
using Prilalia.DesignPatterns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class DataManager : Singleton<DataManager>
{
    /// <summary>
    /// The routes below are appended to this base by plain string concatenation, and each route
    /// starts with a slash.
    /// </summary>
    [SerializeField] private string serverUrl = "https://share.studio.example/game/data";
    const string latestVersionRoute = "/latest-data-version.txt";
    const string dataRoute = "/game_data.json";
    const string syncSessionRoute = "/sync-session.php";

    /// <summary>
    /// These start as relative names; InitFilePaths prefixes them with the persistent data path in
    /// Start, so they hold full paths only after that.
    /// </summary>
    string dataFilePath = "/game_data.json";
    string sessionsFolder = "/Sessions";

    /// <summary>
    /// -1 means not known yet; while the online value is -1, no loaded version compares as older.
    /// </summary>
    int onlineDataVersion = -1;
    int currentDataVersion = -1;

    private GameData _data;
    bool ready = false;
    /// <summary>
    /// This is set while an update notification is pending, so CheckForDataUpdate doesn't post a
    /// second one; both notification buttons clear it.
    /// </summary>
    bool availableUpdateNotified = false;

    UnityAction UpdateAvailableCallback;
    UnityAction UpdatedCallback;

    /// <summary>
    /// ready is set only here, so if startup ends without data, a later successful UpdateData still
    /// leaves IsReady false.
    /// </summary>
    IEnumerator Start()
    {
        InitFilePaths();

        // A local file wins: no download happens at startup, even when the server holds a newer
        // version.
        if(!LoadDataFile())
        {
            yield return DownloadData();
        }

        if(_data != null)
        {
            ready = true;
        }
    }

    private void InitFilePaths()
    {
        // Path.Combine with a single argument returns it unchanged, so this is plain
        // concatenation, e.g. persistentDataPath + "/game_data.json".
        dataFilePath = Path.Combine(Application.persistentDataPath + dataFilePath);
        sessionsFolder = Path.Combine(Application.persistentDataPath + sessionsFolder);

        // The folder must exist before UploadSessions and GetUnsyncSessions list it, since
        // DirectoryInfo.GetFiles throws on a missing directory.
        if(!Directory.Exists(sessionsFolder))
        {
            Directory.CreateDirectory(sessionsFolder);
        }
    }

    public void CheckForDataUpdate(bool discreet = true)
    {
        if (!availableUpdateNotified)
        {
            StartCoroutine(CheckForDataUpdateCoroutine(discreet));
        }
    }

    /// <summary>
    /// Example: local version 3 and server 4 give the notification and UpdateAvailableCallback,
    /// while server 3 gives "up to date". If the fetch fails, onlineDataVersion keeps its earlier
    /// value and the comparison uses that.
    /// </summary>
    IEnumerator CheckForDataUpdateCoroutine(bool discreet = true)
    {
        Debug.Log("Checking for data update online...");

        yield return GetLatestVersionNumber();

        if (currentDataVersion < onlineDataVersion)
        {
            Debug.Log("Found New Online version : " + onlineDataVersion);

            NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_AVAILABLE.TEXT"), LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_AVAILABLE.UPDATE_BUTTON_TEXT"), UpdateData, LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_AVAILABLE.LATER_BUTTON_TEXT"), CancelUpdateData);
            availableUpdateNotified = true;

            if(UpdateAvailableCallback != null)
            {
                UpdateAvailableCallback.Invoke();
            }
        }
        else
        {
            Debug.Log("App is already up to date.");

            // No version was ever fetched when the check failed; that failure is already shown.
            if (!discreet && onlineDataVersion >= 0)
            {
                NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_APP_IS_UP_TO_DATE.TEXT"));
            }
        }
    }

    /// <summary>
    /// The result reaches the caller only through onlineDataVersion. A failed request leaves it
    /// untouched and shows a failure notification.
    /// </summary>
    IEnumerator GetLatestVersionNumber()
    {
        using UnityWebRequest www = UnityWebRequest.Get(serverUrl + latestVersionRoute);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error);

            NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_FAIL.TEXT"));
        }
        else
        {
            // The response body must be a plain integer; int.Parse throws on anything else.
            onlineDataVersion = int.Parse(www.downloadHandler.text);
        }
    }

    /// <summary>
    /// The flag is cleared as soon as the download starts, not when it finishes, so a new check can
    /// notify again while the download is running.
    /// </summary>
    public void UpdateData()
    {
        StartCoroutine(DownloadData());
        availableUpdateNotified = false;
    }

    private void CancelUpdateData()
    {
        availableUpdateNotified = false;
    }

    /// <summary>
    /// This is shared by startup and UpdateData. On success the text is saved and then reloaded
    /// with discreet false, so UpdatedCallback fires; if saving throws, the exception ends the
    /// coroutine before the reload.
    /// </summary>
    IEnumerator DownloadData()
    {
        Debug.Log("DownloadData");

        using UnityWebRequest www = UnityWebRequest.Get(serverUrl + dataRoute);
        yield return www.SendWebRequest();

       if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error);

            NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_FAIL.TEXT"));
        }
        else
        {
            SaveDataFile(www.downloadHandler.text);
            LoadDataFile(false);
        }
    }

    /// <summary>
    /// discreet true, as at startup, loads silently; false also invokes UpdatedCallback. It returns
    /// false only when the file is absent, and parse errors are not caught here.
    /// </summary>
    bool LoadDataFile(bool discreet = true)
    {
        Debug.Log("LoadDataFile");

        if(File.Exists(dataFilePath))
        {
            Debug.Log("Loading local data file : " + dataFilePath);

            string jsonString = File.ReadAllText(dataFilePath);
            _data = JsonUtility.FromJson<GameData>(jsonString);

            currentDataVersion = _data.Version;

            if(!discreet && UpdatedCallback != null)
            {
                UpdatedCallback.Invoke();
            }

            return true;
        }
        else
        {
            Debug.Log("Can't find data file : " + dataFilePath);
            return false;
        }
    }

    void SaveDataFile(string data)
    {
        Debug.Log("SaveDataFile");

        try
        {
            // The old file is deleted first because File.OpenWrite doesn't truncate an existing
            // file; a shorter download would otherwise keep trailing bytes of the old JSON.
            if (File.Exists(dataFilePath))
            {
                File.Delete(dataFilePath);
            }

            FileStream fileStream = File.OpenWrite(dataFilePath);
            byte[] newText = System.Text.Encoding.UTF8.GetBytes(data);

            fileStream.Write(newText, 0, newText.Length);
            fileStream.Close();

            NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_SUCCESSFUL.TEXT"));
        }
        catch (System.Exception e)
        {
            NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("DATA.NOTIFICATION_UPDATE_FAIL.TEXT"));
            // Rethrowing after the notification ends the calling coroutine, so LoadDataFile is
            // skipped.
            throw e;
        }
    }

    public void SaveGameSession(GameSessionData session)
    {
        // JsonUtility matches fields by name. The round trip through SimpleSessionData keeps only
        // Challenges (re-read as SessionChallengeData), Team, DeviceId and both dates, so
        // UsedClueCount is dropped.
        string sessionJsonString = JsonUtility.ToJson(session);

        sessionJsonString = JsonUtility.ToJson(JsonUtility.FromJson<SimpleSessionData>(sessionJsonString));

        // The file is named after StartDate, so a later session with the same timestamp replaces
        // the earlier file; the delete-then-write step follows the same rule as SaveDataFile.
        string sessionFilePath = Path.Combine(sessionsFolder, session.StartDate + ".json");

        try
        {
            if (File.Exists(sessionFilePath))
            {
                File.Delete(sessionFilePath);
            }

            FileStream fileStream = File.OpenWrite(sessionFilePath);
            byte[] newText = System.Text.Encoding.UTF8.GetBytes(sessionJsonString);

            fileStream.Write(newText, 0, newText.Length);
            fileStream.Close();

            Debug.Log("Session successfully saved to file : " + sessionFilePath);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error saving session...");
            throw e;
        }
    }

    public void SynchronizeSessions(UnityAction callback = null)
    {
        StartCoroutine(UploadSessions(callback));
    }
    
    /// <summary>
    /// Files go up one at a time, and each request finishes before the next starts. Example: three
    /// files with one failure show one failure notice, leave that file for a later run, and report
    /// a count of 2. With an empty folder no summary appears, but the callback still runs.
    /// </summary>
    IEnumerator UploadSessions(UnityAction callback = null)
    {
        var dir = new DirectoryInfo(sessionsFolder);
        FileInfo[] info = dir.GetFiles("*.json");
        int fileCount = info.Length;
        int syncedCount = 0;

        if (fileCount > 0)
        {
            foreach (FileInfo f in info)
            {
                // f.FullName is already absolute, so Path.Combine returns it unchanged.
                string sessionFilePath = Path.Combine(sessionsFolder, f.FullName);

                using UnityWebRequest www = UnityWebRequest.Put(serverUrl + syncSessionRoute, File.ReadAllText(sessionFilePath));
                www.method = "POST";
                www.SetRequestHeader("Content-Type", "application/json");
                www.SetRequestHeader("Accept", "application/json");
                yield return www.SendWebRequest();

                if (www.result == UnityWebRequest.Result.Success)
                {
                    File.Delete(sessionFilePath);

                    syncedCount += 1;
                }
                else
                {
                    NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("SESSIONS.NOTIFICATION_SYNCHRONIZATION_FAIL.TEXT"));
                }
            }

            NotificationManager.Instance.AddNotification(LocalizationManager.Instance.GetTextForKey("SESSIONS.NOTIFICATION_SYNCHRONIZATION_SUCCESS.TEXT").Replace("{count}", syncedCount.ToString()));
        }

        if(callback != null)
        {
            callback.Invoke();
        }
    }

    /// <summary>
    /// Lists every session file still in the folder, that is, each one not yet uploaded
    /// successfully.
    /// </summary>
    public SimpleSessionData[] GetUnsyncSessions()
    {
        var dir = new DirectoryInfo(sessionsFolder);
        FileInfo[] info = dir.GetFiles("*.json");
        List<SimpleSessionData> result = new List<SimpleSessionData>();

        foreach (FileInfo f in info)
        {
            string sessionFilePath = Path.Combine(sessionsFolder, f.FullName);

            string jsonString = File.ReadAllText(sessionFilePath);

            SimpleSessionData data = JsonUtility.FromJson<SimpleSessionData>(jsonString);
            result.Add(data);
        }

        return result.ToArray();
    }

    public bool IsReady()
    {
        return ready;
    }

    public GameData Data
    {
        get { return _data; }
    }

    public bool UpdateAvailable
    {
        get { return (currentDataVersion < onlineDataVersion); }
    }

    /// <summary>
    /// Removing before adding keeps one registration per delegate, so registering the same method
    /// twice doesn't double the calls.
    /// </summary>
    public void OnDataUpdated(UnityAction callback)
    {
        UpdatedCallback -= callback;
        UpdatedCallback += callback;
    }

    /// <summary>
    /// Same single-registration rule as OnDataUpdated.
    /// </summary>
    public void OnUpdateAvailable(UnityAction callback)
    {
        UpdateAvailableCallback -= callback;
        UpdateAvailableCallback += callback;
    }
}
