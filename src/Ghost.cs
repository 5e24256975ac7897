/*
 * Starts loading the ghost opponent on demand: GetInstance calls Init while _instance is null, and
 * Init loads the ghost scene and creates an OpponentLoader only when none exists yet.
 */
using UnityEngine;

public class Ghost : Opponent
{
    public static void Init()
	{
		string bundleName = "+Ghost";
		string sceneName = "GhostScene";
		if (opponentLoader == null)
		{
			AssetBundles.AssetBundleManager.LoadLevel(Data.allLevelsBundleName, sceneName, true);
			GameObject g = new GameObject("OpponentLoader");
			g.AddComponent<Opponent.OpponentLoader>();
			opponentLoader = g.GetComponent<Opponent.OpponentLoader>();
			opponentLoader.WaitForInstance(bundleName);
		}
	}

	public static GameObject GetInstance()
	{
		if (_instance == null)
		{
			Init();
		}
		return _instance;
	}
}
