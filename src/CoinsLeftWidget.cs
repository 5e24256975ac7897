/*
 * Shows coins collected against the level's coin count during play. OnEnable hides it when there
 * is no level star data, in daily challenges other than AllCoins, or when star2Coins is already
 * earned; Update also hides it in cutscene, onboarding and isForDummies levels. Update finds the
 * player's PlayerCoins through Init, then writes texts and the background color only when they
 * differ from the previous frame's values.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class CoinsLeftWidget : PlayPanelWidgetLite
{
	public ColorSwitcher backColor;
	public TextMeshProUGUI coinsLeftText;
	public TextMeshProUGUI coinsTotalText;

	/// <summary>
	/// Two-digit padding, so 7 coins show as "07".
	/// </summary>
	private string coinFormat = "{0:00}";
	private string emptyTotal = string.Empty;
	
	private LevelStars stars;

	private PlayerCoins playerCoins;

	private bool isChallenge;
	
	private int currentCoins;
	private int currentTotal;
	private RabbitColors currentColor;
	
	/// <summary>
	/// Sentinels that match no real value, so the first Update after ResetOlds writes every text
	/// and the color.
	/// </summary>
	private RabbitColors oldColor = RabbitColors.Transparent;
	private int oldCoins = -1000;
	private int oldTotal = -1000;

	protected override void Awake()
	{
		base.Awake();
		coinsLeftText.text = string.Empty;
	}
	
	private void ResetOlds()
	{
		oldCoins = -1000;
		oldTotal = -1000;
		oldColor = RabbitColors.Transparent;
	}
	
	private void OnEnable()
	{
		if (LoadManager.Instance.currentSceneData == null || LoadManager.Instance.currentSceneData.levelPlay == null || LoadManager.Instance.currentSceneData.levelPlay.GetLevelStars() == null)
		{
			HideInstant();
			return;
		}
		isChallenge = false;
		if (LoadManager.Instance.currentSceneData.levelPlayMode == LevelPlayMode.DailyChallenge)
		{
			isChallenge = true;
			if (LoadManager.Instance.currentSceneData.levelChallenge.type != StateChallengeType.AllCoins)
			{
				isChallenge = false;
				HideInstant();
				return;
			}
		}
		
		
		stars = LoadManager.Instance.currentSceneData.levelPlay.GetLevelStars();
		if (stars.star2Coins)
		{
			HideInstant();
			return;
		}

		// Clearing oldColor first makes ResetColors always apply White.
		ResetOlds();
		ResetColors();
		ShowAll(false);
	}

	private void ResetColors()
	{
		currentColor = RabbitColors.White;
		if (oldColor != currentColor)
		{
			backColor.SetColor(currentColor);
		}
	}
	
	private void SetColors()
	{
		currentColor = RabbitColors.Yellow;
		if (oldColor != currentColor)
		{
			backColor.SetColor(currentColor);
		}
	}

	public bool Init()
	{
		// Init is retried every frame until a PlayerCoins is found. Without one, or during a
		// replay, the widget hides and Init returns HideAll's result.
		if (GameObject.FindGameObjectWithTag(TAGS.PLAYER))
		{
			playerCoins = GameObject.FindGameObjectWithTag(TAGS.PLAYER).GetComponent<PlayerCoins>();
		}

		if (playerCoins == null)
		{
			return HideAll();
		}

		if (LevelLifecycleManager.IsReplay())
		{
			return HideAll();
		}

		return true;
	}

	void Update()
	{
		if (IsHidden())
		{
			return;
		}

		if (LoadManager.Instance.currentSceneData.levelSettings != null)
		{
			if (LoadManager.Instance.currentSceneData.levelSettings.isCutscene || LoadManager.Instance.currentSceneData.levelSettings.isOnboardingLevel || LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
			{
				HideInstant();
				return;
			}
		}

		if (!playerCoins)
		{
			if (!Init())
			{
				return;
			}
		}

		// Turns yellow when star2Coins becomes set during the run, outside challenges, while not
		// all stars are finished. Nothing here turns it back to White until the next enable.
		if (!isChallenge && stars.star2Coins && !stars.AllFinished())
		{
			SetColors();
		}
		
		if (playerCoins)
		{
			currentCoins = playerCoins.coins;
		}
		else
		{
			currentCoins = 0;
		}
		
		if (oldCoins != currentCoins)
		{
			coinsLeftText.text = string.Format(coinFormat, currentCoins);
		}
		
		if (LoadManager.Instance.currentSceneData.levelData != null)
		{
			currentTotal = LoadManager.Instance.currentSceneData.levelData.coinCount;
		}
		else 
		{
			// -1 marks missing level data and shows emptyTotal instead of a number.
			currentTotal = -1;
		}
		
		if (oldTotal != currentTotal)
		{
			if (currentTotal > -1)
			{
				coinsTotalText.text = string.Format(coinFormat, currentTotal);
			}
			else
			{
				coinsTotalText.text = emptyTotal;
			}
		}
		
		if (playerCoins != null && LoadManager.Instance.currentSceneData.levelData != null)
		{
			// Collecting every coin in the level also turns the background yellow.
			if (playerCoins.coins == LoadManager.Instance.currentSceneData.levelData.coinCount)
			{
				SetColors();
			}
		}
		
		// Saved last so that the next frame compares against what was just drawn.
		oldColor = currentColor;
		oldCoins = currentCoins;
		oldTotal = currentTotal;
	}
}
