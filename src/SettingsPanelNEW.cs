/*
 * Drives a settings screen made of tabs: each TabHolder ties a tab value to a content object and
 * to translation keys for the title and footer, and ChangeTab shows one holder while hiding the
 * rest. PreShow picks the tab from a SettingsPanelParam. ExitButtonPressed decides, based on the
 * Router's last route call, whether to return to the Main tab or to leave the panel. The
 * notifications toggle goes through the network device API before the stored flag and the button
 * change, and other handlers switch language, load the tutorial level or open external pages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingsPanelNEW : UIPanelBase
{
    public TranslationText title;
    public TranslationText footer;



    [System.Serializable]
    public class TabHolder
    {
        public SettingsTab tab;
        public string titleKey;
        public string footerKey;
        public GameObject tabHolder;
    }

    public enum SettingsTab
    {
        Main,
        Credits,
        Legal,
        TOS,
        Privacy,
        Language,
        Help
    }


    [Space]
    public SingleObjectActivateWidget notificationsButtonImages;
    public SingleObjectActivateWidget notificationsButtonTexts;

    /// <summary>
    /// Kept across shows: when PreShow gets no SettingsPanelParam, the panel reopens on whatever
    /// tab was last shown, starting from Main, the enum's first value.
    /// </summary>
    private SettingsTab currentTab;

    [Space]
    public RectTransform creditsWidgetContent;

    [Space]
    public GameObject processingDialog;
    private bool isNotificationWaiting = false;

    public List<TabHolder> tabGroups = new List<TabHolder>();


    /// <summary>
    /// Static, so one value is shared by every instance and survives the panel being hidden; the
    /// Help branch of ExitButtonPressed reads it and leaves it null after acting on it.
    /// </summary>
    public static LevelDataEntry levelInterrupted = null;



    public static void OpenSettings()
    {

    }

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        base.PreShowStaticStuff();



        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
        processingDialog.SetActive(false);
        UpdateNotificationsButton();


        // Any other param keeps currentTab unchanged, and ChangeTab still runs so the holders,
        // title and footer match it.
        if (param is SettingsPanelParam)
        {
            currentTab = ((SettingsPanelParam)param).tab;
        }

        ChangeTab(currentTab);


        yield break;
    }

    public override void PostShow(RouteParams returnValue, object param = null)
    {
        base.PostShow(returnValue, param);

        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }


    void OnEnable()
    {
        StopAllCoroutines();
    }

    public void ExitButtonPressed()
    {
        // From Main, leaving goes to MAIN_MENU when there is no previous route or it was
        // PLAY_PANEL; otherwise the Router steps back one route.
        if (currentTab == SettingsTab.Main)
        {
            if (SingletonBase<Router>.Instance.GetLastRouteCall() == null ||
                SingletonBase<Router>.Instance.GetLastRouteCall().routeId == "PLAY_PANEL")
            {
                SingletonBase<Router>.Instance.StartRoute("MAIN_MENU", null, null);
            }
            else
            {
                GoBackOneRoute();
            }
        }
        else if (currentTab == SettingsTab.Help)
        {
            // With no previous route call there is no route id, so the level or Main path is taken.
            string lastRouteId = SingletonBase<Router>.Instance.GetLastRouteCall() != null ? SingletonBase<Router>.Instance.GetLastRouteCall().routeId : null;

            // Coming from one of these level-related panels, a pending level is dropped and the
            // panel steps back to that panel.
            if (lastRouteId == "DEATH_PANEL_ALTERNATE" || lastRouteId == "LEVEL_INFO" || lastRouteId == "LEVEL_INFO_D" || lastRouteId == "PAUSE_PANEL")
            {
                levelInterrupted = null;
                GoBackOneRoute();
            }
            else
            {
                if (levelInterrupted != null)
                {
                    LevelDataEntry data = levelInterrupted;
                    // The entry is looked up again by world number and index rather than reusing
                    // the stored object, and the static is cleared before routing, so a later exit
                    // does not return to the same level.
                    ParamUILevelInfo param = new ParamUILevelInfo(Data.GetLevelDataEntry(data.worldNumber, data.worldIndex), FromPanel.LevelSelectPanel);
                    levelInterrupted = null;
                    SingletonBase<Router>.Instance.StartRoute("LEVEL_INFO", param);
                }
                else
                {
                    ChangeTab(SettingsTab.Main);
                    // UI input is re-enabled whenever the panel stays open on Main after leaving a
                    // sub-tab.
                    InputManager.uiInputDisabled = false;
                }
            }
        }
        else
        {
            ChangeTab(SettingsTab.Main);

            InputManager.uiInputDisabled = false;
        }
    }

    private void UpdateNotificationsButton()
    {
        bool notificationsEnabled = SingletonBase<AppStateManager>.Instance.GetUser().device.notificationsEnabled;
        notificationsButtonImages.ActivateOption(notificationsEnabled);
        notificationsButtonTexts.ActivateOption(notificationsEnabled);
    }

    public void EnableNotificationsPressed()
    {

        ///activate the processign icon
        processingDialog.SetActive(true);

        InputManager.escapeDisabled = true;
        // The requested value is the opposite of the stored flag, so each press asks the server to
        // toggle it; the stored flag and the button then follow the device the server returns, not
        // the requested value.
        SingletonBase<ZenririoNetworkManager>.Instance.apiDevice.PutDeviceNotifications(
            (device, success) =>
            {
                if (success)
                {
                    if (device != null)
                    {
                        Debug.Log("Got device notifications:" + device.notificationsEnabled);

                        SingletonBase<AppStateManager>.Instance.GetUser().device.notificationsEnabled = device.notificationsEnabled;
                        SingletonBase<AppStateManager>.Instance.SaveAppState();
                        UpdateNotificationsButton();

                        Debug.Log("New Appstate device - notifications:" + device.notificationsEnabled);
                    }
                    else
                    {
                        Debug.LogError("Got an empty device.");
                    }
                }
                else // failed to put device
                {
                    Debug.LogError("ERROR putting device notifications.");
                }

                // Reached on success and failure alike, so the processing dialog and the escape
                // lock set before the request are undone once the callback fires.
                processingDialog.SetActive(false);
                InputManager.escapeDisabled = false;
            },
            !SingletonBase<AppStateManager>.Instance.GetUser().device.notificationsEnabled
        );
        try
        {

        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Int overload for UI event binding; the cast does no range check, and a value without a
    /// matching TabHolder is still passed on to the enum overload.
    /// </summary>
    [EnumAction(typeof(SettingsTab))]
    public void ChangeTab(int argument)
    {
        SettingsTab tab = (SettingsTab)argument;
        ChangeTab(tab);
    }

    public void ChangeTab(SettingsTab tab)
    {
        // Every holder is visited: the matching one is shown and all others are hidden. If none
        // matches, all holders end up hidden while currentTab, title and footer stay as they were;
        // if several match, all are shown and the last one's keys win.
        foreach (TabHolder tabHolder in tabGroups)
        {
            if (tabHolder.tab == tab)
            {
                currentTab = tab;

                title.SetTranslationKey(tabHolder.titleKey);
                footer.SetTranslationKey(tabHolder.footerKey);



                tabHolder.tabHolder.SetActive(true);

                if (tab == SettingsTab.Credits)
                {

                    // Resets the credits scroll content to its top each time the Credits tab
                    // opens.
                    creditsWidgetContent.anchoredPosition = Vector2.zero;
                }
            }else
            {
                tabHolder.tabHolder.SetActive(false);
            }
        }

    }

    public void OnENPressed()
    {
        Language.SetLanguage("EN");
    }

    public void OnHRPressed()
    {
        Language.SetLanguage("HR");
    }

    public void TutorialPressed()
    {
        LevelDataEntry data = Data.GetLevelDataEntry("0_tutorial");
        SingletonBase<LoadManager>.Instance.LoadSpecificLevel(data.worldNumber, data.worldIndex, PlayMode.Solo, false, true);
    }

    public void OnEvveTra()
    {
        Application.OpenURL("https://evvetra.example/");
    }

    public void OnFeedback()
    {

        string email = "info@evvetra.example";
        // Opens the device's mail client through a mailto link rather than a web page.
        Application.OpenURL("mailto:" + email);
    }

    public void OnSyravio()
    {
        Application.OpenURL("https://syravio.example/");
    }

    public void OnEGG()
    {
        Application.OpenURL("http://publisher.example/");
    }

    public void OnPrivacyPolicy()
    {
        Application.OpenURL("https://evvetra.example/privacypolicy.html");
    }

    public void OnToS()
    {
        Application.OpenURL("https://evvetra.example/tos.html");
    }

    public void OnZenviRa()
    {
        Application.OpenURL("http://www.zenvira.example/");
    }

    public void OnPelrara()
    {
        Application.OpenURL("http://www.pelrara.example/");
    }

    public void OnTelrotec()
    {
        Application.OpenURL("http://telrotecproduction.example/en/en/");
    }

    private void Update()
    {
        // Escape behaves exactly like the exit button, gated by CanProcessEscape.
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            ExitButtonPressed();
        }
    }
}
