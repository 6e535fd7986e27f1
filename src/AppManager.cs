/*
 * Waits until the localization and data managers are ready, then adds the Main scene on top of the
 * current one and initialises DOTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Prilalia.DesignPatterns;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class AppManager : MonoBehaviour
{
    IEnumerator Start()
    {
        // Waits one frame per pass while neither manager is ready; as soon as either one reports
        // ready, the scene load goes ahead.
        while(!Singleton<LocalizationManager>.Instance.IsReady() && !Singleton<DataManager>.Instance.IsReady())
        {
            yield return null;
        }

        SceneManager.LoadScene("Main", LoadSceneMode.Additive);

        DOTween.Init();
        DOTween.Init(recycleAllByDefault: true, useSafeMode: true, logBehaviour: LogBehaviour.Default);
    }
}
