/*
 * Applies a named skin to the Spine component on the same object. The name comes from the player's
 * selected skin when useSelectedSkin is set, from the inventory's best box skin when useBestBox is
 * set, or from initialSkinName. OnEnable registers the matching listeners and OnDisable removes
 * them, so later selection or box changes redraw the skin. Every path stores the name in
 * mySkinName and ends in DrawSkin, which applies it a moment later in a coroutine.
 */
using System.Collections;
using System.Linq;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules;
using UnityEngine;

public class SpineSkinController : MonoBehaviour
{
	/// <summary>
	/// Last requested skin name; DrawSkin does nothing while it is null or empty.
	/// </summary>
	private string mySkinName = null;

	public bool useSelectedSkin = false;
	public bool useBestBox = false;

	public string initialSkinName = null;

	void Start()
	{
		Init();
	}

	void OnBoxUpdate()
	{
		SetSkin( AppStateManager.Instance.GetInventory().GetBestBoxSkinId() );
	}

	void OnEnable()
	{
		if ( useBestBox ) {
			AppStateManager.Instance.GetInventory().AddBoxUpdateListener( OnBoxUpdate );
			SetSkin( AppStateManager.Instance.GetInventory().GetBestBoxSkinId() );
		}

		// With both flags set, the box skin is set first and OnSkinSelection then replaces
		// mySkinName.
		if ( useSelectedSkin ) {
			AppStateManager.Instance.GetSkinList().AddSkinChangeListener( OnSkinSelection );
			OnSkinSelection();
		} else {
			// On the first enable mySkinName is still null here, so nothing is drawn until Start
			// calls Init.
			if ( useBestBox == false ) {
				DrawSkin();
			}
		}
	}

	void OnDisable()
	{

		if ( useSelectedSkin ) {
			AppStateManager.Instance.GetSkinList().RemoveSkinChangeListener( OnSkinSelection );
		}

		if ( useBestBox ) {
			AppStateManager.Instance.GetInventory().RemoveBoxUpdateListener( OnBoxUpdate );
		}
	}

	void OnSkinSelection()
	{
		if ( useSelectedSkin )
		{
			if ( AppStateManager.Instance.GetSkinList() != null && AppStateManager.Instance.GetSkinList().selectedSkin != null ) {
				mySkinName = AppStateManager.Instance.GetSkinList().selectedSkin.skin.name;
				DrawSkin();
			}
		}

		// initialSkinName is applied after the selected skin, so it wins: with selected skin "A"
		// and initialSkinName "B", both coroutines resume, read mySkinName as "B" and apply "B".
		if ( string.IsNullOrEmpty( initialSkinName ) == false )
		{
            mySkinName = initialSkinName;
				DrawSkin();
		}
	}

	private void Init()
	{
        OnSkinSelection();
	}

	public void SetSkin( string inSkinName )
	{
		mySkinName = inSkinName;
		DrawSkin();
	}

	public void SetCurrentUserSkin()
	{
		if ( AppStateManager.Instance.GetSkinList() != null && AppStateManager.Instance.GetSkinList().selectedSkin != null ) {
			mySkinName = AppStateManager.Instance.GetSkinList().selectedSkin.skin.name;
		}
		DrawSkin();
	}

	public void DrawSkin()
	{
		// StartCoroutine fails on an inactive object, so the request is dropped and the next
		// enable redraws it.
		if ( gameObject.activeInHierarchy == false ) {
			return;
		}

		if ( string.IsNullOrEmpty( mySkinName ) ) {
			return;
		}

		StartCoroutine( _DrawSkin() );
	}

	IEnumerator _DrawSkin()
	{
		// Fixed steps do not advance while timeScale is 0, so a short real-time wait is used
		// instead of WaitForFixedUpdate.
		if ( Time.timeScale == 0 ) {
			yield return new WaitForSecondsRealtime(0.02f);
		} else {
			yield return new WaitForFixedUpdate();
		}


		// The components are tried in order, multi-object graphic, graphic, then animation, and
		// only the first one found is skinned.
		SkeletonGraphicMultiObject skeletonGraphicMulti = GetComponent<SkeletonGraphicMultiObject>();
		if ( skeletonGraphicMulti != null ) {
            ExposedList<Skin> skins = skeletonGraphicMulti.SkeletonDataAsset.GetSkeletonData( true ).Skins;
			// GetMySkin reads mySkinName when the coroutine resumes, so a SetSkin made during the
			// wait decides the skin; a name with no match gives null, and reading its name then
			// throws.
			Skin mySkin = GetMySkin( skins );
			string name = mySkin.name;
			skeletonGraphicMulti.Skeleton.SetSkin( mySkin );
			// SetSlotsToSetupPose resets the attachments to those of the new skin, and Apply then
			// poses the skeleton with the current animation again.
			skeletonGraphicMulti.Skeleton.SetSlotsToSetupPose();
			skeletonGraphicMulti.AnimationState.Apply( skeletonGraphicMulti.Skeleton );
            yield break;
		}

		SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
		if ( skeletonGraphic != null ) {
			ExposedList<Skin> skins = skeletonGraphic.SkeletonDataAsset.GetSkeletonData( true ).Skins;
			Skin mySkin = GetMySkin( skins );
			string name = mySkin.name;
			skeletonGraphic.Skeleton.SetSkin( mySkin );
			skeletonGraphic.Skeleton.SetSlotsToSetupPose();
			skeletonGraphic.AnimationState.Apply( skeletonGraphic.Skeleton );
			yield break;
		}

        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        if (skeletonAnimation != null)
        {
            ExposedList<Skin> skins = skeletonAnimation.SkeletonDataAsset.GetSkeletonData(true).Skins;
            Skin mySkin = GetMySkin(skins);
            string name = mySkin.name;
            skeletonAnimation.Skeleton.SetSkin(mySkin);
            skeletonAnimation.Skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            yield break;
        }

        Debug.LogError("Missing SkeletongGraphic/Multi component for SpineSkinController on object:" + gameObject.name);

        yield break;
    }

    private Skin GetMySkin( ExposedList<Skin> sl )
    {

        // Names are compared exactly, and with duplicate names the first match wins.
        return sl.FirstOrDefault(( Skin skin ) => {
            return skin.name == mySkinName;
        });
    }
}
