/*
 * On each enable, shows the name of the user's selected skin. It reads the selected skin from app
 * state and looks up that skin's data by its name.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Skin story for profile panel
/// </summary>

public class ProfilePanelSkin : MonoBehaviour
{
    public TextMeshProUGUI skinNameFlag;

    public SkinData skinData;
    StateUserSkin userSkin;
    public void OnEnable()
    {
        userSkin = AppStateManager.Instance.GetSkinList().selectedSkin;
        skinData = SingletonBase<GlobalSettings>.Instance.GetSkinDataFromSpineID(userSkin.skin.name);

        skinNameFlag.text = skinData.skinName;
    }

}
