/*
 * Shows a time value in either a legacy UI Text or a TextMeshPro component, chosen by
 * useTextMeshPro. SetTime or SetTimes sets the base time and restarts the clock from
 * Time.unscaledTime. Unless staticText is set, each Update counts currentTime down or up from that
 * base, and DrawTime rewrites the text only when a displayed field has changed. Static texts show
 * the base time once, or its signed difference from toDiffTime when diffTimeText is set.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class TimeText : MonoBehaviour {

	TMPro.TextMeshProUGUI myTextMesh;
	Text myText;

	float startTime;
	float time;
	float oldTime;
	float currentTime;
	float toDiffTime;

	public bool staticText;
	public bool diffTimeText;
	public bool addSpaceIfNotDiff;
	public bool isLevelTimerText;
	public bool useTextMeshPro;
	public bool countDown = true;

	TimeSpan t, t2;
	StringBuilder sb;

	public string dateFormat = "{0:00}d {1:00}h {2:00}m {3:00}s";
	public string noDataFormat = "--:--.---";
	string diffFormat = "{0}{1}";
	string diffPositive = "+";
	string diffNegative = "-";
	string noDiffSpace = string.Empty;
	string diffSpace = " ";
	bool isDiffPositive;
	float diffTime;

	void Start () {

		myText = GetComponent<Text>();
		myTextMesh = GetComponent<TMPro.TextMeshProUGUI>();

		// A value of -1 gives negative TimeSpan fields, which no non-negative time matches, so the
		// first DrawTime always writes.
		oldTime = -1;
		currentTime = time;

		DrawTime();

		if (staticText) {
			time = 0;
		}

	}

	public void SetTime (float inTime) {
		this.time = inTime;
		// Elapsed time is measured from here on the unscaled clock, so pausing through timeScale
		// does not stop the display.
		startTime = Time.unscaledTime;
		oldTime = -1;
		currentTime = time;
		DrawTime();
	}

	public void SetTimes (float inTime, float inToDiffTime) {
		this.toDiffTime = inToDiffTime;
		SetTime(inTime);
	}

	public void UseDiffText (bool inDiffTimeText, bool inAddSpaceIfNotDiff = false) {
		diffTimeText = inDiffTimeText;
		addSpaceIfNotDiff = inAddSpaceIfNotDiff;
	}

	void Update () {

		if (!staticText && !float.IsInfinity(time)) {
			oldTime = currentTime;
			if (countDown) {
				if (currentTime > 0) {
					// For example, time 10 with 3 seconds elapsed gives 7; after a frame at or
					// below 0 the value is held at 0.
					currentTime = time - (Time.unscaledTime - startTime);
				} else {
					currentTime = 0;
				}
			} else {
				// Infinite time skips Update entirely and the noDataFormat text stays.
				currentTime = time + (Time.unscaledTime - startTime);
			}
			DrawTime();
		}

	}

	string GetFormattedTime (float inTime) {
		if (float.IsInfinity(inTime)) {
			return noDataFormat;
		}
		t = TimeSpan.FromSeconds(inTime);
		if (isLevelTimerText) {
			// Only minutes, seconds and milliseconds are passed here, so dateFormat must use no
			// index above {2}.
			return string.Format(dateFormat, t.Minutes, t.Seconds, t.Milliseconds);
		} else {
			return string.Format(dateFormat, t.Days, t.Hours, t.Minutes, t.Seconds, t.Milliseconds);
		}
	}

	/// <summary>
	/// Compares just the fields that GetFormattedTime prints, so sub-millisecond changes cause no
	/// text update.
	/// </summary>
	bool AreTimesSame (float oldTime, float newTime) {
		t = TimeSpan.FromSeconds(oldTime);
		t2 = TimeSpan.FromSeconds(newTime);
		if (isLevelTimerText) {
			return t.Minutes == t2.Minutes && t.Seconds == t2.Seconds && t.Milliseconds == t2.Milliseconds;
		} else {
			return t.Days == t2.Days && t.Hours == t2.Hours && t.Minutes == t2.Minutes && t.Seconds == t2.Seconds && t.Milliseconds == t2.Milliseconds;
		}
	}

	bool TextComponentExists () {
		return (!useTextMeshPro && myText != null) || (useTextMeshPro && myTextMesh != null);
	}

	/// <summary>
	/// Callers check TextComponentExists first, because the chosen component may be missing.
	/// </summary>
	void SetText (string text) {
		if (useTextMeshPro) {
			myTextMesh.text = text;
		} else {
			myText.text = text;
		}
	}

	void DrawTime () {
		if (!staticText) {
			if (float.IsInfinity(time) && TextComponentExists()) {
				SetText(noDataFormat);
			} else if (TextComponentExists() && !AreTimesSame(oldTime, currentTime)) {
				SetText(GetFormattedTime(currentTime));
			}
		} else if (diffTimeText) {
			diffTime = time - toDiffTime;
			// Mathf.Sign returns 1 for zero, so equal times show "+".
			isDiffPositive = Mathf.Sign(diffTime) >= 0;
			if (TextComponentExists()) {
				if (float.IsInfinity(time) || float.IsInfinity(diffTime)) {
					SetText(noDataFormat);
				} else {
					// For example, time 65 and toDiffTime 60 give "+" followed by the formatted 5
					// seconds.
					SetText(string.Format(diffFormat, isDiffPositive? diffPositive : diffNegative, GetFormattedTime(Mathf.Abs(diffTime))));
				}
			}
		} else {
			if (TextComponentExists()) {
				if (float.IsInfinity(time)) {
					SetText(noDataFormat);
				} else {
					SetText(string.Format(diffFormat, addSpaceIfNotDiff? diffSpace : noDiffSpace, GetFormattedTime(time)));
				}
			}
		}
	}

}
