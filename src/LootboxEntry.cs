using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// One unopened box in the LootboxPanel. Once picked, the panel calls LeftPunch: a tap punches the
/// box and hands back to the panel, which then calls EnableDrag. Pulling the box down by
/// pullDistance opens it on the server, applies the reward and shows the panel's OK button.
/// </summary>
public class LootboxEntry : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public RectTransform movable;
    public GameObject revealGroup;
    public SoundEventType firstClick = SoundEventType.Click;
    public SoundEventType punchSound = SoundEventType.Click;

    [Space]
    public Vector2 punch = new Vector2(-40f, 0f);
    public float punchDuration = 0.3f;
    public float pullDistance = 200f;
    public float pullBackDuration = 0.2f;

    private LootboxPanel panel;
    private StateUserBox userBox;
    private bool waitingForPunch;
    private bool dragEnabled;
    private float dragStartY;
    private Vector2 movableOrigin;

    public void Init(LootboxPanel inPanel, StateUserBox inUserBox)
    {
        panel = inPanel;
        userBox = inUserBox;
        waitingForPunch = false;
        dragEnabled = false;
        if (revealGroup != null)
        {
            revealGroup.SetActive(false);
        }
    }

    public RectTransform GetMovable()
    {
        return movable;
    }

    /// <summary>
    /// The next tap on the box punches it.
    /// </summary>
    public void LeftPunch()
    {
        waitingForPunch = true;
    }

    public void EnableDrag()
    {
        dragEnabled = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!waitingForPunch)
        {
            return;
        }
        waitingForPunch = false;
        SoundManager.Play(punchSound);
        movable.DOPunchAnchorPos(punch, punchDuration).SetUpdate(true);
        panel.LeftPunch(this);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragStartY = eventData.position.y;
        movableOrigin = movable.anchoredPosition;
    }

    /// <summary>
    /// The box follows the finger downwards only.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!dragEnabled)
        {
            return;
        }
        movable.anchoredPosition = movableOrigin - new Vector2(0f, Mathf.Max(0f, dragStartY - eventData.position.y));
    }

    /// <summary>
    /// A short pull springs back; a long one opens the box. On a failed open the OK button still
    /// comes, and the box stays in the inventory for the next try.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (!dragEnabled)
        {
            return;
        }
        if (dragStartY - eventData.position.y < pullDistance)
        {
            movable.DOAnchorPos(movableOrigin, pullBackDuration).SetUpdate(true);
            return;
        }

        dragEnabled = false;
        panel.DragEnd();
        userBox.Open((ApiUserBox.BoxOpenResponse res, bool success) =>
        {
            if (success)
            {
                res.ApplyReward();
                if (revealGroup != null)
                {
                    revealGroup.SetActive(true);
                }
            }
            panel.ShowButtonWithOk();
        });
    }
}
