/*
 * Forwards enter and exit calls to the main camera's ProCamera2DTransitionsFX. Each call fails if
 * the main camera lacks that component.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraTransitionController: MonoBehaviour
{
    public void CameraTransitionEnter()
    {
        Camera.main.GetComponent<ProCamera2DTransitionsFX>().TransitionEnter();
    }

    public void CameraTransitionExit()
    {
        Camera.main.GetComponent<ProCamera2DTransitionsFX>().TransitionExit();
    }
}
