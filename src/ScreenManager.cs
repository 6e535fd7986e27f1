/*
 * Tracks which screen is current. Init activates every child of the screens container, collects
 * the Screen components, subscribes to goto-screen events, hides every screen and marks itself
 * ready; ShowFirstScreen then shows the starting screen. A screen flagged with ForceDebug replaces
 * that starting choice and deactivates the others. Each switch hides the current screen before
 * showing the next.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour
{
    private int CurrentScreenIndex = 0;
    [SerializeField] private GameObject ScreensContainer;
    private Screen[] screens;
    private Screen CurrentScreen;
    private bool ready;

    public void Init()
    {
        InitAllScreens();

        EventManager.instance.AddEventListener(EventType.ON_GOTO_SCREEN, OnGotoScreen);

        // This also hides a forced screen shown during InitAllScreens, until ShowFirstScreen shows
        // it again.
        HideScreens();
        ready = true;
    }

    private void InitAllScreens()
    {
        for (int i = 0, count = ScreensContainer.transform.childCount; i < count; i++)
        {
            // The children are activated first because GetComponentsInChildren below skips
            // inactive objects.
            ScreensContainer.transform.GetChild(i).gameObject.SetActive(true);
        }

        // Searches under this component's own transform in hierarchy order, which ShowFirstScreen
        // relies on.
        screens = GetComponentsInChildren<Screen>();

        foreach (Screen screen in screens)
        {
            if (screen.IsForced())
            {
                ShowForcedScreen();
                // Stops at the first forced screen, since ShowForcedScreen handles all of them.
                return;
            }

            screen.gameObject.SetActive(true);
        }
    }

    public void ShowFirstScreen()
    {
        // The forced screen when one was shown, else the first Screen in hierarchy order. An empty
        // container throws here.
        ShowScreen(CurrentScreen ? CurrentScreen : screens[0]);
    }

    private void ShowForcedScreen()
    {
        for (int i = 0; i < screens.Length; i++)
        {
            Screen screen = screens[i];

            if (screen.IsForced())
            {
                screen.gameObject.SetActive(true);
                // With several forced screens, the last one ends up current.
                ShowScreen(screen);
            }
            else
            {
                screen.gameObject.SetActive(false);
                HideScreen(screen);
            }
        }
    }

    public void ShowScreen(Screen screen)
    {
        HideScreen(CurrentScreen);
        CurrentScreen = screen;
        screen.Show(); 
    }

    public void HideScreen(Screen screen)
    {
        // Skipped while nothing is current; the check is on CurrentScreen, not on the screen
        // passed in.
        if (CurrentScreen)
            screen.Hide();
    }

    public void HideScreens()
    {
        foreach (Screen screen in screens)
        {
            screen.Hide();
        }
    }

    // Actions

    private void OnGotoScreen(object screen)
    {
        HideScreen(CurrentScreen);

        CurrentScreen = (Screen)screen;
        // ShowScreen hides CurrentScreen again, so the target gets Hide and then Show.
        ShowScreen(CurrentScreen);
    }

    public void Show()
    {
        // Needs a Canvas and a GraphicRaycaster on this same GameObject.
        GetComponent<Canvas>().enabled = true;
        GetComponent<GraphicRaycaster>().enabled = true;
    }

    public void Hide()
    {
        GetComponent<Canvas>().enabled = false;
        GetComponent<GraphicRaycaster>().enabled = false;
    }

    public bool IsReady()
    {
        return ready;
    }
}
