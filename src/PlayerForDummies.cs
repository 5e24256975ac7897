/*
 * Tutorial input mode for flagged levels: instead of aiming freely, the player taps marked
 * targets. A grapple target starts the grapple on press, and a release while idle or wall sliding
 * jumps straight at the tapped target. Between steps the player's own time scale is set to 0 and a
 * panel shows the next hint from DummiesHolder. WaitForStateOrStop and ShowNextText run as
 * coroutines on the Player and coordinate through busyInAnim, cancelAnim, waitingForPauseEvent and
 * interrupt, which input, trigger entries and pause events set.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class Player
{
    public class PlayerForDummies : PlayerExt
	{
        private DummiesHolder dummiesHolder;

        /// <summary>
        /// Extra wait after landing idle before the next hint is shown.
        /// </summary>
        private float waitAfterIdle = 0.3f;
        /// <summary>
        /// Set when a hint asks for the pause button; cleared by the LevelPaused event.
        /// </summary>
        private bool waitingForPauseEvent = false;
        /// <summary>
        /// True while WaitForStateOrStop runs; input is then limited to releasing a grapple.
        /// </summary>
        private bool busyInAnim = false;
        /// <summary>
        /// Set by a grapple release or by pausing, to wake WaitForStateOrStop.
        /// </summary>
        private bool cancelAnim = false;
        /// <summary>
        /// Trigger whose stopAfter WaitForStateOrStop waits out on a cancel before the next hint.
        /// </summary>
        private ForDummiesTrigger interrupt = null;

        public PlayerForDummies(Player parent) : base(parent)
        {
            player = parent;
        }

        /// <summary>
        /// Must run before ParseInputForDummies: it finds the scene's DummiesHolder and builds its
        /// list.
        /// </summary>
        public void Start()
        {
            dummiesHolder = FindObjectOfType<DummiesHolder>();
            dummiesHolder.SetupList();
        }

        public void ParseInputForDummies()
		{
            if (Input.GetKeyDown(KeyCode.Space))
            {
                SingletonBase<LoadManager>.Instance.RestartCurrentLevel(
                    SingletonBase<LoadManager>.Instance.currentSceneData.playMode,
                    false,
                    false,
                    SingletonBase<LoadManager>.Instance.currentSceneData.levelPlayMode);
            }

            // Pre-game phase: shows the next hint at once and requests the game start; this
            // repeats every frame until GameStart clears gameReadyToStart.
            if (player.gameReadyToStart)
            {
                player.StartCoroutine(ShowNextText(dummiesHolder.GetNextForDummies(), false));
                // START GAME REQUEST
                LevelManager.SendLevelEvent(new LevelEvent(LevelEvent.Type.StartTheGameRequest, null));
                player.lastIdlePosition = player.transform.position;
                return;
            }
            else if (this.waitingForPauseEvent && !this.busyInAnim)
            {
                // StartCoroutine runs the wait up to its first yield, which already sets
                // busyInAnim, so it starts only once.
                player.StartCoroutine(WaitForStateOrStop());
            }

            // While busy, only a grapple release is handled, and it cancels the wait.
            if (this.busyInAnim)
            {
                if (Input.GetMouseButtonUp(0) && player.state == PLAYERSTATE.GRAPPLED)
                {
                    player.grapple.StopGrappling();
                    player.SendPlayerEvent(PlayerEvent.Type.PlayerGrappleRelease);
                    player.eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.GrappleRelease);
                    this.cancelAnim = true;
                }
                return;
            }

            if (InputManager.playerInputDisabled)
            {
                player.inputBuffer.StopBuffer();
                return;
            }

            Vector3 mouseWorld = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mouseWorld.z = 0;
            Color? tapIndicatorColor = null;
            Debug.DrawLine(player.rBody.position, mouseWorld);

            if (Input.GetMouseButtonDown(0))
            {
                // Pressing on a grapple target grapples to it, lifts the freeze, waits for the
                // move to finish and removes the target through dummiesHolder.
                ForDummies overlappedForDummies = GetOverlappedForDummies(mouseWorld);
                if (overlappedForDummies != null && overlappedForDummies.isGrapple)
                {
                    player.grapple.StartGrappling(overlappedForDummies.transform.position);
                    SingletonBase<TimeManager>.Instance.DeleteMyTimeScaleValue(player.gameObject);
                    player.StartCoroutine(WaitForStateOrStop(overlappedForDummies.stopAfter));
                    dummiesHolder.Destroy(overlappedForDummies);
                }
            }

            if (Input.GetMouseButtonUp(0))
            {

                // Releasing while idle or wall sliding jumps from rest straight at any tapped
                // target with DoJump's normal impulse, then lifts the freeze and removes the
                // target.
                if (player.state == PLAYERSTATE.IDLE || player.state == PLAYERSTATE.WALL_SLIDING)
                {
                    {
                        player.grapple.StopGrappling();
                        player.SendPlayerEvent(PlayerEvent.Type.PlayerGrappleRelease);
                        player.eventRecorder.SaveControlEvent(ACTIONCONTROLSTATE.GrappleRelease);

                        ForDummies overlappedForDummies = GetOverlappedForDummies(mouseWorld);
                        if (overlappedForDummies != null)
                        {
                            player.rBody.velocity = Vector2.zero;
                            player.DoJump(overlappedForDummies.transform.position - (Vector3)player.rBody.position);

                            SingletonBase<TimeManager>.Instance.DeleteMyTimeScaleValue(player.gameObject);
                            player.StartCoroutine(WaitForStateOrStop(overlappedForDummies.stopAfter));
                            dummiesHolder.Destroy(overlappedForDummies);
                        }
                    }
                }
            }

            if (tapIndicatorColor != null)
            {
                player.CreateToucher(player.inputBuffer.worldPosition, tapIndicatorColor);
            }
        }

        private ForDummies GetOverlappedForDummies(Vector3 mouseWorld)
        {
            // Trigger colliders count only for this query, and the global setting is restored on
            // both returns. Only colliders tagged as tap targets that are the first child of their
            // parent qualify, and the first one with a ForDummies component wins.
            bool isSwitchEnabled = Physics2D.queriesHitTriggers;
            Physics2D.queriesHitTriggers = true;
            Collider2D[] collidersHit = Physics2D.OverlapCircleAll(mouseWorld, player.forDummiesRadius);

            foreach (Collider2D colliderHit in collidersHit)
            {
                if (colliderHit.tag == TAGS.FOR_DUMMIES_TAP && colliderHit.transform.GetSiblingIndex() == 0)
                {
                    ForDummies forDummies = colliderHit.GetComponent<ForDummies>();
                    if (forDummies != null)
                    {
                        Physics2D.queriesHitTriggers = isSwitchEnabled;
                        return forDummies;

                    }
                }
            }

            Physics2D.queriesHitTriggers = isSwitchEnabled;
            return null;
        }

        /// <summary>
        /// Waits until the player lands idle or on a wall (unless awaiting a pause), until
        /// stopAfter seconds pass when positive, or until cancelled. A cancel with an interrupt
        /// waits the interrupt's stopAfter, shows the next hint and ends early; a cancel without
        /// one keeps waiting. After an idle landing it waits waitAfterIdle, then shows the next
        /// hint and waits for it before clearing busyInAnim.
        /// </summary>
        private IEnumerator WaitForStateOrStop(float stopAfter = 0)
        {
            if (!this.waitingForPauseEvent)
            {
                ForDummiesCanvas.inst().HideRabbitPanel(-1);
            }

            this.busyInAnim = true;
            float startTime = Time.time;

            while (true)
            {
                if (this.cancelAnim)
                {
                    this.cancelAnim = false;
                    SingletonBase<TimeManager>.Instance.DeleteMyTimeScaleValue(player.gameObject);
                    if (this.interrupt != null)
                    {
                        yield return new WaitForSeconds(interrupt.stopAfter);

                        ForDummies nextD = dummiesHolder.GetNextForDummies();
                        player.StartCoroutine(ShowNextText(nextD));
                        this.interrupt = null;
                        this.busyInAnim = false;
                        yield break;
                    }
                }
                if (stopAfter > 0 && Time.time - startTime >= stopAfter)
                {
                    break;
                }

                if (!waitingForPauseEvent && (player.state == PLAYERSTATE.IDLE || player.state == PLAYERSTATE.WALL_SLIDING))
                {
                    break;
                }

                yield return null;
            }

            if (player.state == PLAYERSTATE.IDLE)
            {
                yield return new WaitForSeconds(this.waitAfterIdle);
            }

            ForDummies nextDummies = dummiesHolder.GetNextForDummies();
            if (nextDummies != null)
            {
                yield return player.StartCoroutine(ShowNextText(nextDummies));
            }

            this.busyInAnim = false;
        }

        /// <summary>
        /// Shows the hint, waits its stopAfter unless told not to, then freezes the player's time
        /// scale. A hint that waits for a pause also raises the pause button and is removed here.
        /// </summary>
        private IEnumerator ShowNextText(ForDummies forDummies, bool ignoreStop = false)
        {
            ForDummiesCanvas.inst().SetText(forDummies.someText);
            ForDummiesCanvas.inst().ShowRabbitPanel(-1);
            if (!ignoreStop && forDummies.stopAfter > 0)
            {
                yield return new WaitForSeconds(forDummies.stopAfter);
            }

            SingletonBase<TimeManager>.Instance.SetMyTimeScale(player.gameObject, 0, 100);

            if (forDummies.waitForPause)
            {
                waitingForPauseEvent = true;
                SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.ShowPauseButtonForDummies));
                dummiesHolder.Destroy(forDummies);
            }
        }

        /// <summary>
        /// Same display and freeze as ShowNextText, without any wait.
        /// </summary>
        private void ShowNextTextAndSetTimeTo0(string text)
        {
            ForDummiesCanvas.inst().SetText(text);
            ForDummiesCanvas.inst().ShowRabbitPanel(-1);

            SingletonBase<TimeManager>.Instance.SetMyTimeScale(player.gameObject, 0, 100);
        }

        /// <summary>
        /// Tutorial triggers count only while the player is grappled.
        /// </summary>
        public void ForDummiesTriggerEntered(GameObject triggerObject)
		{
            if (player.state != PLAYERSTATE.GRAPPLED)
            {
                return;
            }

            ProcessTrigger(triggerObject);
		}

        public void ProcessTrigger(GameObject triggerObject)
        {
            // The trigger is deactivated so it fires only once.
            triggerObject.SetActive(false);

            ForDummiesTrigger fdt = triggerObject.GetComponent<ForDummiesTrigger>();
            ShowNextTextAndSetTimeTo0(fdt.textWhenHit);
            if (fdt.useStopAfter)
            {
                interrupt = fdt;
            }
            else
            {
                interrupt = null;
            }
        }

        /// <summary>
        /// Kills the player, which respawns at a checkpoint if one is set, and resets the holder.
        /// </summary>
        public void ForDummiesReset()
		{
            player.Die(null);
            dummiesHolder.Reset();
        }

        public void LevelEventRecieved(System.Object sender, LevelEvent e)
        {
            // Pausing while a hint waits for it cancels the wait with a fresh, component-only
            // trigger as the interrupt, so WaitForStateOrStop takes its interrupt path; the text
            // is emptied and the player frozen.
            if (e.type == LevelEvent.Type.LevelPaused)
            {
                if(waitingForPauseEvent)
                {
                    cancelAnim = true;
                    waitingForPauseEvent = false;
                    GameObject fake = new GameObject("tmp");
                    fake.AddComponent<ForDummiesTrigger>();
                    this.interrupt = fake.GetComponent<ForDummiesTrigger>();
                    ShowNextTextAndSetTimeTo0(string.Empty);
                }
            }
        }
    }
}
