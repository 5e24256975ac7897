/*
 * Adds press, release, hover and click animations to a UI Button and delays its inspector-set
 * click listeners until the click animation has played. Awake finds the button and the
 * RectTransform to animate, records that transform's starting position and scale, binds every
 * CustomDoTweenAnimation in each holder to it, and replaces the button's own event flow with
 * EventTrigger entries. A click plays the onClick tweens and sounds, and can set the shared
 * InputManager.uiInputDisabled flag. The CallAfter coroutine then waits, switches the listeners on
 * just long enough to invoke them, and restores position and scale. Drag and scroll events are
 * always forwarded to the button's parent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using DG.Tweening.Core;

public class UIButtonEffects : MonoBehaviour
{
	public Button targetButton;
	public RectTransform targetForTweens;
	/// <summary>
	/// Copied into InputManager.uiInputDisabled when a click starts; while that flag is true,
	/// DoClick rejects later clicks, so false leaves clicking open during the animation.
	/// </summary>
	public bool setUIInputDisabled = true;
	public bool restoreOriginalPosAndScaleAfter = true;
	public bool setOrigPosAndScaleOnEnable = true;
	/// <summary>
	/// When true, CallAfter clears the global flag right after invoking the listeners; when false,
	/// something else has to clear it before another click is accepted.
	/// </summary>
	public bool clearUIInputDisableAfter;
	/// <summary>
	/// Makes OnClick ignore the click when the pointer data says a drag is in progress, so
	/// scrolling a list does not press its buttons.
	/// </summary>
	public bool useForScrolling;
	/// <summary>
	/// The button's own onClick; its persistent listeners stay Off except for the moment CallAfter
	/// invokes it.
	/// </summary>
	private UnityEvent clickEvent;


	public CustomClickHolder onClick;
	public CustomTweensHolder onDown;
	public CustomTweensHolder onUp;
	public CustomTweensHolder onEnter;
	public CustomTweensHolder onExit;

	[Space]
	public bool passthroughClick = false;
	public bool passthroughPointerUp = false;
	public bool passthroughPointerDown = false;
	public bool passthroughPointerEnter = false;
	public bool passthroughPointerExit = false;


	/// <summary>
	/// Taken in Awake, before any tween moves the target; OnEnable and CallAfter put these values
	/// back.
	/// </summary>
	private Vector3 origAnchoredPosition;
	private Vector3 origScale;

	private void Awake()
	{
		// Deactivation stops Awake before any lookup, so neither a button nor triggers are set up
		// on an object with no parent.
		if (transform.parent == null)
		{
			Debug.LogWarning("UIButtonEffects not set below a Button, disabling.");
			gameObject.SetActive(false);
			return;
		}

		if (targetButton == null)
		{
			// The search starts at the parent itself, so a Button on the parent or on any child of
			// it (this object included) qualifies.
			targetButton = transform.parent.GetComponentInChildren<Button>();
		}


		if (targetForTweens == null)
		{
			targetForTweens = targetButton.GetComponent<RectTransform>();
		}

		// Must run before SetupCustomTweens, because CreateTween may already change the target.
		origAnchoredPosition = targetForTweens.anchoredPosition;
		origScale = targetForTweens.localScale;

		// setup my tweens
		SetupCustomTweens(onClick, targetForTweens);
		SetupCustomTweens(onDown, targetForTweens);
		SetupCustomTweens(onEnter, targetForTweens);
		SetupCustomTweens(onExit, targetForTweens);
		SetupCustomTweens(onUp, targetForTweens);

		// Hooks the triggers only once, in Awake, so toggling the component does not add duplicate
		// entries.
		SetupEventTriggers();
	}

	private void SetupEventTriggers()
	{
		// get me the click event
		clickEvent = targetButton.onClick;

		// switch it off, i'll handle it myself
		SetClickEventsState(UnityEventCallState.Off);


		// Without a parent nothing would receive forwarded events, so the triggers are not added;
		// the persistent listeners remain Off either way.
		Transform parent = targetButton.transform.parent;
		if (parent == null)
		{
			return;
		}

		GameObject theTarget = parent.gameObject;


		// add the pass through stuff
		EventTrigger trigger = targetButton.GetComponent<EventTrigger>();
		// Reuses an existing EventTrigger and appends to its list, so entries already on the
		// button keep working.
		if (trigger == null)
		{
			trigger = targetButton.gameObject.AddComponent<EventTrigger>();
		}

		// pointer down
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerDown;
		entry.callback.AddListener((data) => { OnDown((PointerEventData)data); });
		if (passthroughPointerDown) entry.callback.AddListener((data) => { Generic<IPointerDownHandler>(theTarget, (PointerEventData)data, ExecuteEvents.pointerDownHandler); });
		trigger.triggers.Add(entry);

		// pointer up
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerUp;
		// With useUpEvent, releasing the pointer runs the click and the onUp animation is not
		// played; otherwise the click waits for the PointerClick event below.
		if (onClick.useUpEvent)
		{
			entry.callback.AddListener((data) => { OnClick((PointerEventData)data); });
		}
		else
		{
			entry.callback.AddListener((data) => { OnUp((PointerEventData)data); });
		}
		if (passthroughPointerUp) entry.callback.AddListener((data) => { Generic<IPointerUpHandler>(theTarget, (PointerEventData)data, ExecuteEvents.pointerUpHandler); });
		trigger.triggers.Add(entry);

		// pointer click
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		if (!onClick.useUpEvent)
		{
			entry.callback.AddListener((data) => { OnClick((PointerEventData)data); });
		}
		if (passthroughClick) entry.callback.AddListener((data) => { Generic<IPointerClickHandler>(theTarget, (PointerEventData)data, ExecuteEvents.pointerClickHandler); });
		trigger.triggers.Add(entry);

		// pointer enter
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		entry.callback.AddListener((data) => { OnEnter((PointerEventData)data); });
		if (passthroughPointerEnter) entry.callback.AddListener((data) => { Generic<IPointerEnterHandler>(theTarget, (PointerEventData)data, ExecuteEvents.pointerEnterHandler); });
		trigger.triggers.Add(entry);

		// pointer exit
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerExit;
		entry.callback.AddListener((data) => { OnExit((PointerEventData)data); });
		if (passthroughPointerExit) entry.callback.AddListener((data) => { Generic<IPointerExitHandler>(theTarget, (PointerEventData)data, ExecuteEvents.pointerExitHandler); });
		trigger.triggers.Add(entry);

		// pointer begin drag
		entry = new EventTrigger.Entry();
		// The drag and scroll entries have no own handling; they always forward, so a scroll view
		// above the button still scrolls when dragging starts on it.
		entry.eventID = EventTriggerType.BeginDrag;
		entry.callback.AddListener((data) => { Generic<IBeginDragHandler>(theTarget, (PointerEventData)data, ExecuteEvents.beginDragHandler); });
		trigger.triggers.Add(entry);

		// pointer drag
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.Drag;
		entry.callback.AddListener((data) => { Generic<IDragHandler>(theTarget, (PointerEventData)data, ExecuteEvents.dragHandler); });
		trigger.triggers.Add(entry);

		// pointer end drag
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.EndDrag;
		entry.callback.AddListener((data) => { Generic<IEndDragHandler>(theTarget, (PointerEventData)data, ExecuteEvents.endDragHandler); });
		trigger.triggers.Add(entry);

		// initialize potential drag
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.InitializePotentialDrag;
		entry.callback.AddListener((data) => { Generic<IInitializePotentialDragHandler>(theTarget, (PointerEventData)data, ExecuteEvents.initializePotentialDrag); });
		trigger.triggers.Add(entry);

		// scroll
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.Scroll;
		entry.callback.AddListener((data) => { Generic<IScrollHandler>(theTarget, (PointerEventData)data, ExecuteEvents.scrollHandler); });
		trigger.triggers.Add(entry);

	}

	private void OnEnable()
	{
		if (setOrigPosAndScaleOnEnable)
		{
			targetForTweens.anchoredPosition = origAnchoredPosition;
			targetForTweens.localScale = origScale;
		}
	}

	private void Generic<T>(GameObject target, BaseEventData eventData, ExecuteEvents.EventFunction<T> functor) where T : IEventSystemHandler
	{
		if (targetButton.transform.parent != null)
		{
			// Uses the button's parent rather than the target argument; ExecuteHierarchy walks
			// upward from it and stops at the first object with a matching handler.
			ExecuteEvents.ExecuteHierarchy(targetButton.transform.parent.gameObject, eventData, functor);
		}
	}

	private void SetupCustomTweens(CustomTweensHolder inObject, RectTransform rectTarget)
	{
		// hook in my tweens
		if (inObject.customTweens == null)
		{
			return;
		}

		// Every CustomDoTweenAnimation under the holder, however deep, is aimed at the same
		// RectTransform, whatever target it had before.
		CustomDoTweenAnimation[] tweens = inObject.customTweens.GetComponentsInChildren<CustomDoTweenAnimation>();
		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].target = rectTarget;
			tweens[i].targetType = TargetType.RectTransform;
			tweens[i].CreateTween();
		}
	}

	private void OnClick(PointerEventData data)
	{
		// Checked before the holder, so a drag also skips the forwarding branch.
		if (useForScrolling && data.dragging)
		{
			return;
		}

		if (onClick != null)
		{
			DoClick(onClick);
			return;
		}
		else
		{
			// Only reached when no holder is assigned; the event then goes up from this object's
			// parent.
			Transform parent = transform.parent;
			if (parent != null)
			{
				ExecuteEvents.ExecuteHierarchy(parent.gameObject, data, ExecuteEvents.pointerClickHandler);
			}
		}
	}

	private void OnDown(PointerEventData data)
	{
		if (onDown != null)
		{
			DoAnimation(onDown);
		}
		else
		{
			Transform parent = transform.parent;
			if (parent != null)
			{
				ExecuteEvents.ExecuteHierarchy(parent.gameObject, data, ExecuteEvents.pointerDownHandler);
			}
		}
	}

	private void OnUp(PointerEventData data)
	{
		if (onUp != null)
		{
			DoAnimation(onUp);
		}
		else
		{
			Transform parent = transform.parent;
			if (parent != null)
			{
				ExecuteEvents.ExecuteHierarchy(parent.gameObject, data, ExecuteEvents.pointerUpHandler);
			}
		}
	}

	void OnEnter(PointerEventData data)
	{
		if (onEnter != null)
		{
			DoAnimation(onEnter);
		}
		else
		{
			Transform parent = transform.parent;
			if (parent != null)
			{
				ExecuteEvents.ExecuteHierarchy(parent.gameObject, data, ExecuteEvents.pointerEnterHandler);
			}
		}
	}

	void OnExit(PointerEventData data)
	{
		if (onExit != null)
		{
			DoAnimation(onExit);
		}
		else
		{
			Transform parent = transform.parent;
			if (parent != null)
			{
				ExecuteEvents.ExecuteHierarchy(parent.gameObject, data, ExecuteEvents.pointerExitHandler);
			}
		}
	}

	private float DoAnimation(CustomTweensHolder customTweensHolder)
	{
		// the duration
		float duration = 0f;

		// now do the animation requested
		if (customTweensHolder.customTweens != null)
		{
			// Every call finds the components again, so children added to the holder at runtime
			// take part as well.
			CustomDoTweenAnimation[] tweens = customTweensHolder.customTweens.GetComponentsInChildren<CustomDoTweenAnimation>();
			for (int i = 0; i < tweens.Length; i++)
			{
				tweens[i].DORewindAndPlayNext();
				// The longest delay plus duration sets the wait: tweens of 0.2+0.1 and 0.4+0 give
				// 0.4 seconds.
				duration = Mathf.Max(duration, tweens[i].duration + tweens[i].delay);
			}

			UISound[] sounds = customTweensHolder.customTweens.GetComponentsInChildren<UISound>();
			for (int i = 0; i < sounds.Length; i++)
			{
				sounds[i].Play();
			}
		}

		return duration;
	}

	private void DoClick(CustomTweensHolder customTweensHolder)
	{
		// enable or disable?
		if (!enabled)
		{
			// A disabled component still gets trigger callbacks, so this check is what blocks
			// clicks.
			return;
		}

		// already processing ?
		if (InputManager.uiInputDisabled)
		{
			// The flag is shared, so a click anywhere that set it also blocks this button until it
			// is cleared.
			Debug.LogWarning("already processing UI input");
			return;
		}

		// disable the UI input first
		InputManager.uiInputDisabled = setUIInputDisabled;

		// now do the animation requested
		float duration = DoAnimation(customTweensHolder);

		// The coroutine runs on this object, so deactivating it stops the wait and the listeners
		// are not invoked.
		StartCoroutine(CallAfter(duration));
	}

	IEnumerator CallAfter(float delay)
	{
		// am i over-riding the time
		float modifiedDelay = delay;
		// overrideTime replaces only the wait before invoking; the rest of the animation time is
		// waited for before the reset.
		if (onClick.overrideAnimDuration)
		{
			modifiedDelay = onClick.overrideTime;
		}

		// wait
		if (modifiedDelay > 0)
		{
			// Realtime waiting keeps the delay the same when Time.timeScale is zero or scaled.
			yield return new WaitForSecondsRealtime(modifiedDelay);
		}

		// now call my event
		SetClickEventsState(UnityEventCallState.RuntimeOnly);
		clickEvent.Invoke();
		SetClickEventsState(UnityEventCallState.Off);

		// enable the input
		if (InputManager.uiInputDisabled && clearUIInputDisableAfter)
		{
			// After this, the coroutine waits delay minus the override: for 0.5 seconds of
			// animation and a 0.2 override it waits 0.2, invokes, then waits 0.3.
			InputManager.uiInputDisabled = false;
		}

		// wait for the full delay
		yield return new WaitForSecondsRealtime(delay - modifiedDelay);

		// and also reset the pos & scale

		if (restoreOriginalPosAndScaleAfter)
		{
			// The position is kept when the target has a LayoutElement and its parent either is
			// missing or has a LayoutGroup, so a layout can own the position; the scale is always
			// put back.
			if ((targetForTweens.GetComponent<LayoutElement>() == null) || (targetForTweens.parent != null && targetForTweens.parent.GetComponent<LayoutGroup>() == null))
			{
				targetForTweens.anchoredPosition = origAnchoredPosition;
			}

			targetForTweens.localScale = origScale;
		}


	}

	void SetClickEventsState(UnityEventCallState state)
	{
		// Only listeners set in the inspector are counted; listeners added in code with
		// AddListener are not switched by this loop.
		int count = clickEvent.GetPersistentEventCount();
		for (int i = 0; i < count; i++)
		{
			clickEvent.SetPersistentListenerState(i, state);
		}
	}
}
