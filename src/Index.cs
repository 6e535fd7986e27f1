/*
 * Sets the French locale, then asks the DataManager to check for a data update and to synchronize
 * sessions without a callback whenever this screen shows.
 */
using Prilalia.DesignPatterns;

public class Index : Screen
{
    public override void Show()
    {
        base.Show();

        Singleton<LocalizationManager>.Instance.SetCurrentLocale("FR");

        Singleton<DataManager>.Instance.CheckForDataUpdate(true);
        
        Singleton<DataManager>.Instance.SynchronizeSessions(null);
    }
}
