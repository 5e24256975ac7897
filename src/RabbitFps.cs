/*
 * Shows the frame rate on a TextMeshPro label: a coroutine started on enable counts frames over
 * each real-time wait of `frequency` seconds, then writes the whole-number rate plus a suffix for
 * the canvas render mode.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public class RabbitFps : MonoBehaviour
{
    protected float accum = 0.0f;
    protected float frames = 0;
    protected float timeleft;
    public TMPro.TextMeshProUGUI text;
    public float frequency = 0.5f;

    protected float updateInterval = 0.5F;
    public int FramesPerSec { get; protected set; }

    private void Start()
    {
        timeleft = updateInterval;
    }

    private void OnEnable()
    {
        // Stops any running loop first, so enabling the component again never leaves two loops
        // writing to the label.
        StopAllCoroutines();
        StartCoroutine(FPS());
    }

    private IEnumerator FPS()
    {
        StringBuilder tmpSt = new StringBuilder(string.Empty);

        while (true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            // Real-time waiting keeps the sampling interval unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(frequency);

            var timeSpan = Time.realtimeSinceStartup - lastTime;
            var frameCount = Time.frameCount - lastFrameCount;

            tmpSt.Length = 0;
            tmpSt.Capacity = 0;
            // For example, 30 frames over 0.5 seconds gives 60; the int cast drops any fraction.
            tmpSt.Append(((int)(frameCount / timeSpan)).ToString());

            if (text.canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                tmpSt.Append(" O");
            }
            else if (text.canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                tmpSt.Append(" S");
            }

            text.text = tmpSt.ToString();
        }
    }

}
