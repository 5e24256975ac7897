/*
 * Deactivates every option, then activates only the one at the given index. The bool overload
 * picks index 0 for false and 1 for true.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingleObjectActivateWidget : MonoBehaviour, ISingleActivate {
    public List<GameObject> options;

    public void ActivateOption(int index) {
        foreach (GameObject obj in options) {
            obj.SetActive(false);
        }

        options[index].SetActive(true);
    }

	public void ActivateOption (bool inValue)
	{
		ActivateOption(inValue ? 1 : 0);
	}
}
