/*
 * Binds a toggle to the shared music-enabled setting. Each time the widget is enabled, the toggle
 * is set from the setting, and SetMusic writes the toggle's value back.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MusicToggleWidget : MonoBehaviour
{
    private Toggle myToggle;

    void Awake()
    {
        myToggle = GetComponent<Toggle>();
    }

    void OnEnable()
    {
        myToggle.isOn = DataStructures.settingsController.musicEnabled;

    }

    public void SetMusic(bool value)
    {
        DataStructures.settingsController.musicEnabled = value;
    }
}
