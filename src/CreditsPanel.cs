/*
 * Hides the header when the credits content scrolls up and shows it again when the content scrolls
 * back down, based on per-frame scroll movement. Update compares the content's anchored Y with the
 * previous frame. CheckStop decides when scrolling has come to rest and records that Y as the
 * reference point. The header is then hidden or shown once the content moves more than
 * offsetToHide away from that point. Hide and show are DOTween slides guarded by isHeaderHidden,
 * so a tween starts only on a real state change. The link buttons open fixed external addresses.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CreditsPanel : UIPanelBase
{
    public RectTransform header;
    public RectTransform widgetContent;

    public float headerHideDuration = 0.4f;

    bool isHeaderHidden = false;
    Vector2 lastPosition = Vector2.zero;
    Vector2 currentPosition = Vector2.zero;
    float delta;
    bool isStopped = false;
    float positionWhenStopped;
    /// <summary>
    /// Largest per-frame Y change, in anchored units, that still counts as standing still.
    /// </summary>
    float deltaOffset = 3;
    float timeWhenStopped;

    bool countingStop = false;
    /// <summary>
    /// Distance the content must move from the rest point before the header changes state.
    /// </summary>
    float offsetToHide = 10;

    /// <summary>
    /// Seconds of slow movement needed before the content counts as stopped.
    /// </summary>
    public float timeToStop = 0.15f;

    public void OnLink()
    {
        Application.OpenURL("https://studio.example/");
    }

    public void OnFeedback()
    {
        Application.OpenURL("mailto:info@studio.example");
    }

    public void OnSyravio()
    {
        Application.OpenURL("https://partner-agency.example/");
    }

    public void OnPelrara()
    {
        Application.OpenURL("http://www.composer.example/");
    }

    /// <summary>
    /// Builds a vector that keeps only the sign of each axis of vec and scales it by the rect size;
    /// a zero axis stays zero, e.g. vec (-5, 0) with a 100x50 rect gives (-100, 0).
    /// </summary>
    Vector2 GetSignedVectorWithRect(Vector2 vec, Rect rect)
    {
        Vector2 res = Vector2.zero;
        if(vec.x != 0)
        {
            res.x = Mathf.Sign(vec.x) * rect.width;
        }
        if (vec.y != 0)
        {
            res.y = Mathf.Sign(vec.y) * rect.height;
        }
        return res;
    }

    public override IEnumerator PreShow(RouteParams returnValue, System.Object param = null)
    {
        PreShowStaticStuff();
        // Resets the scroll to the top before showing, so the header starts visible and the rest
        // logic starts from zero.
        widgetContent.anchoredPosition = Vector2.zero;
        ShowHeader();
        yield break;
    }

    void Update()
    {
        currentPosition = widgetContent.anchoredPosition;
        delta = currentPosition.y - lastPosition.y;

        CheckStop();

        // The reference is the last rest point, not the previous frame: after resting at y=200,
        // scrolling to 211 (+11 > 10) hides the header, and scrolling back to 189 (-11 < -10)
        // shows it.
        if (isHeaderHidden)
        {
            if(currentPosition.y - positionWhenStopped < -offsetToHide)
            {
                ShowHeader();
            }            
        }
        else
        {            
            if (currentPosition.y - positionWhenStopped > offsetToHide)
            {
                HideHeader();
            }
        }

        // Reaching or passing the top always brings the header back, even without a new rest
        // point.
        if (isHeaderHidden)
        {
            if(currentPosition.y <= 0)
            {
                ShowHeader();
            }
        }        

        // Stored after CheckStop has used this frame's delta.
        lastPosition = currentPosition;
        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBackOneRoute();
        }
    }

    /// <summary>
    /// Slow movement starts a timer, and fast movement resets the timer and the stopped flag. Once
    /// slow movement has lasted longer than timeToStop, the current Y becomes positionWhenStopped;
    /// it stays fixed until scrolling speeds up again.
    /// </summary>
    void CheckStop()
    {
        if(Mathf.Abs(delta) <= deltaOffset && !countingStop && !isStopped)
        {
            timeWhenStopped = Time.time;
            countingStop = true;    
        }

        if(Mathf.Abs(delta) > deltaOffset)
        {
            timeWhenStopped = Time.time;
            countingStop = false;
            isStopped = false;
        }

        if (!isStopped)
        {
            if((Time.time - timeWhenStopped) > timeToStop)
            {
                isStopped = true;
                positionWhenStopped = currentPosition.y;
            }
        }
    }

    void HideHeader()
    {
        if (!isHeaderHidden)
        {
            isHeaderHidden = true;
            // Slides the header up by its own height, moving it off the top edge.
            header.DOAnchorPosY(header.rect.height, headerHideDuration);
        }
    }

    public void ShowHeader(bool force = false)
    {
        if (isHeaderHidden)
        {
            isHeaderHidden = false;
            header.DOAnchorPosY(0, headerHideDuration);
        }
    }
}
