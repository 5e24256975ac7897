/*
 * Shows the result of a premium purchase: the good or bad object depending on success, plus the
 * amount. On success it replays an optional effects object.
 */
using UnityEngine;
using TMPro;

public class PremiumPurchaseWidget : MonoBehaviour
{

    public GameObject good;
    public GameObject bad;
    public TextMeshProUGUI amountText;
    public GameObject particlesAndSound;


    public void OpenDialog(bool success, int amount = 0)
    {
        amountText.text = amount.ToString();
        good.SetActive(success);
        bad.SetActive(!success);
        gameObject.SetActive(true);

        // Deactivating and then reactivating the effects object sends it through enable again, so
        // its effects replay on every successful open even if it was still active.
        if(success && particlesAndSound != null)
        {
            particlesAndSound.SetActive(false);
            particlesAndSound.SetActive(true);
        }

    }

    public void CloseDialog()
    {
        gameObject.SetActive(false);
    }

    void Awake()
    {
        // Keeps the effects off until the first successful open. OnDisable turns them off again
        // when the dialog closes.
        if (particlesAndSound != null)
        {
            particlesAndSound.SetActive(false);
        }
    }

    private void OnDisable()
    {
        if (particlesAndSound != null)
        {
            particlesAndSound.SetActive(false);
        }
    }

}
