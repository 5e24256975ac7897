/*
 * Shows how many arena rounds have been used out of the maximum, re-read from the current arena on
 * Start and on every enable. For example, maxRetries 3 and retries 1 give "2/3", and zero retries
 * left shows "LAST ROUND!".
 */
using TMPro;
using UnityEngine;

public class ArenaRetryCounter : MonoBehaviour
{
	private StateArenaDescriptor currentArena;
	private int currentTry;
	private int maxRetries;
	private TextMeshProUGUI myText;
	
	void Start()
	{
		currentArena = AppStateManager.Instance.GetCurrentArena();
		currentTry = currentArena.arena.retries;
		maxRetries = currentArena.arena.maxRetries;

		myText = GetComponent<TextMeshProUGUI>();
		DrawRetries();
	}
	
	void OnEnable()
	{	
		currentArena = AppStateManager.Instance.GetCurrentArena();
		currentTry = currentArena.arena.retries;
		maxRetries = currentArena.arena.maxRetries;
		DrawRetries();
	}

	private void DrawRetries()
	{
		// On first activation OnEnable runs before Start, while myText is still unset. That first
		// draw is skipped and Start draws instead.
		if (myText != null)
		{
			if (currentTry == 0)
			{
				myText.text = "LAST ROUND!";
			}
			else
			{
				myText.text = string.Format("{0}/{1}", (maxRetries - currentTry).ToString(), maxRetries);
			}
		}
	}
}
