using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Handles the little text canvas in the bottom right corner that is used as a short instruction sheet
/// </summary>
public class ForDummiesCanvas : MonoBehaviour {
	public RectTransform rabbitPanel;
	public Text rabbitText;

	private Canvas myCanvas;

	public float showDuration = 0.3f;
	public Ease showEase = Ease.InBounce;
	public float hideDuration = 0.3f;
	public Ease hideEase = Ease.InBounce;

	// Use this for initialization
	void Awake () {
		myCanvas = GetComponent<Canvas> ();
	}

	void Start() {
		// A zero duration snaps the panel off-screen before it is first seen.
		HideRabbitPanel (0f);
	}
	
	// Update is called once per frame
	void Update () {
		//If the worldCamera does not exist, find it
		if (myCanvas.worldCamera == null) {
			myCanvas.worldCamera = Camera.main;
		}
	}

	public void SetText(string inText) {
		rabbitText.text = inText;
	}

	public void ShowRabbitPanel(float duration = -1f) {
		float d = showDuration;
		// A duration of -1 means use showDuration; any other value, including 0, overrides it.
		if (duration != -1f)
			d = duration;

		rabbitPanel.gameObject.SetActive (true);

		//For posterity, moving into view from -width (aka fully outside scene) but at 0 height
		rabbitPanel.DOAnchorPosX(0f, d).SetUpdate(UpdateType.Normal, true);
	}

	public void HideRabbitPanel(float duration = -1f) {
		float d = hideDuration;
		if (duration != -1f)
			d = duration;
		
		// The panel moves one full width left of its anchor, so it sits just out of view. It stays
		// active, and the true flag makes the tween run on unscaled time, so it also plays while
		// paused.
		rabbitPanel.DOAnchorPosX(-rabbitPanel.rect.width, d).SetUpdate(UpdateType.Normal, true);
	}

	public static ForDummiesCanvas inst() { return GameObject.Find ("ForDummiesCanvas").GetComponent<ForDummiesCanvas> (); }
}
