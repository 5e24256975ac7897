/*
 * Asks the main camera's ProCamera2DShake to play the shake preset at index 0, and does nothing if
 * the camera has no shake component.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraShakeController : MonoBehaviour
{
    public void ShakeCamera()
    {
        ProCamera2DShake shake = Camera.main.GetComponent<ProCamera2DShake>();
        if (shake != null)
        {
            shake.Shake(0);
        }
    }
}
