/*
 * Central UI hub for the scene. It holds the list of panel entries, instantiates the panels
 * belonging to a tag under the canvas from prefab holders, and destroys panels whose tag is not
 * the active one or AlwaysLoaded. After each load it orders siblings and canvas sorting orders. It
 * also provides a static event bus: components register through AddUIListener, which waits until
 * the UIRoot exists, and SendUIEvent broadcasts to all of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRoot : SceneSingletonBase<UIRoot>
{
    public Canvas myCanvas;
    public Transform panelsParent;
    [HideInInspector] public List<UIPanelEntry> panels;
    [HideInInspector] public List<UIPanelTagEntry> tagPanelHolders;
    public string tagPanelHoldersBundleName = "panelholders.unity3d";
    public GameObject UIHolder;


    /// <summary>
    /// Private event; other classes reach it only through the static AddUIListener and
    /// RemoveUIListener and the SendUIEvent method.
    /// </summary>
    private event System.EventHandler<UIEvent> UIEvents;

    private GameObject fpsPanel;
    private UIPanelTags lastTagLoaded = UIPanelTags.None;
    /// <summary>
    /// The canvas's own sorting order, captured in Awake; OrderPanels offsets each panel's order
    /// from it.
    /// </summary>
    private int baseLayerOrder;

    protected override void Awake()
    {
        base.Awake();
        // Read after base.Awake so the singleton is registered before other code can use it.
        baseLayerOrder = myCanvas.sortingOrder;
    }

    private void Start()
    {

    }

    public void OnEnable()
    {
        AddUIListener(UIEventsListener);
    }

    public void OnDisable()
    {
        RemoveUIListener(UIEventsListener);
    }

    private void DuplicateLevelInfo(GameObject levelInfoPanel)
    {
        // Turning the panel on and off once lets its components initialise before it is cloned,
        // and leaves it inactive.
        levelInfoPanel.SetActive(true);
        levelInfoPanel.SetActive(false);

        GameObject panelDuplicate = Instantiate(levelInfoPanel, panelsParent);
        panelDuplicate.name = "LevelInfoPanelDuplicate";
        // The clone gets its own route id so it can be routed to separately from the original.
        panelDuplicate.GetComponent<Route>().id = "LEVEL_INFO_D";
        // The clone sorts at 30 or above: an original order of 12 becomes 30, while 45 stays 45.
        panelDuplicate.GetComponent<Canvas>().sortingOrder = Mathf.Max(30, levelInfoPanel.GetComponent<Canvas>().sortingOrder);
        panelDuplicate.GetComponent<Canvas>().overrideSorting = true;

        panelDuplicate.SetActive(true);
        panelDuplicate.SetActive(false);
    }

    /// <summary>
    /// Handles canvas render-mode switches and toggles the FPS panel, if one was found.
    /// RefreshCanvasSorting is accepted here but does nothing.
    /// </summary>
    void UIEventsListener(object sender, UIEvent e)
    {
        if (e.eventType == UIEvent.Type.SetCanvasModeOverlay)
        {
            myCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
        else if (e.eventType == UIEvent.Type.SetCanvasModeScreenSpace)
        {
            myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        }
        else if (e.eventType == UIEvent.Type.ShowFps)
        {
            if (fpsPanel != null)
            {
                fpsPanel.SetActive(!fpsPanel.activeSelf);
            }
        }
        else if (e.eventType == UIEvent.Type.RefreshCanvasSorting)
        {
        }
    }

    private void Update()
    {
        // Reassigns Camera.main whenever the camera reference is lost, such as after a scene
        // change.
        if (myCanvas.worldCamera == null)
        {
            myCanvas.worldCamera = Camera.main;
        }
    }

    public Canvas GetCanvas()
    {
        return myCanvas;
    }

    public Rect GetCanvasRect()
    {
        return ((RectTransform)GetCanvas().transform).rect;
    }

    public float GetCanvasHeight()
    {
        return ((RectTransform)GetCanvas().transform).rect.height;
    }

    public float GetCanvasWidth()
    {
        return ((RectTransform)GetCanvas().transform).rect.width;
    }

    public void SendUIEvent(UIEvent e)
    {
        // Events are delivered synchronously to every listener, in the order they registered.
        if (UIEvents != null) UIEvents(this, e);
    }

    public static void AddUIListener(System.EventHandler<UIEvent> listener)
    {
        UIRoot ui = SceneSingletonBase<UIRoot>.Instance;
        if (ui == null)
        {
            // Before the UIRoot exists, registration is deferred to a coroutine on InitManager,
            // which must already exist.
            SingletonBase<InitManager>.Instance.StartCoroutine(AddListener(listener));
            return;
        }

        ui.UIEvents += listener;
    }

    static IEnumerator AddListener(System.EventHandler<UIEvent> listener)
    {
        yield return new WaitUntil(() => SceneSingletonBase<UIRoot>.Instance != null);

        SceneSingletonBase<UIRoot>.Instance.UIEvents += listener;
    }

    public static void RemoveUIListener(System.EventHandler<UIEvent> listener)
    {
        UIRoot ui = SceneSingletonBase<UIRoot>.Instance;
        if (ui == null)
        {
            // With no UIRoot there is nothing to detach from, so the call returns quietly.
            return;
        }

        ui.UIEvents -= listener;
    }

    /// <summary>
    /// Post-instantiation hooks: a panel containing RabbitFps (including inactive children) becomes
    /// the hidden FPS panel; a LevelInfoPanelNew panel is duplicated.
    /// </summary>
    private void InstatiatedPanelCheck(GameObject go)
    {
        if (go.GetComponentInChildren<RabbitFps>(true) != null)
        {
            fpsPanel = go;
            fpsPanel.SetActive(false);
        }
        else
        if(go.GetComponent<LevelInfoPanelNew>() != null)
        {
            DuplicateLevelInfo(go);
        }
    }

    public UIPanelTags GetLastTagLoaded()
    {
        return lastTagLoaded;
    }

    public UIPanelEntry FindEntry(string routeID)
    {
        // Linear search that returns the first entry with a matching route id, or logs an error
        // and returns null.
        foreach(var panel in panels)
        {
            if(panel.routeID == routeID)
            {
                Debug.Log("Found entry:" + panel + " with tag:" + panel.tag);
                return panel;
            }
        }

        Debug.LogError("UI panel entry not found for routeid:" + routeID);

        return null;
    }


    public void DestroyNonAlwaysPanels()
    {
        foreach (var panel in panels)
        {
            if(panel.tag != UIPanelTags.AlwaysLoaded && panel.instantiatedPanel != null)
            {
                Destroy(panel.instantiatedPanel);
                panel.instantiatedPanel = null;
            }
        }

        foreach (var panelHolder in tagPanelHolders)
        {
            if (panelHolder.tag != UIPanelTags.AlwaysLoaded && panelHolder.tagPanelsHolder != null)
            {
                // Only the cached holder reference is dropped; the holder object itself is not
                // destroyed here.
                panelHolder.tagPanelsHolder = null;
            }
        }

        // Resetting to None means the next InstantiatePanelsWithTag call reloads from scratch.
        lastTagLoaded = UIPanelTags.None;
    }

    public GameObject GetPanelFromTagHolder(UIPanelTags tag, string name)
    {
        // Requires a holder entry for the tag and a panel with the given name in it; the matching
        // results are used directly.
        UIPanelTagEntry panelTagEntry = tagPanelHolders.FirstOrDefault(t => t.tag == tag);

        GameObject panelHolderObject = panelTagEntry.GetPanelHolder(tagPanelHoldersBundleName);
        var list = panelHolderObject.GetComponent<UIHolder>().panels;

        GameObject panel = list.FirstOrDefault(p =>
        {
            return p.panelName == name;
        }).panel;


        return panel;
    }

    public void InstantiatePanelsWithTag(UIPanelTags tag)
    {
        // Panels with another tag that are not AlwaysLoaded are destroyed. Panels already
        // instantiated are kept as they are, and missing ones are created under the canvas.
        foreach (var panel in panels)
        {
            if (panel.tag != tag && panel.tag != UIPanelTags.AlwaysLoaded)
            {
                if (panel.instantiatedPanel != null)
                {
                    Destroy(panel.instantiatedPanel);
                    panel.instantiatedPanel = null;
                }
                continue;
            }

            if (panel.instantiatedPanel != null)
            {
                continue;
            }

            GameObject panelObject = GetPanelFromTagHolder(panel.tag, panel.objectName);

            panel.instantiatedPanel = Instantiate(panelObject, myCanvas.transform);

            // If the prefab is stored inactive, the instance is activated so it initialises.
            if (!panelObject.activeSelf)
            {
                panel.instantiatedPanel.SetActive(true);
            }

            //HANDLING SPECIAL CASES
            InstatiatedPanelCheck(panel.instantiatedPanel);
        }

        lastTagLoaded = tag;
        OrderPanels();
        Debug.Log("Instantiated panels with tag:" + tag);
    }

    public void InstantiateAllPanels()
    {
        // Each pass destroys panels whose tags differ from that pass's tag, so after the loop only
        // the panels for the last enum value and the AlwaysLoaded panels remain.
        foreach (UIPanelTags item in System.Enum.GetValues(typeof(UIPanelTags)))
        {
            InstantiatePanelsWithTag(item);
        }
    }

    private void OrderPanels()
    {
        foreach (var panel in panels)
        {
            if(panel.instantiatedPanel != null)
            {
                // The sibling index comes from the entry's index, so hierarchy order follows the
                // panels list configuration.
                panel.instantiatedPanel.transform.SetSiblingIndex(panel.index);

                Canvas myCanvas = panel.instantiatedPanel.GetComponent<Canvas>();

                if(myCanvas != null)
                {
                    // These overlays keep their own canvas sorting and are left untouched.
                    if(panel.instantiatedPanel.GetComponent<ExperienceOverlay>() != null
                        || panel.instantiatedPanel.GetComponent<LootboxOverlay>() != null
                        || panel.instantiatedPanel.GetComponent<AchievementOverlay>() != null
                        || panel.instantiatedPanel.GetComponent<FakeAdOverlay>() != null)
                    {
                        continue;
                    }

                    myCanvas.overrideSorting = true;

                    // For example, with a base order of 0, the panel at index 5 sorts at 5.
                    myCanvas.sortingOrder = baseLayerOrder + panel.index;
                }
            }
        }

        // Broadcast so other canvases, such as UITransitionCanvas, can re-raise their sorting
        // after the reorder.
        SendUIEvent(new UIEvent(UIEvent.Type.RefreshCanvasSorting));
    }
}
