/*
 * Joins a UI panel and its animation component into a route named by id, which registers itself
 * with RouterLists in Awake or InitAndRegister. Show and Hide run the optional coroutine steps of
 * the panel and the animation in a fixed order on the Router singleton. Any step can set interrupt
 * on the shared RouteParams to skip the steps after it. Focus changes go to the animation first,
 * then the panel.
 */
using UnityEngine;
using System.Collections;

public class RouteParams{
    /// <summary>
    /// Checked after each Show or Hide step; true ends the sequence early.
    /// </summary>
    public bool interrupt;
    public RouteCall newRoute;
    public PanelAnimationParam showParam;
    public PanelAnimationParam hideParam;
}

public class Route : MonoBehaviour {
    public string id;
    private IUIPanel myPanel;
    public GameObject myPanelAnimationObject;
    [HideInInspector]
    public IUIPanelAnimation myPanelAnimation;

    public void Awake() {
        SetupMyPanel();
        RouterLists.AddRoute(this);
    }

    //using when disable optimisation or so
    public void InitAndRegister() {
        SetupMyPanel();
        RouterLists.AddRoute(this);
    }

    /// <summary>
    /// Safe to call more than once: panel and animation are only looked up and initialised while
    /// still unset.
    /// </summary>
    private void SetupMyPanel() {
        if (myPanel == null) {
            myPanel = GetComponent<IUIPanel>();
            myPanel.Init(this);
        }
        if (myPanelAnimation == null) {
            // The animation comes from myPanelAnimationObject when one is assigned, otherwise from
            // this object.
            if (myPanelAnimationObject == null) {
                myPanelAnimation = GetComponent<IUIPanelAnimation>();
            } else {
                myPanelAnimation = myPanelAnimationObject.GetComponent<IUIPanelAnimation>();
            }
            myPanelAnimation.Init(this, myPanel);
        }
    }

    /// <summary>
    /// Two routes are equal when their ids match; null is never equal.
    /// </summary>
    public bool Equals(Route r) {
        if (r == null) {
            return false;
        }
        return id == r.id;
    }

    public IEnumerator Show(RouteParams returnValue, object param = null) {
        myPanel.PreGameObjectEnable(returnValue, param);
        gameObject.SetActive(true);

        // Order: panel pre-enable, activate the object, then animation PreShow, panel PreShow and
        // animation Show; a null coroutine skips that step.
        IEnumerator coRout = myPanelAnimation.PreShow(returnValue, param);
        if (coRout != null) {
            yield return SingletonBase<Router>.Instance.StartCoroutine(coRout);
            if (returnValue.interrupt) {
                yield break;
            }
        }

        coRout = myPanel.PreShow(returnValue, param);
        if (coRout != null) {
            yield return SingletonBase<Router>.Instance.StartCoroutine(coRout);
            if (returnValue.interrupt) {
                yield break;
            }
        }

        coRout = myPanelAnimation.Show(returnValue, param);
        if (coRout != null) {
            yield return SingletonBase<Router>.Instance.StartCoroutine(coRout);
            if (returnValue.interrupt) {
                yield break;
            }
        }
    }

    public IEnumerator Hide(RouteParams returnValue, object param = null) {
        // Order: panel PreHide, animation PreHide, then animation Hide; the object stays active
        // until DisableGameObject is called.
        IEnumerator coRout = myPanel.PreHide(returnValue, param);
        if (coRout != null) {
            yield return SingletonBase<Router>.Instance.StartCoroutine(coRout);
            if (returnValue.interrupt) {
                yield break;
            }
        }

        coRout = myPanelAnimation.PreHide(returnValue, param);
        if (coRout != null) {
            yield return SingletonBase<Router>.Instance.StartCoroutine(coRout);
            if (returnValue.interrupt) {
                yield break;
            }
        }

        coRout = myPanelAnimation.Hide(returnValue, param);
        if (coRout != null) {
            yield return SingletonBase<Router>.Instance.StartCoroutine(coRout);
            if (returnValue.interrupt) {
                yield break;
            }
        }
    }

    public virtual void OnLooseFocus() {
        myPanelAnimation.OnLooseFocus();
        myPanel.OnLooseFocus();
    }

    public virtual void OnGainFocus() {
        myPanelAnimation.OnGainFocus();
        myPanel.OnGainFocus();
    }

    public virtual void DisableGameObject() {
        Debug.LogWarning("disabling object:"+name,gameObject);
        gameObject.SetActive(false);
    }
}
