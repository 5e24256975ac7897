// Stand-in for spine-unity's components (SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation, SkeletonAnimator, SkeletonGraphic, SkeletonGraphicMultiObject) and its inspector attributes: a skeleton and its animation state, advanced each Update; nothing is drawn.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
	/// <summary>Holds the skeleton data: the "default" skin and the skins the host says the exported data holds; skins and animations
	/// are also added by name as they are asked for.</summary>
	public class SkeletonDataAsset : UnityEngine.Object
	{
		public float defaultMix;
		SkeletonData skeletonData;
		AnimationStateData stateData;
		static string[] exportedSkins = new string[0];

		/// <summary>Host API (not in spine-unity): the names of the skins that the exported skeleton data holds.</summary>
		public static void RegisterSkins(params string[] names) => exportedSkins = names;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (skeletonData == null)
			{
				skeletonData = new SkeletonData { name = name, defaultSkin = new Skin("default") };
				skeletonData.skins.Add(skeletonData.defaultSkin);
				foreach (string skin in exportedSkins) skeletonData.FindSkin(skin);
			}
			return skeletonData;
		}

		public AnimationStateData GetAnimationStateData() => stateData ??= new AnimationStateData(GetSkeletonData(false)) { DefaultMix = defaultMix };

		public void Clear() { skeletonData = null; stateData = null; }
	}

	static class Skeletons
	{
		/// <summary>Not built yet, or built for the component this one was copied from.</summary>
		internal static bool Stale(Skeleton skeleton, int builtFor, UnityEngine.Object component) => skeleton == null || builtFor != component.GetInstanceID();

		internal static Skeleton Build(ref SkeletonDataAsset asset, string skinName)
		{
			if (asset == null) asset = new SkeletonDataAsset { name = "SkeletonData" };
			var skeleton = new Skeleton(asset.GetSkeletonData(false));
			skeleton.SetSkin(string.IsNullOrEmpty(skinName) ? "default" : skinName);
			skeleton.SetSlotsToSetupPose();
			return skeleton;
		}

		internal static void Step(AnimationState state, Skeleton skeleton, float delta)
		{
			state.Update(delta);
			state.Apply(skeleton);
		}
	}

	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public bool valid;
		public Skeleton skeleton;
		protected int builtFor;

		public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

		protected virtual void Awake() => Initialize(false);

		/// <summary>Builds the skeleton from the data with initialSkinName; overwrite builds it anew even when there is one.</summary>
		public virtual void Initialize(bool overwrite)
		{
			if (!overwrite && !Skeletons.Stale(skeleton, builtFor, this)) return;
			skeleton = Skeletons.Build(ref skeletonDataAsset, initialSkinName);
			builtFor = GetInstanceID();
			valid = true;
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public AnimationState state;
		public float timeScale = 1f;
		/// <summary>Advances with unscaled time, so it keeps playing while the game's time scale is 0.</summary>
		public bool timeScaleIndependent;

		public AnimationState AnimationState { get { Initialize(false); return state; } }

		/// <summary>A new skeleton comes with a new animation state.</summary>
		public override void Initialize(bool overwrite)
		{
			if (!overwrite && !Skeletons.Stale(skeleton, builtFor, this)) return;
			base.Initialize(true);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
		}

		protected virtual void Update()
		{
			if (!Skeletons.Stale(skeleton, builtFor, this))
				Skeletons.Step(state, skeleton, (timeScaleIndependent ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
		}
	}

	/// <summary>Posed by an Animator; has no animation state of its own.</summary>
	public class SkeletonAnimator : SkeletonRenderer { }

	public class SkeletonGraphic : MaskableGraphic
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public float timeScale = 1f;
		public bool unscaledTime, freeze;
		Skeleton skeleton;
		AnimationState state;
		int builtFor;

		public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public AnimationState AnimationState { get { Initialize(false); return state; } }
		public bool IsValid => skeleton != null;

		protected virtual void Awake() => Initialize(false);

		public void Initialize(bool overwrite)
		{
			if (!overwrite && !Skeletons.Stale(skeleton, builtFor, this)) return;
			skeleton = Skeletons.Build(ref skeletonDataAsset, initialSkinName);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			builtFor = GetInstanceID();
		}

		protected virtual void Update()
		{
			if (!freeze && !Skeletons.Stale(skeleton, builtFor, this))
				Skeletons.Step(state, skeleton, (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
		}
	}

	public class SpineAnimation : PropertyAttribute
	{
		public SpineAnimation(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
	}

	public class SpineSkin : PropertyAttribute
	{
		public SpineSkin(string startsWith = "", string dataField = "", bool includeNone = true, bool fallbackToTextField = false) { }
	}
}

namespace Spine.Unity.Modules
{
	/// <summary>A UI skeleton drawn over several objects; as SkeletonGraphic, it keeps a skeleton and an animation state.</summary>
	public class SkeletonGraphicMultiObject : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName = "default";
		public float timeScale = 1f;
		public bool unscaledTime;
		Skeleton skeleton;
		AnimationState state;
		int builtFor;

		public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public AnimationState AnimationState { get { Initialize(false); return state; } }

		protected virtual void Awake() => Initialize(false);

		public void Initialize(bool overwrite)
		{
			if (!overwrite && !Skeletons.Stale(skeleton, builtFor, this)) return;
			skeleton = Skeletons.Build(ref skeletonDataAsset, initialSkinName);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
			builtFor = GetInstanceID();
		}

		protected virtual void Update()
		{
			if (!Skeletons.Stale(skeleton, builtFor, this))
				Skeletons.Step(state, skeleton, (unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
		}
	}
}
