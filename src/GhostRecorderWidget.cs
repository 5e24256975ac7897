/*
 * Keeps a list of recorded ghost runs and a UI row for each run, and drives the player's recorder
 * and replayer from those rows. SetNewRecording adds a run to the list and spawns a row that holds
 * the run's list position. The row later passes that position back to OnWatch or OnSave.
 * OnRecording flips the isRecording flag along with the button label and icon. Update shows or
 * hides the panel with the N key and switches the parent CanvasGroup's input at the same time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GhostRecorderWidget : MonoBehaviour {

	/// <summary>
	/// Rows refer to runs by their position in this list, so removing entries would shift the
	/// indexes the rows hold.
	/// </summary>
	List<ActionCombinedEvents> recordings = new List<ActionCombinedEvents>();

	public GameObject recordingPanel;
	public GameObject recordingImage;
	public GameObject recordingsHolder;
	public Text buttonText;
	public GhostRecordingWidgetEntry listEntryMaster;

	public bool isRecording;

	private void Start () {       
        Destroy(gameObject);
	}

	public void OnRecording() 
	{
		isRecording = !isRecording;

		if (isRecording)
		{
			buttonText.text = "Disable Recording";
			recordingImage.SetActive(true);
		}
		else 
		{
			buttonText.text = "Enable Recording";
			recordingImage.SetActive(false);
		}
	}

	public void OnResetPlayer() 
	{
		Player.GetPlayer().eventReplayer.StopReplaying();
		SingletonBase<LoadManager>.Instance.RestartCurrentLevel(PlayMode.Solo, true, true);
	}

	public void OnClearRecordings()
    {
		// Clears the runs and their rows together, so no row keeps an index past the end of the
		// list.
		recordings.Clear();
		RabbitUtils.DeleteAllChildren(recordingsHolder, null);
	}

	public void SetNewRecording(ActionCombinedEvents events) {
		recordings.Add(events);
		// The clone is activated explicitly below, so the template can stay inactive in the scene.
		GhostRecordingWidgetEntry entry = Instantiate(listEntryMaster, Vector3.zero, Quaternion.identity, recordingsHolder.transform);
		// Count - 1 is the new run's position: the first run gets index 0, which the row shows as
		// 1.
		entry.SetIndex(recordings.Count - 1);
		entry.gameObject.SetActive(true);

	}

	public void OnWatch(int index)
    {
		// The player is moved to the level's start position and recording is stopped before the
		// replay begins, so the replay starts from the start point and is not recorded.
		Player.GetPlayer().transform.position = SingletonBase<LoadManager>.Instance.currentSceneData.GetStartPosition().transform.position;
		Player.GetPlayer().eventRecorder.StopRecording();
		Player.GetPlayer().eventReplayer.SetCombinedEvents(recordings[index]);
		Player.GetPlayer().eventReplayer.StartReplaying(false, false);
	}

	public void OnSave(int index, string filename) 
	{
		if (string.IsNullOrEmpty(filename))
        {
			Debug.LogError("Please name the replay something");
			return;
		}
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
			// activeInHierarchy is read before the panel is toggled on the last line. Opening the
			// panel therefore makes the parent CanvasGroup stop taking clicks, and closing it
			// makes the group take them again.
			if (recordingPanel.activeInHierarchy)
			{
				transform.parent.GetComponent<CanvasGroup>().interactable = false;
				transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = false;
			}
			else
			{
				transform.parent.GetComponent<CanvasGroup>().interactable = true;
				transform.parent.GetComponent<CanvasGroup>().blocksRaycasts = true;
			}

			recordingPanel.SetActive(!recordingPanel.activeInHierarchy);
        }
    }
}
