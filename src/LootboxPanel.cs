/*
 * Runs the lootbox-opening screen: it lists the player's unopened boxes as bobbing entries, lets
 * one be opened, and on leaving reports how much soft currency was gained. PreShow records the
 * current soft-currency amount, then SpawnBoxes rebuilds the entries from the inventory, each with
 * a paused looping wave tween that PlayWave starts one after another. Opening runs through
 * _OpenTheBox, which hands off to the selected entry, then the public LeftPunch, AfterPunch and
 * DragEnd steps update the footer and animation. ShowButtonWithOk turns the button into an OK that
 * respawns the boxes and, once none remain, goes back after a pause. The openingBox flag and the
 * selected holder are shared across these steps.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LootboxPanel : UIPanelBase {
    public GameObject lootboxEntryMaster;
    public GameObject lootboxGroupHolder;
    public GameObject lootboxEmptyHolder;

    public TweenParameters boxesWaveUp;
    public TweenParameters boxesWaveDown;

    [Space]
    public TweenParameters boxesHide;

	public TweenParameters bigBoxShow;
    public TweenParameters selectedPop;

    public RectTransform openButton;
    /// <summary>
    /// Captured in Awake and used by SetButton(true) and ShowButtonWithOk to put the button back
    /// where it was laid out.
    /// </summary>
    private Vector2 openButtonOrig;
    public TextMeshProUGUI openButtonText;
    public TweenParameters buttonHide;
    public TweenParameters buttonShow;
    private string openButtonOpenText = "OPEN";
    private string openButtonOkText = "OK";

    [Space]
    public TextMeshProUGUI title;
    public TextMeshProUGUI footer;
    private string titleInitialNoBoxes = "WHERE HAVE ALL MY CANDIES GONE?";
    private string titleInitial = "LOOTBOXES";
    private string titleProcedure = "OPENING PROCEDURE";
    private string footerInitial = String.Empty;
    private string footerLeft = "PUNCH IT";
    private string footerPulldown = "PULL DOWN";
    private string footerReveal = "REVEAL";
    private string footerNoBoxes = "LONG TIME AGO";

    [Space]
    public float afterLastBoxPause = 2.0f;

    [Space]
    public TweenParameters afterPunchPop;
    public TweenParameters afterPunchScaleDown;
    public TweenParameters afterPunchPosition;

    /// <summary>
    /// Rebuilt on each non-empty spawn in display order; index 0 is the box opened when no specific
    /// box is given.
    /// </summary>
    private List<BoxHolder> boxesList;
    private Coroutine waveCoroutine;
    private BoxHolder selected;
    /// <summary>
    /// Holds the soft-currency amount read in PreShow so GoBackOneRoute can report the difference.
    /// </summary>
    private GoldRecievedParams goldRecieved;

    /// <summary>
    /// Set while an opening sequence runs and cleared by PreShow or the OK press, so OpenTheBox
    /// ignores further requests in between.
    /// </summary>
    private bool openingBox = false;
    /// <summary>
    /// True while the button opens a box; false once ShowButtonWithOk has turned it into OK.
    /// </summary>
    private bool openButtonStateOpen = true;

    public override IEnumerator PreShow(RouteParams returnValue, object param = null) {
        PreShowStaticStuff();

        // Stops any wave, button-hide or go-back-after-pause coroutine left from an earlier
        // showing before state is reset.
        StopAllCoroutines();

        SetButton(true);

        openingBox = false;

        goldRecieved = new GoldRecievedParams();
        goldRecieved.goldCurrent = AppStateManager.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Soft).amount;

        // spawn the boxes
        SpawnBoxes(AppStateManager.Instance.GetInventory().GetUnopenedBoxes());

        yield break;
    }

    public override void Awake() {
        base.Awake();
        openButtonOrig = openButton.anchoredPosition;
    }

    public override void PostShow(RouteParams returnValue, object param = null) {
        base.PostShow(returnValue, param);

        // fade screen
        UIRoot.Instance.SendUIEvent(new UIEvent(UIEvent.Type.TransitionFadeOut));
    }

    // create all the cards to be opened
    private void SpawnBoxes(List<StateUserBox> boxes) {
        int count = boxes.Count;
        openButtonText.text = openButtonOpenText;

        // Old entries are removed first, so respawning after an OK press does not stack entries.
        RabbitUtils.DeleteAllChildren(lootboxGroupHolder);

        // With no boxes the empty view shows and the button is hidden at once with force; no wave
        // is started.
        if (count == 0) {
            lootboxEmptyHolder.SetActive(true);
            lootboxGroupHolder.SetActive(false);
            title.text = titleInitialNoBoxes;
            footer.text = footerNoBoxes;
            SetButton(false, true);
            return;
        }

        lootboxEmptyHolder.SetActive(false);
        lootboxGroupHolder.SetActive(true);

        boxesList = new List<BoxHolder>();

        if (waveCoroutine != null) {
            StopCoroutine(waveCoroutine);
        }

        // _OpenTheBox disables the layout group so boxes can slide freely; it is re-enabled here
        // so new entries are laid out again.
        lootboxGroupHolder.GetComponent<HorizontalLayoutGroup>().enabled = true;

        title.text = $"{count} {titleInitial}";
        footer.text = footerInitial;

        for (int i = 0; i < count; i++) {
            Sequence sequence = DOTween.Sequence();

            GameObject box = Instantiate(lootboxEntryMaster, lootboxGroupHolder.transform);
            RectTransform movable = box.GetComponent<LootboxEntry>().GetMovable();
            float originalY = movable.anchoredPosition.y;

            // wave it up
            sequence.Append(movable.DOAnchorPosY(originalY + boxesWaveUp.value, boxesWaveUp.duration).SetEase(boxesWaveUp.ease, boxesWaveUp.overshoot));
            sequence.Append(movable.DOAnchorPosY(originalY, boxesWaveDown.duration).SetEase(boxesWaveDown.ease, boxesWaveDown.overshoot));

            sequence.Append(movable.DOAnchorPosY(originalY - boxesWaveUp.value, boxesWaveUp.duration).SetEase(boxesWaveUp.ease, boxesWaveUp.overshoot));
            sequence.Append(movable.DOAnchorPosY(originalY, boxesWaveDown.duration).SetEase(boxesWaveDown.ease, boxesWaveDown.overshoot));

            // -1 loops forever; the sequence stays paused so PlayWave can start the boxes one by
            // one.
            sequence.SetLoops(-1);

            sequence.Pause();

            BoxHolder holder = new BoxHolder();
            holder.box = box;
            holder.boxRT = holder.box.GetComponent<RectTransform>();
            holder.entry = holder.box.GetComponent<LootboxEntry>();
            holder.graphicsRT = movable;
            holder.seq = sequence;
            holder.userBox = boxes[i];

            holder.entry.Init(this, holder.userBox);

            boxesList.Add(holder);
        }

        waveCoroutine = StartCoroutine(PlayWave(boxesList, boxesWaveUp.delay));
    }

    // traverse through all the cards and play them
    // so we wait a little later after each card start ticking
    IEnumerator PlayWave(List<BoxHolder> ls, float delay = 0.2f) {
        foreach (BoxHolder item in ls) {
            item.seq.Play();
            yield return new WaitForSecondsRealtime(delay);
        }
    }

    void OnEnable() {

    }

    public void OpenTheBoxButton() {
        if (openButtonStateOpen) {
            OpenTheBox();
        }
        else {
            openingBox = false;
            openButtonStateOpen = true;
            // Reads the unopened boxes again, so the list reflects the inventory after the last
            // opening.
            SpawnBoxes(AppStateManager.Instance.GetInventory().GetUnopenedBoxes());

            if (AppStateManager.Instance.GetInventory().GetUnopenedBoxes().Count == 0) {
                // The empty view shows first, then the panel goes back after afterLastBoxPause
                // seconds (2 by default).
                StartCoroutine(GoBackAfterPause());
            }
        }
    }

    private IEnumerator GoBackAfterPause() {
        yield return new WaitForSecondsRealtime(afterLastBoxPause);
        GoBackOneRoute();
    }

    public void OpenTheBox(StateUserBox box = null) {
        // Ignored with no boxes or while a box is opening, so repeated presses cannot start a
        // second sequence.
        if (boxesList == null || boxesList.Count == 0 || openingBox) {
            return;
        }

        openingBox = true;
        StartCoroutine(_OpenTheBox(box));
    }

    /// <summary>
    /// true restores and shows the button; false with force snaps it to buttonHide.value and hides
    /// it; false without force animates it away first.
    /// </summary>
    private void SetButton(bool value, bool force = false) {
        if (value) {
            openButton.anchoredPosition = openButtonOrig;
            openButton.gameObject.SetActive(value);
        }
        else {
            if (force) {
                openButton.anchoredPosition = new Vector2(openButton.anchoredPosition.x, buttonHide.value);
                openButton.gameObject.SetActive(false);
            }
            else {
                StartCoroutine(HideButton());
            }
        }
    }

    private IEnumerator HideButton() {
        yield return openButton.DOAnchorPosY(buttonHide).WaitForCompletion();
        openButton.gameObject.SetActive(false);
    }

    public void ShowButtonWithOk() {
        openButtonStateOpen = false;
        openButtonText.text = openButtonOkText;
        openButton.gameObject.SetActive(true);
        openButton.DOAnchorPosY(openButtonOrig.y, buttonShow);
    }

    private IEnumerator _OpenTheBox(StateUserBox box) {
        if (waveCoroutine != null) {
            StopCoroutine(waveCoroutine);
        }

        title.text = titleProcedure;

        // A null box opens the first entry; otherwise the entry is matched by box id.
        if (box == null) {
            selected = boxesList[0];
        }
        else {
            selected = boxesList.FirstOrDefault(b => b.userBox.id == box.id);
		}

        lootboxGroupHolder.GetComponent<HorizontalLayoutGroup>().enabled = false;

        float screenWidth = ((RectTransform)GetComponent<Canvas>().transform).rect.width;
        // Boxes before the selected one slide left by a screen width and those after it slide
        // right: with width 1080, a box at x 300 moves to -780 or 1380.
        float xMultiplyer = -1.0f;
        for (int i = 0; i < boxesList.Count; i++) {
            BoxHolder holder = boxesList[i];
            if (holder == selected) {
                xMultiplyer = +1.0f;
                // The selected box's wave is rewound to its starting pose instead of paused
                // mid-motion.
                holder.seq.Rewind();
            }
            else {
                holder.seq.Pause();
                holder.boxRT.DOAnchorPosX(holder.boxRT.anchoredPosition.x + (screenWidth * xMultiplyer), boxesHide);
            }
        }

        SoundManager.Play(selected.entry.firstClick);

        // Half the canvas width, e.g. 540 for a width of 1080.
        float middleOfTheScreen = screenWidth / 2.0f;
        yield return selected.boxRT.DOAnchorPosX(middleOfTheScreen, bigBoxShow).WaitForCompletion();

        footer.text = footerLeft;

        // The button animates away while the selected box pops.
        SetButton(false);
        yield return selected.graphicsRT.DOScale(selectedPop).WaitForCompletion();

        // Control passes to the entry, which runs the punch interaction.
        selected.entry.LeftPunch();

        yield break;
    }

    // started right punch; now release pull this down
    public void LeftPunch(LootboxEntry entry) {
        footer.text = footerPulldown;
        StartCoroutine(AfterPunch());
    }

    // after the punch we just wait it is animated
    private IEnumerator AfterPunch() {
        // Pops, scales down and repositions the selected graphic in strict order before dragging
        // is allowed.
        yield return selected.graphicsRT.DOScale(afterPunchPop).WaitForCompletion();
        yield return selected.graphicsRT.DOScale(afterPunchScaleDown).WaitForCompletion();
        yield return selected.graphicsRT.DOAnchorPosY(afterPunchPosition).WaitForCompletion();

        selected.entry.EnableDrag();

        yield break;
    }

    public void DragEnd() {
        footer.text = footerReveal;
    }

    // when we go back calculate gold recieved
    public override void GoBackOneRoute() {
        // With 100 recorded in PreShow and 250 now, 150 is reported as received.
        goldRecieved.ammountRecieved = AppStateManager.Instance.GetInventory().GetCurrencyByType(StateCurrencyType.Soft).amount - goldRecieved.goldCurrent;
        SingletonBase<Router>.Instance.GoBack(GetComponent<Route>().id, goldRecieved);
    }

    /// <summary>
    /// Ties one spawned entry to its components, its wave tween and the inventory box it shows.
    /// </summary>
    private class BoxHolder {
        public GameObject box;
        public RectTransform boxRT;
        public LootboxEntry entry;
        public RectTransform graphicsRT;
        public Sequence seq; // DOTween sequence
        public StateUserBox userBox; // server's box
    }
}
