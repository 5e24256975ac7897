/*
 * Lets the player browse skins one at a time through NextSkin, PreviousSkin or swipes. The browsed
 * spine ID is kept in displayedSkinID, apart from the saved selection in Data. Each change goes
 * through UpdateSkin, which refills the texts, rebuilds the skeleton with the browsed skin,
 * replaces the trail and sets the button state. SelectSkin saves the browsed ID and broadcasts a
 * SkinSelected event, and every enable resets browsing to the saved selection.
 */
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SkinChangeWidget : MonoBehaviour, ISwiperListener
{
    public SkeletonAnimation rabbit;
    public SingleObjectActivateWidget selectedSingleObject;
    public Text skinNameText;
    public Text skinInfoText;
    public Text skinCostText;
    public Text diamondsText;
    public SingleObjectActivateWidget skinButtons;
    public GameObject trailHolder;

    /// <summary>
    /// Each value is cast to int and passed to skinButtons.ActivateOption to choose which button
    /// option is active.
    /// </summary>
    private enum SkinButtonState
    {
        Selected = 0,
        ReadyToBeSelected = 1,
        Locked = 2
    }

    /// <summary>
    /// Spine ID now shown, which differs from the saved selection while the player browses without
    /// selecting.
    /// </summary>
    private string displayedSkinID = string.Empty;

    private void Awake()
    {
        displayedSkinID = Data.GetSelectedSkinID();
    }

    private void Start()
    {
        UpdateSkin();
    }

    private void OnEnable()
    {
        // On first activation OnEnable runs before Start, so UpdateSkin runs twice; later enables
        // drop any unsaved browsing.
        displayedSkinID = Data.GetSelectedSkinID();
        UpdateSkin();
    }

    private void RefreshDiamondCount()
    {
    }

    public void NextSkin()
    {
        SkinData data = GlobalSettings.Instance.GetNextSkinData(displayedSkinID);

        // When no skin data comes back, the displayed skin stays as it was and only an error is
        // logged.
        if (data == null)
        {
            Debug.LogError("Cannot get NEXT SKIN DATA!");
            return;
        }

        displayedSkinID = data.spineID;
        UpdateSkin();
    }

    public void PreviousSkin()
    {
        SkinData data = GlobalSettings.Instance.GetPrevSkinData(displayedSkinID);

        if (data == null)
        {
            Debug.LogError("Cannot get PREV SKIN DATA!");
            return;
        }

        displayedSkinID = data.spineID;

        UpdateSkin();
    }

    public void UpdateSkin()
    {
        // The fields are read without a null check, so displayedSkinID is expected to name a known
        // skin.
        SkinData data = GlobalSettings.Instance.GetSkinDataFromSpineID(displayedSkinID);

        skinNameText.text = data.skinName;
        skinInfoText.text = data.description;
        skinCostText.text = data.skinCost.ToString();

        // Setting initialSkinName and then calling Initialize(true) rebuilds the skeleton so the
        // new skin takes effect.
        rabbit.initialSkinName = displayedSkinID;
        rabbit.Initialize(true);

        SetTrail();

        RefreshDiamondCount();
        UpdateSkinButtons();
    }

    public virtual void SetTrail()
    {
        SkinData data = GlobalSettings.Instance.GetSkinDataFromSpineID(displayedSkinID);
        bool foundOriginalTrail = false;
        Vector3 originalPosition = Vector3.zero;
        Quaternion originalRotation = Quaternion.identity;
        Vector3 originalScale = Vector3.zero;
        // Each old trail under trailHolder is destroyed after its local position, rotation and
        // scale are copied; with no child at all the new trail keeps zero scale.
        foreach (Transform child in trailHolder.transform) {
            if (!foundOriginalTrail) {
                originalScale = child.transform.localScale;
                originalRotation = child.transform.localRotation;
                originalPosition = child.transform.localPosition;
            }
            // Destroy is deferred to the end of the frame, so destroying children inside this loop
            // does not disturb the iteration.
            Destroy(child.gameObject);
        }
        GameObject newTrail = Instantiate(data.trail, originalPosition, originalRotation);
        // With worldPositionStays false, the position and rotation given to Instantiate become
        // local values under trailHolder.
        newTrail.transform.SetParent(trailHolder.transform, false);
        newTrail.transform.localScale = originalScale;
        newTrail.GetComponent<Renderer>().sortingLayerName = "control";
        newTrail.GetComponent<Renderer>().sortingOrder = 119;
        ParticleSystem.MainModule sm = newTrail.GetComponent<ParticleSystem>().main;
        // Two constants make each particle pick a random start size between 0.35 and 0.8.
        sm.startSize = new ParticleSystem.MinMaxCurve( 0.35f, 0.8f );
        newTrail.SetActive(true);
    }

    private void UpdateSkinButtons()
    {
        SkinData data = GlobalSettings.Instance.GetSkinDataFromSpineID(displayedSkinID);
        if (data == null) {
            Debug.LogError("SkinData is null!");
            skinButtons.ActivateOption((int) SkinButtonState.Locked);
        }

        // Selected is checked first, so the saved skin shows as Selected whatever its lock flag;
        // otherwise locked skins show Locked and the rest ReadyToBeSelected.
        if (Data.GetSelectedSkinID() == displayedSkinID) {
            skinButtons.ActivateOption( (int)SkinButtonState.Selected );
        } else if ( Data.GetSkinLocked( displayedSkinID ) ) {
            skinButtons.ActivateOption( (int)SkinButtonState.Locked );
        } else {
            skinButtons.ActivateOption((int) SkinButtonState.ReadyToBeSelected);
        }
    }

    public void SelectSkin()
    {
        // Saving before UpdateSkin lets UpdateSkinButtons see the new selection and show the
        // Selected option.
        Data.SetSelectedSkinID( displayedSkinID );
        UpdateSkin();
        EventManager.Instance.SendGameMessage( new GameEvent( GameEvent.Type.SkinSelected, displayedSkinID ) );
    }

    public int GetSelectedSkin()
    {
        return 1;
    }

    public string GetSelectedSkinName()
    {
        // Returns the browsed ID, which matches the saved selection only after SelectSkin or an
        // enable.
        return displayedSkinID;
    }

    #region ISwiperListener implementation

    public void OnSwipeLeft()
    {
        NextSkin();
    }

    public void OnSwipeRight()
    {
        PreviousSkin();
    }

    public void Offset( Vector2? offset )
    {
    }
    #endregion

    public void BuySkin()
    {
    }
}
