/*
 * Hides the help panel's header as the user scrolls the content down and shows it again when they
 * scroll back. Update measures how far the content's y moved since the last frame, and CheckStop
 * marks a pause once that movement stays small for timeToStop seconds, recording
 * positionWhenStopped. Moving more than offsetToHide past that point hides or shows the header.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class HelpPanel : UIPanelBase
{
	public RectTransform header;
    public RectTransform widgetContent;
    private bool isHeaderHidden;
    public float headerHideDuration = 0.4f;

    private Vector2 lastPosition = Vector2.zero;
    private Vector2 currentPosition = Vector2.zero;
    private float delta;
    /// <summary>
    /// Largest per-frame movement that still counts as stopped.
    /// </summary>
    private float deltaOffset = 3;
    private float offsetToHide = 10;
    private bool isStopped;
    private float positionWhenStopped;
    public float timeToStop = 0.15f;
    private float timeWhenStopped;
    private bool countingStop;
    
    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();
        widgetContent.anchoredPosition = Vector2.zero;
        ShowHeader();
        yield break;
    }
    
	void Update()
	{
        currentPosition = widgetContent.anchoredPosition;
        delta = currentPosition.y - lastPosition.y;

        CheckStop();
        if (isHeaderHidden)
        {
            // Example: after a pause at 200, moving to 211 hides the header, and moving back below
            // 189 shows it.
            if (currentPosition.y - positionWhenStopped < -offsetToHide)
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

        // Reaching the top always brings the header back.
        if (isHeaderHidden && currentPosition.y <= 0)
        {
            ShowHeader();
        }

        lastPosition = currentPosition;

        if (Input.GetKeyDown(KeyCode.Escape) && CanProcessEscape())
        {
            GoBackOneRoute();
        }
    }

    private void CheckStop()
    {
        // Starts the stop timer once per pause; any larger movement below resets it.
        if ((Mathf.Abs(delta) <= deltaOffset) && !countingStop && !isStopped)
        {
            timeWhenStopped = Time.time;
            countingStop = true;
        }

        if (Mathf.Abs(delta) > deltaOffset)
        {
            timeWhenStopped = Time.time;
            countingStop = false;
            isStopped = false;
        }

        if (!isStopped && Time.time - timeWhenStopped > timeToStop)
        {
            isStopped = true;
            positionWhenStopped = currentPosition.y;
        }
    }

    private void HideHeader()
    {
        if (!isHeaderHidden)
        {
            isHeaderHidden = true;
            // Slides the header up by its own height, which moves it out of view.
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
