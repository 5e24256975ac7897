/*
 * Draws a split-time comparison chart for the current arena's runs while the run-details tab is
 * open. Show collects the player's best run, if it has a finite time, and the ranked runs. It
 * sorts them fastest first, picks a gradient for each kind of run and copies each run's splits.
 * The fastest run becomes the baseline, and every run is plotted as its difference from that
 * baseline at each split. InitGrid sizes a scale around those differences, places the zero, full
 * and half label groups, and adds one line per run and one grid row per split. Clear removes these
 * generated objects.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

public class GraphWidget : MonoBehaviour {

	/// <summary>
	/// Pixel shift that keeps a full-range label off the zero line when its bound rounds to zero;
	/// see SetGroup.
	/// </summary>
	public float fullLineOffsetWhenZero = 15;

	public GameObject graphGridelement;
	public GameObject gridHolder;
	public GameObject gridContent;
	public GameObject zeroGroup;
	public GameObject positiveHalfGroup;
	public GameObject positiveFullGroup;
	public GameObject negativeHalfGroup;
	public GameObject negativeFullGroup;
	public GameObject verticalLinesRoot;
	public GameObject lineRendererMaster;

	/// <summary>
	/// Half the usable chart height in pixels. CalcualteRootStuff recomputes it from the root
	/// canvas, and the range bounds are drawn at plus and minus this value.
	/// </summary>
	private float rootMaxRectY = 130;

	public List<Gradient> listGradients;
	
	public Gradient bestPlayGradient;
	public Gradient playerGradient;
	public Gradient bestCountryPlayGradient;
	public Gradient bestFriendPlayGradient;

	private int maxListCount = 0;
	/// <summary>
	/// This is the first, fastest run's own list after sorting, not a copy of it.
	/// </summary>
	private List<float> baseList;
	/// <summary>
	/// Sample data. Show replaces it with real splits before it calls InitGrid.
	/// </summary>
	List<List<float>> listValuesList = new List<List<float>>(){
		new List<float>(){2, 6, 10, 17, 18.4f},
		new List<float>(){2, 6, 10.11f, 17, 18.41f},
		new List<float>(){2, 6, 10.12f, 17, 18.4f},
		new List<float>(){2, 6, 10, 17, 18.4f},
	};

	private List<GameObject> lineRendererList;

	/// <summary>
	/// Rounding steps for the axis bounds, searched in ascending order by FindMinInterval.
	/// </summary>
	private float[] intervals = new float[]{ 0.01f, 0.02f, 0.03f, 0.04f, 0.05f,
		 0.06f, 0.07f, 0.08f, 0.09f, 0.1f,
		 0.2f, 0.3f, 0.4f, 0.5f, 0.6f,
		 0.7f, 0.8f, 0.9f, 1, 2,
		 3, 4, 5, 6, 7,
		 8, 9, 10, 15, 20,
		 30, 40, 50, 60};


	private void OnEnable()
	{
		ArenaMainPanel.AddArenaMainistener(ArenaMainEvent);
	}

	private void OnDisable()
	{
		ArenaMainPanel.RemoveArenaMainListener(ArenaMainEvent);
	}

	private void Start()
	{
		Hide();
	}

	public void Show() 
	{
		gridHolder.SetActive(true);
		listValuesList = new List<List<float>>();

		StateArena stateArena = SingletonBase<AppStateManager>.Instance.GetCurrentArena().arena;
		List<ArenaTimingHolder> allTimings = new List<ArenaTimingHolder>();

		// A best play with an infinite time is left out, so it takes no baseline or colour slot.
		if (stateArena.bestArenaPlay != null && !float.IsInfinity(stateArena.bestArenaPlay.time)) {
			allTimings.Add(new ArenaTimingHolder(stateArena.bestArenaPlay, ArenaTimeType.Player));
		}

		var rankedPlayers = stateArena.GetRankingsForGraphWithoutPlayer();
		if (rankedPlayers != null) {
			// Ranked runs are labelled by their position: the first is Best, then Country, then
			// Friend.
			var orderEnums = new List<ArenaTimeType>() { ArenaTimeType.Best, ArenaTimeType.Country, ArenaTimeType.Friend };
			for (int i = 0; i < rankedPlayers.Count; i++)
			{
				allTimings.Add(new ArenaTimingHolder(rankedPlayers[i], orderEnums[i]));
			}
		}
		
		// Fastest first, so index 0 becomes the baseline in CalcualteRootStuff, and the gradients
		// stay matched to runs by index.
		allTimings = allTimings.OrderBy(tt => tt.arenaPlay.time).ToList();
		listGradients = allTimings.Select(tt =>
		{
			switch (tt.type)
			{
				case ArenaTimeType.Best:
					return bestPlayGradient;
				case ArenaTimeType.Player:
					return playerGradient;
				case ArenaTimeType.Country:
					return bestCountryPlayGradient;
				case ArenaTimeType.Friend:
					return bestFriendPlayGradient;
			}
			return bestPlayGradient;
		})
		.ToList();

		// Splits are copied into new lists, so filling infinite baseline splits later changes only
		// these copies and not the run data.
		listValuesList = allTimings.Select(tt => new List<float>(tt.arenaPlay.metadata.splits))
			.ToList();

		CalcualteRootStuff();
		InitGrid();
	}

	public void Hide() {
		gridHolder.SetActive(false);
		Clear();
		
	}

	void ArenaMainEvent(object sender, ArenaMainEvent e) {
		if (e.newTab == ArenaMainPanelTabType.RunDetails)
		{
			Show();
		}
		else {
			Hide();
		}
	}

	private void CalcualteRootStuff()
	{
		var rootCanvas = transform.root.GetComponentInChildren<Canvas>();

		var rootRect = rootCanvas.transform.GetComponent<RectTransform>().rect;
		RectTransform myRectTransform = (RectTransform)transform;
		// Half of the root canvas height minus this widget's vertical inset. For a 400 px canvas
		// and offsetMin.y - offsetMax.y of 140, this gives (400 - 140) / 2 = 130.
		rootMaxRectY = (rootRect.height - (myRectTransform.offsetMin.y - myRectTransform.offsetMax.y)) / 2;

		// maxListCount is reset so each call reflects only the current runs.
		maxListCount = 0;
		foreach (var lengthCheck in listValuesList) {
			maxListCount = Mathf.Max(maxListCount, lengthCheck.Count);
		}

		if (listValuesList.Count > 0) {
			// baseList is the same list object as the first run, so the replacements below also
			// change that run. Its differences come out as zero at every split either way.
			baseList = listValuesList[0];
			if (baseList.Count > 0) {
				for (int i = 0; i < baseList.Count; i++) {
					if (float.IsInfinity(baseList[i])) {
						// An infinite split is replaced by an even share of the final split. With
						// five splits ending at 20, split index 2 becomes 20 / 5 * 3 = 12.
						baseList[i] = (baseList[baseList.Count - 1] / baseList.Count) * (i + 1);
					}
				}
			}
		}
	}

	public void InitGrid() 
	{
		CalcualteRootStuff();

		Clear();

		foreach (var lengthCheck in listValuesList)
		{
			// Runs with different split counts cannot share one x axis. Drawing stops here, after
			// Clear, and leaves the chart empty.
			if (lengthCheck.Count != maxListCount)
			{
				return;
			}
		}

		InitGridAndLines();

		// One background row per split, matching the points that DrawLine places.
		for (int i = 0; i < maxListCount; i++)
		{
			var newRow = Instantiate(graphGridelement, gridContent.transform);
			newRow.transform.localScale = Vector3.one;
		}
	}

	private void InitGridAndLines()
	{
		RectTransform lineRect = (RectTransform)verticalLinesRoot.transform;
		List<float> maxMinList = new List<float>();
		// Both start at zero, so the range always includes the zero line even when every
		// difference has the same sign.
		float max = 0;
		float min = 0;
		foreach (var list in listValuesList) {
			for (int i = 0; i < maxListCount; i++) {
				var subtractedValue = list[i] - baseList[i];
				// Infinite splits are kept out of the range so they cannot stretch the axis.
				if (float.IsInfinity(list[i])) {
					continue;
				}

				maxMinList.Add(subtractedValue);
				max = Mathf.Max(max, subtractedValue);
				min = Mathf.Min(min, subtractedValue);
			}
		}

		// Bounds are rounded outward to a table step. A largest difference of 0.37 and a smallest
		// of -1.2 give 0.4 and -2.
		float finalMax = FindMinInterval(max);
		float finalMin = -FindMinInterval(-min);

		// Every run matches the baseline here. A default range of plus and minus one keeps
		// scaleForPixels from dividing by zero.
		if (finalMax == 0 && finalMin == 0) {
			finalMax = 1;
			finalMin = -1;
		}

		float absFinalMin = Mathf.Abs(finalMin);

		float valuesDiff = Mathf.Max(Mathf.Abs(finalMin), finalMax);

		float finalValuesDiff = finalMax - finalMin;
		// yDelta shifts the values so the middle of the range sits at the widget centre, and
		// scaleForPixels maps half the range onto rootMaxRectY. With 0.4 and -2 and rootMaxRectY
		// 130, yDelta is 0.8 and the scale is 130 / 1.2 ≈ 108.3. The zero line then sits near 86.7
		// px, the top at 130 and the bottom at -130.
		float yDelta = -(finalMax + finalMin) / 2;
		float scaleForPixels = rootMaxRectY / (finalValuesDiff / 2);
		zeroGroup.SetActive(true);

		SetGroup(zeroGroup, 0, 0, yDelta, scaleForPixels);

		// A bound of zero would put its label on the zero line. The group is nudged instead and
		// its images are hidden through disableImage.
		if (finalMax == 0)
		{
			SetGroup(positiveFullGroup, 1, finalMax, yDelta, scaleForPixels, true);
		}
		else {
			positiveFullGroup.SetActive(true);
			SetGroup(positiveFullGroup, 1, finalMax, yDelta, scaleForPixels);
		}

		if (finalMin == 0)
		{
			SetGroup(negativeFullGroup, -1, -finalMin, yDelta, scaleForPixels, true);
		}
		else
		{
			negativeFullGroup.SetActive(true);
			SetGroup(negativeFullGroup, -1, -finalMin, yDelta, scaleForPixels);
		}

		// Both half groups start out visible. The branches below place them, and hide one when its
		// label would fall outside the range.
		negativeHalfGroup.SetActive(true);
		positiveHalfGroup.SetActive(true);

		// Both half lines use half of the larger bound as their step. With bounds 2 and -1.5 they
		// sit at +1 and -1. With 2 and -0.4 the negative one is hidden, because -1 lies below
		// -0.4.
		if (finalMax == absFinalMin)
		{
			SetGroup(positiveHalfGroup, 0.5f, finalMax, yDelta, scaleForPixels);
			SetGroup(negativeHalfGroup, -0.5f, -finalMin, yDelta, scaleForPixels);
		}
		else if (finalMax > absFinalMin)
		{
			SetGroup(positiveHalfGroup, 0.5f, finalMax, yDelta, scaleForPixels);

			if (finalMax / 2 < absFinalMin)
			{
				SetGroup(negativeHalfGroup, -0.5f, finalMax, yDelta, scaleForPixels);
			}
			else
			{
				negativeHalfGroup.SetActive(false);
			}
		}
		else if (finalMax < absFinalMin)
		{
			SetGroup(negativeHalfGroup, -0.5f, absFinalMin, yDelta, scaleForPixels);

			if (absFinalMin / 2 < finalMax)
			{
				SetGroup(positiveHalfGroup, 0.5f, absFinalMin, yDelta, scaleForPixels);
			}
			else
			{
				positiveHalfGroup.SetActive(false);
			}
		}

		lineRendererList = new List<GameObject>();
		foreach (var list in listValuesList) {
			// Each run gets a clone of lineRendererMaster next to it. The clones are tracked so
			// Clear can destroy them.
			var go = Instantiate(lineRendererMaster, lineRendererMaster.transform.parent);
			go.SetActive(true);
			go.transform.localScale = Vector3.one;
			lineRendererList.Add(go);
		}

		
		for (int i = 0; i < listValuesList.Count; i++) {
			Gradient currGradient;
			// Runs beyond the end of the gradient list fall back to an opaque white gradient.
			if (i < listGradients.Count)
			{
				currGradient = listGradients[i];
			}
			else {
				currGradient = new Gradient();
				GradientColorKey[] colorKeys = new GradientColorKey[]
				{
					new GradientColorKey(Color.white, 0.0f),
					new GradientColorKey(Color.white, 1.0f),
				};
				GradientAlphaKey[] alphaKeys = new GradientAlphaKey[]
				{
					new GradientAlphaKey(1f, 0.0f),
					new GradientAlphaKey(1f, 1.0f),
				};

				currGradient.SetKeys(colorKeys, alphaKeys);
			}
			DrawLine(lineRendererList[i].GetComponent<LineRenderer>(), lineRect, listValuesList[i], yDelta, scaleForPixels, currGradient);
		}
	}

	/// <summary>
	/// Returns the smallest table step at or above value. For example, 0.37 becomes 0.4, 12 becomes
	/// 15, and zero stays zero.
	/// </summary>
	private float FindMinInterval(float value) 
	{
		float min = intervals[0];

		if (value == 0)
			return 0;

		if (value > intervals[intervals.Length - 1])
		{
			// Past 60 the bound rounds up to the next multiple of ten. For 125, this gives 130.
			return (((int)(value/10)) + 1) * 10;
		}

		for (int i = 0; i < intervals.Length; i++)
		{
			if (value <= intervals[i])
			{
				return intervals[i];
			}
		}

		return min;
	}

	/// <summary>
	/// Places a label group at (yDelta + value * designation) * scaleForPixels, plus the zero-bound
	/// offset, and writes the signed value into its texts. A designation of 0 marks the zero line,
	/// which is only positioned. disableImage hides the group's images, and inactive images are
	/// included so a later call can show them again.
	/// </summary>
	void SetGroup(GameObject group, float designation, float value, float yDelta, float scaleForPixels, bool disableImage = false)
	{
		TextMeshProUGUI[] all = group.GetComponentsInChildren<TextMeshProUGUI>();

		RectTransform rect = (RectTransform)group.transform;

		float fakeOffset = 0;
		if (disableImage)
		{
			// Sign points the nudge away from zero: up for the positive group and down for the
			// negative one.
			fakeOffset = fullLineOffsetWhenZero * Mathf.Sign(designation);
		}

		rect.anchoredPosition = new Vector2(0, yDelta * scaleForPixels + value * designation * scaleForPixels + fakeOffset);

		if (designation == 0) {
			return;
		}

		foreach (var text in all)
		{
			text.GetComponent<TextMeshProUGUI>().text = FormatTextForGroups(value * designation);
		}

		Image[] allImages = group.GetComponentsInChildren<Image>(true);
		foreach (var img in allImages) {
			img.gameObject.SetActive(!disableImage);
		}
	}

	private string FormatTextForGroups(float value) {
		var strStart = value >= 0 ? "+" : string.Empty;
		// Non-negative values get a plus sign, and every value gets at least two integer digits
		// and two decimals: 0.5 becomes +00.50 and -2 becomes -02.00.
		return string.Format("{0}{1:00.00}", strStart, value);
	}

	/// <summary>
	/// Builds the polyline for one run. It starts at the zero-difference point on the left edge.
	/// Split i is placed at x = offsetMin.x + (i + 1) * width / count and y = (difference from
	/// baseline + yDelta) * scaleForPixels. Infinite splits get no point, so the line joins their
	/// neighbours directly.
	/// </summary>
	private void DrawLine(LineRenderer lineRenderer, RectTransform rect, List<float> valuesList, float yDelta, float scaleForPixels, Gradient color) {
		List<Vector3> positions = new List<Vector3>();
		var rectWidth = rect.rect.width;

		float xDelta = rectWidth / valuesList.Count;
		positions.Add(new Vector3(rect.offsetMin.x, yDelta * scaleForPixels));

		for (int i = 0; i < valuesList.Count; i++)
		{
			Vector3 newPos;
			newPos = new Vector3();
			newPos.x = rect.offsetMin.x + ((i + 1) * xDelta);
			var subtractedValue = valuesList[i] - baseList[i];
			if (float.IsInfinity(valuesList[i]))
			{
				continue;
			}

			subtractedValue = valuesList[i] - baseList[i];

			newPos.y = (subtractedValue + yDelta) * scaleForPixels;

			positions.Add(newPos);
		}

		lineRenderer.colorGradient = color;
		lineRenderer.positionCount = positions.Count;
		lineRenderer.SetPositions(positions.ToArray());
	}

	public void Clear() 
	{
		// DestroyImmediate removes the line clones at once, so they are gone before a redraw
		// creates new ones in the same frame.
		RabbitUtils.DeleteAllChildren(gridContent, null);

		if (lineRendererList != null) {
			foreach (var lR in lineRendererList) {
				UnityEngine.Object.DestroyImmediate(lR);
			}
		}
	}
}
