/*
 * Toggle button that flips its state when a player, an opponent or a Shooriken enters its trigger,
 * or when another object calls Use or UnUse on it. Each click runs a coroutine that flips the
 * state, updates the sprites and plays a sound. After timeDelay it calls Use on the IUsable of
 * every linked object, followed by a 0.2 second lockout. useOnce blocks further trigger clicks
 * after the first.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class GameButton : MonoBehaviour, IUsable
{
    public GameObject spriteEnabled;
    public GameObject spriteDisabled;

    public GameObject[] objectsArray;

    public bool state = true;
    public bool useOnce;
    private bool alreadyUsed;
    private bool resetUseOnceOnClick;
    public bool resetUseOnceOnStateChange;

    public float timeDelay = 0f;

    [InfoLabel("Used to not deactivate an activated button with another button if it was already used")]
    public bool checkUseOnceOnButtonToggle;
    
    private bool working;
    public SoundEventType builtInSound = SoundEventType.Click;

    private void OnEnable()
    {
        UpdateSprites();
    }

    void Start()
    {
        alreadyUsed = false;
        UpdateSprites();
    }

    void Update()
    {
    }

    void UpdateSprites()
    {
        if (spriteEnabled)
            spriteEnabled.SetActive(state);
        if (spriteDisabled)
            spriteDisabled.SetActive(!state);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!enabled) return;

        if (other.tag == TAGS.PLAYER || other.tag == TAGS.OPPONENT || other.GetComponent<Shooriken>())
        {
            if (useOnce && alreadyUsed) return;
            StartCoroutine(callClicked());
        }
    }

    IEnumerator callClicked()
    {
        if (working) yield break; //ignore if working on something
        working = true;
        // StartCoroutine runs up to the first yield at once, so the flag that Use and UnUse set
        // around StartCoroutine is read here before they clear it.
        bool keepUsable = resetUseOnceOnClick;

        state = !state;
        UpdateSprites();

        SoundManager.Play(builtInSound);

        yield return new WaitForSeconds(timeDelay);

        // Clicks started by Use or UnUse with resetUseOnceOnStateChange leave the button usable.
        if (useOnce && !keepUsable)
        {
            alreadyUsed = true;
        }

        for (int i = 0; i < objectsArray.Length; i++)
        {
            if (objectsArray[i])
                UseTheObject(objectsArray[i]);
        }

        yield return new WaitForSeconds(0.2f);
        working = false;
    }

    void UseTheObject(GameObject obj)
    {
        // GetComponentInChildren also checks obj itself; if nothing is found, the search is
        // repeated from obj's root.
        IUsable usableObject = obj.GetComponentInChildren<IUsable>();
        if (usableObject != null)
        {
            usableObject.Use(gameObject);
        }
        else
        {
            obj = obj.transform.root.gameObject;
            obj.GetComponentInChildren<IUsable>().Use(gameObject);
        }
    }

    public bool Use(GameObject caller)
    {
        // With checkUseOnceOnButtonToggle set, a used-up useOnce button ignores toggles from other
        // objects and reports its current state.
        if (checkUseOnceOnButtonToggle && useOnce && alreadyUsed) return state;

        resetUseOnceOnClick = resetUseOnceOnStateChange;
        StartCoroutine(callClicked());
        resetUseOnceOnClick = false;
        if (resetUseOnceOnStateChange) alreadyUsed = false;
        // On return, state is already flipped unless a click was in progress.
        return state;
    }

    public bool UnUse(GameObject caller)
    {
        resetUseOnceOnClick = resetUseOnceOnStateChange;
        StartCoroutine(callClicked());
        resetUseOnceOnClick = false;
        if (resetUseOnceOnStateChange) alreadyUsed = false;
        return state;
    }
}
