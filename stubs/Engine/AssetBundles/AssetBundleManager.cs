// Stand-in for the game's AssetBundleManager (customised from Unity's sample): levels go to SceneManager, assets load as blank assets of the type asked for.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	public class AssetBundleManager : MonoBehaviour
	{
		static readonly Dictionary<(string, string, Type), UnityEngine.Object> loaded = new Dictionary<(string, string, Type), UnityEngine.Object>();
		public static string BaseDownloadingURL { get; set; } = "";

		public static void SetSourceAssetBundleDirectory(string relativePath) => BaseDownloadingURL = relativePath;

		/// <summary>Nothing to download here: the manifest is ready at once.</summary>
		public static AsyncOperation Initialize()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		public static AsyncOperation LoadLevel(string assetBundleName, string levelName, bool isAdditive) =>
			SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);

		public static UnityEngine.Object LoadAssetWithName(string assetBundleName, string assetName, Type type) =>
			LoadAssetWithName(assetBundleName, assetName, type, false);
		public static UnityEngine.Object LoadAssetWithName(string assetBundleName, string assetName, Type type, bool unloadBundle)
		{
			if (!loaded.TryGetValue((assetBundleName, assetName, type), out UnityEngine.Object o) || !o)
				loaded[(assetBundleName, assetName, type)] = o = Resources.Blank(assetName, type);
			return o;
		}
	}
}
