using UnityEngine;
using System.Collections;

public class HideForScreenshot : MonoBehaviour {

    CanvasGroup canvasGroup;

    void Start()
    {
        //Get the canvas group on this object
        canvasGroup = GetComponent<CanvasGroup>();
        // Adding the group when it is missing lets the alpha hide work on any object.
        if (canvasGroup == null)
        {
            //We populate it with new values
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    void OnEnable()
    {
        //We can't add us as a listener if we are not playing
        if (!Application.isPlaying)
            return;

        // Paired with OnDisable, so the listener is added and removed once per enable cycle.
        LevelManager.AddLevelEventListener(LevelEventRecieved);
    }

    void OnDisable()
    {
        //We can't remove us as a listener if we are not playing
        if (!Application.isPlaying)
            return;

        LevelManager.RemoveLevelEventListener(LevelEventRecieved);
    }

    void LevelEventRecieved(object sender, LevelEvent e)
    {
        //Hide the rabbit panel when the screenshot is being taken
        if(e.type == LevelEvent.Type.ScreenShotCapturingNextFrame)
        {
            //We need to make alpha 0 just before the last frame, as we need to allow for unity to capture the last frame without the rabbit picture too
            StartCoroutine(HideTextForFewFrames());
        }
    }

    /// <summary>
    /// Alpha 0 hides the group without deactivating the object. Deactivating would stop this
    /// coroutine and unregister the listener. The three frames cover the capture frame that the
    /// event announces.
    /// </summary>
    IEnumerator HideTextForFewFrames()
    {
        canvasGroup.alpha = 0f;
        yield return null;
        yield return null;
        yield return null;

        canvasGroup.alpha = 1f;
    }
}
