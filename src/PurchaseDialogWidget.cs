/*
 * Opening always resets to the waiting view with the thank-you view hidden; closing deactivates
 * the whole dialog.
 */
using UnityEngine;

public class PurchaseDialogWidget : MonoBehaviour
{

    public GameObject waiting;
    public GameObject thankYou;


    public void OpenDialog()
    {
        waiting.SetActive(true);
        thankYou.SetActive(false);
        gameObject.SetActive(true);
    }

    public void CloseDialog()
    {
        gameObject.SetActive(false);
    }
}
