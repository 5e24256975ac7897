// Stand-in for Stan's Assets' Game Center sign-in: there is no Game Center here, so Init answers not signed in.
using System;
using UnityEngine;

public static class GameCenterManager
{
	public static event Action<SA.Common.Models.Result> OnAuthFinished;

	public static void Init()
	{
		Debug.Log("GameCenterManager.Init: not signed in");
		OnAuthFinished?.Invoke(new SA.Common.Models.Result(false));
	}
}
