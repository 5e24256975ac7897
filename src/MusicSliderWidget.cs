/*
 * Drives a volume slider for either music or sound effects, as chosen by soundsInsteadOfMusic.
 * Start scales the stored 0–1 volume up to the slider's range. ValueChanged scales it back down,
 * updates the label and the channel's enabled flag, and pushes the volume to the sound manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MusicSliderWidget : MonoBehaviour
{
    public TextMeshProUGUI numText;
   
   [Space]
    public bool soundsInsteadOfMusic;

    private Slider mySlider;
    private float maxValue;

 
    void Awake()
    {
        mySlider = GetComponent<Slider>();
        // Cached so that Start and ValueChanged can convert between slider units and 0–1. For
        // example, maxValue 100 with a stored volume of 0.4 puts the slider at 40.
        maxValue = mySlider.maxValue;
    }

    void Start()
    {
		if (soundsInsteadOfMusic)
		{
            mySlider.value = Data.GetSoundsVolume() * maxValue;
		}
		else
		{
            mySlider.value = Data.GetMusicVolume() * maxValue;
        }

    }

    public void ValueChanged(float value)
    {
        // The label truncates toward zero, so 37.8 shows as 37.
        numText.text = ((int)value).ToString();
        
		// Zero also turns the channel's enabled flag off, and any nonzero value turns it back on.
		// For effects, a click plays at the new volume.
		if (value == 0)
		{
			if (soundsInsteadOfMusic)
			{
				DataStructures.settingsController.fxEnabled = false;
                SoundManager.Instance.SetFxMasterVolume01(0.0f);
			}
			else
			{
				DataStructures.settingsController.musicEnabled = false;
				SoundManager.Instance.SetMusicMasterVolume01(value);
			}
		}
		else
		{
			// Converts slider units back to 0–1; for example, 40 of 100 gives 0.4.
			float value01 = value / maxValue;
			
			if (soundsInsteadOfMusic)
			{
				DataStructures.settingsController.fxEnabled = true;
				SoundManager.Instance.SetFxMasterVolume01(value01);
                SoundManager.Play(SoundEventType.Click);
			}
			else
			{
				DataStructures.settingsController.musicEnabled = true;
				SoundManager.Instance.SetMusicMasterVolume01(value01);
			}
		}
    }
}
