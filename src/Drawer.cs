/*
 * A singleton debug overlay that keeps named elements: text variables, action buttons, lists, and
 * in-scene vectors and circles. Each Register method builds an element from caller-supplied
 * getters and passes it, with the prefab to clone, to RegisterElement. RegisterElement puts UI
 * elements under listContent and scene elements under sceneElementsContainer. Every frame, Update
 * calls each element's Update, which pulls new values from its getters; Tab slides the panel in or
 * out. Registering an existing name destroys the old visual and puts the new element in its place.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DebugDrawer : SingletonBase<DebugDrawer>
{
    public RectTransform content;
    public GameObject listContent;
    public GameObject simpleElement;
    public GameObject actionElement;
    public GameObject listElement;
    public GameObject sceneElementsContainer;
    public GameObject sceneElementCircle;
    public GameObject sceneElementVector;

    /// <summary>
    /// dict and elements hold the same objects: dict for lookup by name, elements for update order.
    /// Every change must update both.
    /// </summary>
    private Dictionary<string, IDebugDrawerElement> dict;
    private List<IDebugDrawerElement> elements;

    /// <summary>
    /// Starts hidden, so the first toggle slides content to anchored x 0.
    /// </summary>
    private bool isHidden = true;

    public void OnDrawerButton()
    {
        isHidden = !isHidden;
        if (isHidden)
        {
            // Hidden means anchored x 300 and shown means 0, each reached with a 0.4 s tween.
            content.DOAnchorPosX(300, .4f);
        }
        else
        {
            content.DOAnchorPosX(0, .4f);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Init runs only when the base flag is false; otherwise dict and elements stay null.
        if (willBeDestroyedImmedately)
            return;
        
        Init();
    }

    private void Init()
    {
        dict = new Dictionary<string, IDebugDrawerElement>();
        elements = new List<IDebugDrawerElement>();
    }

    public void UnregisterElement(string name)
    {
        // Unknown names are ignored. The visual is destroyed before the entry is removed from both
        // collections.
        if (dict.ContainsKey(name))
        {
            dict[name].Destroy();
            elements.Remove(dict[name]);
            dict.Remove(name);
        }
    }

    private void RegisterElement(string name, IDebugDrawerElement el, GameObject goElement)
    {
        // The old entry is found by reference, and the new one is stored at the same index, so
        // update order does not change; [a,b,c] with b registered again becomes [a,b',c].
        if (dict.ContainsKey(name))
        {
            dict[name].Destroy();
            int index = elements.FindIndex((e) => e == dict[name]);
            dict[name] = el;
            elements[index] = dict[name];
        }
        else
        {
            dict.Add(name, el);
            elements.Add(dict[name]);
        }

        // Create is called right after storing, so every registered element builds its object at
        // once.
        if (el.isUI())
        {
            dict[name].Create(goElement, listContent);
        }
        else
        {
            dict[name].Create(goElement, sceneElementsContainer);
        }
    }

    public void RegisterList<T>(string name, List<T> list, Func<T, string> getter)
    {
        // simpleElement is the prefab for each row, and listElement is the prefab for the
        // container built in Create.
        DrawerListElement<T> el = new DrawerListElement<T>(name, simpleElement, list, getter);
        RegisterElement(name, el, listElement);
    }
    
    public void UnregisterList(string name)
    {
        UnregisterElement(name);
    }
    
    public void RegisterVariable(string name, Func<string> getter)
    {
        DrawerSimpleElement el = new DrawerSimpleElement(name, getter);
        RegisterElement(name, el, simpleElement);
    }
    
    public void UnregisterVariable(string name)
    {
        UnregisterElement(name);
    }

    /// <summary>
    /// The action runs on a button click and also when the key is released; the key defaults to
    /// Alpha1.
    /// </summary>
    public void RegisterAction(string name, Action action, KeyCode key = KeyCode.Alpha1)
    {
        DrawerActionElement el = new DrawerActionElement(name, action, key);
        RegisterElement(name, el, actionElement);
    }
    
    public void UnregisterAction(string name)
    {
        UnregisterElement(name);
    }

    public void RegisterDrawVector(string name, Func<Vector2> positionGetter, Func<Vector2> vectorGetter, Color color, float scale = 1)
    {
        DrawerVectorElement el = new DrawerVectorElement(name, positionGetter, vectorGetter, color, scale);
        RegisterElement(name, el, sceneElementVector);
    }
    
    public void RegisterDrawCircle(string name, Func<Vector2> positionGetter, Func<Vector2> radiusGetter, Color color)
    {
        DrawerCircleElement el = new DrawerCircleElement(name, positionGetter, radiusGetter, color);
        RegisterElement(name, el, sceneElementCircle);
    }

    /// <summary>
    /// Destroys every visual through elements, because dict is already empty at that point.
    /// </summary>
    public void ClearAll()
    {
        dict.Clear();
        foreach (IDebugDrawerElement el in elements) {
            el.Destroy();
        }
        elements.Clear();
    }

    /// <summary>
    /// The getters are called every frame for as long as the element stays registered, so they must
    /// stay valid until it is unregistered.
    /// </summary>
    private void Update()
    {
        foreach (var el in elements)
        {
            el.Update();
        }

        if (Input.GetKeyUp(KeyCode.Tab))
        {
            OnDrawerButton();
        }
    }
}

/// <summary>
/// Shows "name: value" in one Text and refreshes it each frame from the getter.
/// </summary>
class DrawerSimpleElement : IDebugDrawerElement
{
    public string name;

    public Func<string> getter;

    public Text text;
    
    public DrawerSimpleElement(string inName, Func<string> inGetter)
    {
        name = inName;
        getter = inGetter;
    }

    public bool isUI()
    {
        return true;
    }

    public void Create(GameObject go, GameObject parent)
    {
        // The null check keeps repeated Create calls from cloning a second object.
        if (text == null)
        {
            var el = Object.Instantiate(go, Vector3.zero, Quaternion.identity, parent.transform);
            el.transform.localScale = Vector3.one;
            el.SetActive(true);

            text = el.GetComponent<Text>();
        }
    }

    public void Update()
    {
        if (text != null)
        {
            text.text = $"{this.name}: {getter()}";
        }
    }

    public void Destroy()
    {
        if (text != null)
        {
            Object.Destroy(text.gameObject);
            // Setting text to null lets a later Create build the object again.
            text = null;
        }
    }
}

/// <summary>
/// A scene element whose color and scale are set once at creation, and whose position and vector
/// are refreshed every frame.
/// </summary>
class DrawerVectorElement : IDebugDrawerElement
{
    public string name;
    public Func<Vector2> positionGetter;
    public Func<Vector2> vectorGetter;
    public DebugDrawerVector vector;

    public Color color;
    public float scale;

    public DrawerVectorElement(string inName, Func<Vector2> inPositionGetter, Func<Vector2> inVectorGetter,
        Color inColor, float inScale = 1)
    {
        name = inName;
        positionGetter = inPositionGetter;
        vectorGetter = inVectorGetter;
        color = inColor;
        scale = inScale;
    }

    public bool isUI()
    {
        return false;
    }

    public void Create(GameObject go, GameObject parent)
    {
        if (vector == null)
        {
            var el = Object.Instantiate(go, Vector3.zero, Quaternion.identity, parent.transform);
            el.transform.localScale = Vector3.one;
            el.SetActive(true);

            vector = el.GetComponent<DebugDrawerVector>();
            vector.SetColor(color);
            vector.SetScale(scale);
        }
    }

    public void Update()
    {
        if (vector != null)
        {
            vector.SetPosition(positionGetter());
            vector.SetVector(vectorGetter());
        }
    }

    public void Destroy()
    {
        if (vector != null)
        {
            Object.Destroy(vector.gameObject);
            vector = null;
        }
    }
}

/// <summary>
/// A scene element whose color is set at creation; its position and the Vector2 from radiusGetter
/// are passed to the circle every frame.
/// </summary>
class DrawerCircleElement : IDebugDrawerElement
{
    public string name;
    public Func<Vector2> positionGetter;
    public Func<Vector2> radiusGetter;
    public DebugDrawerCircle circle;

    public Color color;

    public DrawerCircleElement(string inName, Func<Vector2> inPositionGetter, Func<Vector2> inRadiusGetter,
        Color inColor)
    {
        name = inName;
        positionGetter = inPositionGetter;
        radiusGetter = inRadiusGetter;
        color = inColor;
    }

    public bool isUI()
    {
        return false;
    }

    public void Create(GameObject go, GameObject parent)
    {
        if (circle == null)
        {
            var el = Object.Instantiate(go, Vector3.zero, Quaternion.identity, parent.transform);
            el.transform.localScale = Vector3.one;
            el.SetActive(true);

            circle = el.GetComponent<DebugDrawerCircle>();
            circle.SetColor(color);
        }
    }

    public void Update()
    {
        if (circle != null)
        {
            circle.SetPosition(positionGetter());
            circle.SetCircle(radiusGetter());
        }
    }

    public void Destroy()
    {
        if (circle != null)
        {
            Object.Destroy(circle.gameObject);
            circle = null;
        }
    }
}

/// <summary>
/// A button labelled "name (key)". The key is checked every frame on its own, apart from the
/// button.
/// </summary>
class DrawerActionElement : IDebugDrawerElement
{
    public string name;

    public Action action;

    public Button button;

    public KeyCode key;

    public DrawerActionElement(string inName, Action inAction, KeyCode inKey)
    {
        name = inName;
        action = inAction;
        key = inKey;
    }

    public bool isUI()
    {
        return true;
    }

    public void Create(GameObject go, GameObject parent)
    {
        if (button == null)
        {
            var el = Object.Instantiate(go, Vector3.zero, Quaternion.identity, parent.transform);
            el.transform.localScale = Vector3.one;
            el.SetActive(true);

            button = el.GetComponent<Button>();
            button.GetComponentInChildren<Text>().text = $"{this.name} ({key})";
            // The delegate reads this.action when the button is clicked.
            button.onClick.AddListener(delegate { this.action(); });
        }
    }

    public void Update()
    {
        if (Input.GetKeyUp(key))
        {
            action();
        }
    }

    public void Destroy()
    {
        if (button != null)
        {
            Object.Destroy(button.gameObject);
            button = null;
        }
    }
}

/// <summary>
/// A container with a "name (count):" header and one Text row per list item. Rows are added or
/// removed each frame to match the list size: growing from 2 to 3 items adds one row, and shrinking
/// to 1 destroys rows 1 and 2.
/// </summary>
class DrawerListElement<T> : IDebugDrawerElement
{
    public String name;

    public List<T> list;

    public Func<T, string> getter;

    public GameObject element;

    public Text header;
    public GameObject listElement;
    public GameObject content;
    public List<Text> texts;

    public DrawerListElement(string inName, GameObject inListElement, List<T> inList, Func<T, string> inGetter)
    {
        list = inList;
        listElement = inListElement;
        name = inName;
        getter = inGetter;
        texts = new List<Text>();
    }

    public bool isUI()
    {
        return true;
    }

    public void Create(GameObject go, GameObject parent)
    {
        if (element == null)
        {
            var el = Object.Instantiate(go, Vector3.zero, Quaternion.identity, parent.transform);
            el.transform.localScale = Vector3.one;
            el.SetActive(true);

            this.element = el;
            this.header = this.element.GetComponentInChildren<Text>();
            // The container prefab needs a child named "Content"; Find returns null otherwise, and
            // reading gameObject then throws.
            this.content = this.element.transform.Find("Content").gameObject;
        }
    }

    private void AddTextNode()
    {
        var el = Object.Instantiate(listElement, Vector3.zero, Quaternion.identity, this.content.transform);
        el.transform.localScale = Vector3.one;
        el.SetActive(true);
        this.texts.Add(el.GetComponent<Text>());
    }

    private void CleanTextNodes(int indexFrom)
    {
        for (int i = indexFrom; i < this.texts.Count; i++)
        {
            // Unity's bool conversion of the Text also skips rows whose objects were already
            // destroyed.
            if (this.texts[i] && this.texts[i].gameObject != null)
            {
                Object.Destroy(this.texts[i].gameObject);
            }
        }

        // Drops the destroyed entries, so texts.Count matches list.Count again.
        this.texts.RemoveRange(indexFrom, this.texts.Count - indexFrom);
    }

    public void Update()
    {
        if (element != null && list != null)
        {
            this.header.text = $"{name} ({list.Count}):";
            int i = 0;
            for (i = 0; i < list.Count; i++)
            {
                // True when row i does not exist yet; i goes up by one, so one row is added at a
                // time.
                if (texts.Count - 1 < i)
                    this.AddTextNode();
                this.texts[i].text = $"{i}: {getter(list[i])}";
            }

            if (this.texts.Count > i)
                this.CleanTextNodes(i);
        }
    }

    public void Destroy()
    {
        if (element != null)
        {
            // Destroying the container also destroys its row children.
            Object.Destroy(element.gameObject);
            element = null;
        }
    }
}
