/*
 * Shows a button for leaving isForDummies levels. It appears on enable only while such a level is
 * Playing, and on ready, countdown and game start events. GoToLevelSelect hides it over 0.2
 * seconds and requests the level finish through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackToLevelSelectWidget : PlayPanelWidget
{
	private bool alreadyGoingToLevelSelect;

	protected override void OnEnable()
	{		
		if (!Application.isPlaying)
		{
			return;
		}
		
		LevelManager.AddLevelEventListener(LevelEventRecieved);
		UIRoot.AddUIListener(UIRecieved);

		if (LoadManager.Instance.currentSceneData.levelSettings != null && LoadManager.Instance.currentSceneData.levelSettings.isForDummies && LoadManager.Instance.currentSceneData.levelState == LevelState.Playing)
		{
			ShowAll();
			return;
		}
		
		HideInstant();		
	}

	protected override void ShowAll()
	{
		base.ShowAll();
		// Also makes the group clickable and lets it receive raycasts so the button responds.
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
	}

	protected override void LevelEventRecieved(object sender, LevelEvent e)
	{
		// PreLevelLoad is dropped before any scene data is read.
		if (e.type == LevelEvent.Type.PreLevelLoad)
		{
			return;
		}
		
		// Events are ignored entirely outside isForDummies levels, and no event ever hides the
		// button.
		if (LoadManager.Instance.currentSceneData == null || LoadManager.Instance.currentSceneData.levelSettings == null || !LoadManager.Instance.currentSceneData.levelSettings.isForDummies)
		{
			return;
		}
		
		print("levelevent rec:" + e.type);

		if (e.type == LevelEvent.Type.LevelReadyToStart || e.type == LevelEvent.Type.IntroCountdownStart)
		{
			ShowAll();
		}
		else if (e.type == LevelEvent.Type.GameStart)
		{
			ShowAll();
		}	
	}

	/// <summary>
	/// Left empty without calling the base, so UI events neither show nor hide this widget.
	/// </summary>
	protected override void UIRecieved(object sender, UIEvent e)
	{
		
	}
	
	public void GoToLevelSelect()
	{

		// While the flag is set a second call returns at once; the coroutine clears it.
		if (alreadyGoingToLevelSelect)
		{
			return;
		}
		
		alreadyGoingToLevelSelect = true;

		HideAll(0.2f);
		
		StartCoroutine(_QuitTutorial());
	}
	
	private IEnumerator _QuitTutorial()
	{
		var noHearts = false;
		LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.FinishLevelRequest));
		// Resets this object's time scale to 1 through TimeManager.
		TimeManager.Instance.SetMyTimeScale(gameObject, 1f, 200);
		alreadyGoingToLevelSelect = false;
		yield break;
	}
}
