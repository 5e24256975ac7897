// ReSharper disable (RedundantNameQualifier)

public static class DataStructures
{
    public static SettingsDataController settingsController;
    public static MainMenuDataController mainMenuController;

    private static bool initialized = false;

    public static void Init()
    {
        // The guard turns repeated calls into no-ops, so each controller is created and
        // initialized once, settings before main menu.
        if (!initialized)
        {
            initialized = true;
            settingsController = new SettingsDataController();
            settingsController.Init();
			mainMenuController = new MainMenuDataController();
			mainMenuController.Init();
        }
    }


}
