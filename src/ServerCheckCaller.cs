/*
 * Probes the server from a coroutine once RabbitNetwork's three init flags are all set. It returns
 * early when already online, limits re-probes to one per five seconds after a check, sends the
 * TestApiRoute request, records the outcome in isOnline, and then yields the player update.
 * testRoute is created in Start and read only after the wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ServerCheckCaller : MonoBehaviour {
    private TestApiRoute testRoute;

    // Use this for initialization
    void Start () {
        testRoute = new TestApiRoute();
    }

    public void CheckServer() {
        StartCoroutine(CCheckServer());
    }

    public IEnumerator CCheckServer() {
        // Polls every frame until all three flags are true.
        yield return new WaitUntil(() => (RabbitNetwork.gameCenterAuthFinished && RabbitNetwork.facebookInitFinished && RabbitNetwork.networkInit));

        if (RabbitNetwork.isOnline == true) {
            yield break;
        }

        if (RabbitNetwork.shouldCheckIfOnline == false) {
            // Example: last check at 10.0 s and a call at 13.0 s give 3.0 s elapsed, so the
            // coroutine ends; a call at 15.5 s gives 5.5 s, so the check is re-enabled.
            if (Time.realtimeSinceStartup - RabbitNetwork.lastTimeCheckedIfOnline > 5.0f) {
                Debug.LogWarning("Will check if online");
                RabbitNetwork.shouldCheckIfOnline = true;
            } else {
                yield break;
            }
        }

        if (RabbitNetwork.shouldCheckIfOnline) {
            // Clearing the flag and stamping the time before the request starts the five-second
            // window from this attempt.
            RabbitNetwork.shouldCheckIfOnline = false;
            RabbitNetwork.lastTimeCheckedIfOnline = Time.realtimeSinceStartup;

            UnityWebRequest req = testRoute.GetRequestObject();

            yield return req.Send();

            if (testRoute.HandleRequestResponse(req)) {
                //Online
                Debug.Log("Game online!");
                RabbitNetwork.isOnline = true;
            } else {
                //Offline
                Debug.Log("Game offline!");
                RabbitNetwork.isOnline = false;
            }

            // UpdatePlayer runs after either outcome, and its result is yielded to Unity before
            // the coroutine ends.
            yield return SingletonBase<RabbitNetworkManager>.Instance.UpdatePlayer();
        }

    }

}
