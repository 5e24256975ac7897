/*
 * Shows one run time and its signed difference from a comparison time in two optional UI Text
 * fields. Awake caches the Text components and Start blanks them. Each setter stores its TimeSpan
 * and calls RenderTime, which rebuilds both strings from the stored values.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ArenaRunTimeEntry : MonoBehaviour {

	public GameObject fullTimeTextObject;
	public GameObject diffTextObject;

	private Text fullTimeText;
	private Text diffText;

	private TimeSpan time;
	private TimeSpan compareTime;
	private TimeSpan diffTime;

	/// <summary>
	/// Arguments arrive as hours, minutes, seconds, milliseconds, sign, and this format uses
	/// minutes, seconds and milliseconds, so 65.25 s shows as 01:05.250 and hours are dropped.
	/// </summary>
	string fullTimeFormat = "{1:00}:{2:00}.{3:000}";
	/// <summary>
	/// Uses only the sign, seconds and milliseconds, so a 5.25 s difference shows as +05:250.
	/// </summary>
	string diffTimeFormat = "{4}{2:00}:{3:000}";

	bool isPositive = true;

	void Awake(){
		if(fullTimeTextObject != null){
			fullTimeText = fullTimeTextObject.GetComponent<Text>();
		}
		if(diffTextObject != null){
			diffText = diffTextObject.GetComponent<Text>();
		}
	}

	void Start(){
		if(fullTimeText != null){
			fullTimeText.text = string.Empty;
			fullTimeText.fontStyle = FontStyle.Normal;
		}
		if(diffText != null){
			diffText.text = string.Empty;
			diffText.fontStyle = FontStyle.Normal;
		}
	}

	public void Accentuate(){
		if(fullTimeText != null){
			fullTimeText.fontStyle = FontStyle.Bold;
		}
		if(diffText != null){
			diffText.fontStyle = FontStyle.Bold;
		}
	}

	public void SetTimes(float inTime, float inCompareTime)
	{
		// An infinite time is shown as one minute, 01:00.000, because TimeSpan.FromSeconds would
		// throw an OverflowException for infinity.
		if(inTime == float.PositiveInfinity)
		{
			time = TimeSpan.FromMinutes(1f);
		} else {
			time = TimeSpan.FromSeconds(inTime);
		}

		compareTime = TimeSpan.FromSeconds(inCompareTime);

		RenderTime();
	}

	public void SetTime(float inTime)
	{
		if(inTime == float.PositiveInfinity)
		{
			time = TimeSpan.FromMinutes(1f);
		} else {
			time = TimeSpan.FromSeconds(inTime);
		}

		RenderTime();
	}

	public void SetCompareTime(float inCompareTime)
	{

		compareTime = TimeSpan.FromSeconds(inCompareTime);

		RenderTime();
	}

	void RenderTime()
	{
		// Equal times fall in this branch, so a tie renders as -00:000; the sign is + only when
		// time is larger than compareTime.
		if(compareTime >= time)
		{
			diffTime = compareTime - time;
			isPositive = false;
		} else {
			diffTime = time - compareTime;
			isPositive = true;
		}

		if(fullTimeText != null)
		{
			fullTimeText.text = string.Format(fullTimeFormat, 
				time.Hours, 
				time.Minutes, 
				time.Seconds, 
				time.Milliseconds);
		}

		if(diffText != null)
		{
			diffText.text = string.Format(diffTimeFormat,
				diffTime.Hours,
				diffTime.Minutes,
				diffTime.Seconds,
				diffTime.Milliseconds,
				isPositive ? "+" : "-");
		}
	}

}
