/*
 * Steps ProCamera2D in every LateUpdate with unscaled delta time, so the camera keeps moving when
 * Time.timeScale is slowed or zero.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class CameraUnscaledTime : MonoBehaviour
{
    void LateUpdate()
    {
        ProCamera2D.Instance.Move(Time.unscaledDeltaTime);
    }
}
