/*
 * Pressure plate that stays pressed while at least one player, opponent or Shooriken is on it.
 * Arrivals are tracked per root object through non-trigger colliders. The first arrival calls Use
 * on each linked object's IUsable, and the last departure calls UnUse.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GameButtonToggle : MonoBehaviour
{
    public AudioClip clickSound;
    private bool state;
    public GameObject spriteEnabled;
    public GameObject spriteDisabled;

    public GameObject[] objectsArray;
    /// <summary>
    /// Distinct root objects currently counted as on the plate.
    /// </summary>
    private List<GameObject> inside = new List<GameObject>(5);
    public SoundEventType builtInSound = SoundEventType.Click;

    private void OnEnable()
    {
        UpdateSprites();
    }

    void Start()
    {
        UpdateSprites();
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
        if (other.tag == TAGS.PLAYER || other.tag == TAGS.OPPONENT || other.GetComponent<Shooriken>())
        {
            var root = other.transform.root.gameObject;
            // Trigger colliders are ignored, and a root already inside is counted once.
            if (other.isTrigger || inside.Contains(root)) return;
            inside.Add(root);

            // Further arrivals while pressed only join the list.
            if (state) return;
            ButtonPressed();
        }
    }

    void ButtonPressed()
    {
        state = true;
        UpdateSprites();
        for (int i = 0; i < objectsArray.Length; i++)
        {
            if (objectsArray[i])
            {
                objectsArray[i].GetComponentInChildren<IUsable>().Use(gameObject);
            }
        }

        SoundManager.Play(builtInSound);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == TAGS.PLAYER || other.tag == TAGS.OPPONENT || other.GetComponent<Shooriken>())
        {
            var root = other.transform.root.gameObject;
            if (other.isTrigger || !inside.Contains(root)) return;
            inside.Remove(root);

            // Releases only when the list is empty.
            if (inside.Count > 0) return;

            if (!state) return;
            ButtonReleased();
        }
    }

    void ButtonReleased()
    {
        state = false;
        UpdateSprites();
        for (int i = 0; i < objectsArray.Length; i++)
        {
            if (objectsArray[i])
            {
                objectsArray[i].GetComponentInChildren<IUsable>().UnUse(gameObject);
            }
        }
    }
}
