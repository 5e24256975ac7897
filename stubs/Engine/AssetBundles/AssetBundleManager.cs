// Stand-in for the game's AssetBundleManager (customised from Unity's sample): levels go to SceneManager, assets are what the host registers, else blank assets of the type asked for.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	public class AssetBundleManager : MonoBehaviour
	{
		static readonly Dictionary<(string, string, Type), UnityEngine.Object> loaded = new Dictionary<(string, string, Type), UnityEngine.Object>();
		static readonly Dictionary<(string, string), Func<UnityEngine.Object>> registered = new Dictionary<(string, string), Func<UnityEngine.Object>>();
		public static string BaseDownloadingURL { get; set; } = "";

		public static void SetSourceAssetBundleDirectory(string relativePath) => BaseDownloadingURL = relativePath;

		/// <summary>Host API (not in Unity): the asset a bundle holds under that name, made by build on its first load.
		/// A GameObject build returns (build it inactive, so no script wakes) becomes a prefab with its whole tree.</summary>
		public static void RegisterAsset(string assetBundleName, string assetName, Func<UnityEngine.Object> build) =>
			registered[(assetBundleName, assetName)] = build;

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
				loaded[(assetBundleName, assetName, type)] = o = registered.TryGetValue((assetBundleName, assetName), out var build)
					? Resources.Prefab(build()) : Resources.Blank(assetName, type);
			return o;
		}
	}
}
