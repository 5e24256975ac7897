/*
 * Panel with three icon slots, each shown filled or empty, that animates its rect around a
 * shooting phase. StartShootingPhase raises the panel to y 30 at full scale, and StopShootingPhase
 * returns it to y 0 at half scale. CannotShoot plays a red shake that a flag keeps from
 * overlapping, and FadeOut fades and shrinks the panel before calling HideAll(-1). Tweens use
 * SetUpdate(true), so they keep running when Time.timeScale is 0.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShoorikenWidget : PlayPanelWidget
{
	public GameObject shoor1Empty;
	public GameObject shoor2Empty;
	public GameObject shoor3Empty;
	public GameObject shoor1Full;
	public GameObject shoor2Full;
	public GameObject shoor3Full;

	private RectTransform rectTransform;
	private bool shaking;
	private float duration = 0.2f;

	protected override void Awake()
	{
		base.Awake();
		rectTransform = GetComponent<RectTransform>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		HideInstant();
	}

	/// <summary>
	/// Level events are ignored by this panel.
	/// </summary>
	protected override void LevelEventRecieved(object sender, LevelEvent e)
	{
	}

	/// <summary>
	/// ShowAll hands off to HideAll with 0.
	/// </summary>
	protected override void ShowAll()
	{
		HideAll(0);
	}

	public void FadeOut()
	{
		StartCoroutine(FadeOutAndHide());
	}

	private IEnumerator FadeOutAndHide()
	{
		canvasGroup.DOFade(0, tweenDuration);
		yield return rectTransform.DOScale(0, tweenDuration).WaitForCompletion();
		HideAll(-1);
	}

	public void StartShootingPhase()
	{
		ShowAll();
		rectTransform.DOAnchorPosY(30, duration).SetUpdate(true);
		rectTransform.DOScale(1, duration).SetUpdate(true);
	}

	public void StopShootingPhase()
	{
		rectTransform.DOAnchorPosY(0, duration).SetUpdate(true);
		rectTransform.DOScale(0.5f, duration).SetUpdate(true);
	}

	public void CannotShoot()
	{
		if (shaking)
			return;
		// Further calls are ignored until ShakeError clears the flag, one duration later.
		shaking = true;
		StartCoroutine(ShakeError());
	}

	private IEnumerator ShakeError()
	{
		Vector2 punchMod = new Vector2(0, 20);
		rectTransform.DOPunchAnchorPos(punchMod, duration).SetUpdate(true);
		rectTransform.DOScale(0.8f, duration).SetUpdate(true);
		foreach (var image in GetComponentsInChildren<Image>())
		{
			image.DOColor(Color.red, duration).SetUpdate(true);
		}

		// Waits in real time so the second half still runs while the game is paused.
		yield return new WaitForSecondsRealtime(duration);

		rectTransform.DOPunchAnchorPos(punchMod, duration).SetUpdate(true);
		rectTransform.DOScale(0.5f, duration).SetUpdate(true);
		foreach (var image in GetComponentsInChildren<Image>())
		{
			image.DOColor(Color.white, duration).SetUpdate(true);
		}

		shaking = false;
	}

	/// <summary>
	/// Resets all slots to empty and then fills the first n. Any n other than 1, 2 or 3 leaves all
	/// three slots empty.
	/// </summary>
	public void SetShoorikenCount(int n)
	{
		shoor1Full.SetActive(false);
		shoor2Full.SetActive(false);
		shoor3Full.SetActive(false);
		shoor1Empty.SetActive(true);
		shoor2Empty.SetActive(true);
		shoor3Empty.SetActive(true);
		if (n == 0)
		{

		}
		else if (n == 1)
		{
			shoor1Full.SetActive(true);
			shoor1Empty.SetActive(false);
		}
		else if (n == 2)
		{
			shoor1Full.SetActive(true);
			shoor2Full.SetActive(true);
			shoor1Empty.SetActive(false);
			shoor2Empty.SetActive(false);
		}
		else if (n == 3)
		{
			shoor1Full.SetActive(true);
			shoor2Full.SetActive(true);
			shoor3Full.SetActive(true);
			shoor1Empty.SetActive(false);
			shoor2Empty.SetActive(false);
			shoor3Empty.SetActive(false);
		}
	}
}
