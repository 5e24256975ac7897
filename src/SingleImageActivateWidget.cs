/*
 * Shows one sprite from a list on the attached Image, chosen by index. The bool overload maps
 * false to 0 and true to 1. The Image is fetched lazily, so calls made before Awake also work.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Image))]
public class SingleImageActivateWidget : MonoBehaviour, ISingleActivate {
    public List<Sprite> options;
    private Image myImage;

    void Awake() {
        SetupMyImage();
    }
    
    void SetupMyImage() {
        if (myImage == null) {
            myImage = GetComponent<Image>();
        }
    }

	public void ActivateOption(int index) {
        SetupMyImage();
        myImage.sprite = options[index];
	}

	public void ActivateOption (bool inValue)
	{
		ActivateOption(inValue ? 1 : 0);
	}

}
