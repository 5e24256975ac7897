/*
 * Event arguments naming a UI event type, with an untyped parameter whose meaning depends on that
 * type.
 */
using System;

[Serializable]
public class UIEvent : EventArgs
{
	public enum Type
	{
		SetCanvasModeOverlay,
		SetCanvasModeScreenSpace,
		FadeOutPlayPanels,
		ShowFps,
		TransitionFadeIn,
		TransitionFadeOut,
		WaitingForNetwork,
		PlayPanelShown,
		ShowPauseButtonForDummies,
		RefreshCanvasSorting,
		ShowXp,
		ShowLootboxRecieved,
		ShowFakeAd,
		ShowAchievementCompleted,
		StartGame,
		SetControlsButtonEnabled,

	}

	/// <summary>
	/// Stays null when the single-argument constructor is used; receivers cast it to whatever their
	/// event type expects.
	/// </summary>
	public object	param;

	public Type		eventType;

	public UIEvent(Type inType)
	{
		eventType	= inType;
	}

	public UIEvent(Type inType, object inParam)
	{
		eventType	= inType;
		param		= inParam;
	}
}
