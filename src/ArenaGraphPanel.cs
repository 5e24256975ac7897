/*
 * Plots several float series as LineRenderer polylines, each as its difference from the first
 * series, with labelled horizontal guides for zero, the rounded upper and lower bounds and their
 * halves. PreShow or Start calls InitGrid, which measures the usable height and patches the
 * baseline (CalcualteRootStuff), destroys old grid cells and line clones (Clear), then fits the
 * range, places guides and draws lines (InitGridAndLines) before adding grid cells. Every guide
 * and line shares the same yOffset and scaleFactor, so the rounded bounds land at plus and minus
 * rootMaxRectY.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaGraphPanel : UIPanelBase
{
    /// <summary>
    /// Pixel shift, signed by the group's direction, added to a full group's position when its
    /// bound is zero and its images are hidden.
    /// </summary>
    public float fullLineOffsetWhenZero = 15;
    public GameObject graphRoot;
    public GameObject graphGridelement;
    public GameObject gridHolder;
    public GameObject gridContent;
    public GameObject zeroGroup;
    public GameObject positiveHalfGroup;
    public GameObject positiveFullGroup;
    public GameObject negativeHalfGroup;
    public GameObject negativeFullGroup;
    public GameObject lineRendererMaster;


    /// <summary>
    /// Half the usable height of graphRoot in pixels; recomputed from the canvas by each
    /// CalcualteRootStuff call.
    /// </summary>
    private float rootMaxRectY = 130;

    public List<Gradient> listGradients;
    private int maxListCount = 0;
    private List<float> baseList;
    /// <summary>
    /// One list per line; the first is the baseline the others are measured against, and an
    /// infinity marks a sample to skip. Each list is indexed up to maxListCount, so all must have
    /// the same length.
    /// </summary>
    private List<List<float>> listValuesList = new List<List<float>>
    {
        new List<float> {2.5f, float.PositiveInfinity, 10.2f, float.NegativeInfinity, 18.4f},
        new List<float> {2, 6.1f, float.PositiveInfinity, 19.3f, 20.8f},
        new List<float> {2, 6.1f, 7.1f, 19.3f, float.PositiveInfinity},
        new List<float> {2, 3.1f, float.NegativeInfinity, 21.3f, 24f}
    };

    private List<GameObject> lineRendererList;
    private float[] intervals = new float[16] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 15, 20, 30, 40, 50, 60 };

    public override IEnumerator PreShow(RouteParams returnValue, object param = null)
    {
        PreShowStaticStuff();

        //the problem is that the size of this object calculated on level
        //instead of currentroute
        SceneSingletonBase<UIRoot>.Instance.SendUIEvent(new UIEvent(UIEvent.Type.SetCanvasModeScreenSpace));
        gameObject.SetActive(true);
        CalcualteRootStuff();
        InitGrid(param);
        yield break;
    }

    private void Start()
    {
        InitGrid(null);
    }

    private void CalcualteRootStuff()
    {
        Canvas mainCanvas = transform.root.GetComponentInChildren<Canvas>();
        float windowHeight = ((RectTransform)mainCanvas.transform).rect.height;

        RectTransform rectRoot = (RectTransform)graphRoot.transform;
        // offsetMin.y minus offsetMax.y is the total vertical inset of graphRoot, so a 1080 high
        // canvas with 40 inset at each edge gives (1080 - 80) / 2 = 500.
        rootMaxRectY = (windowHeight - (rectRoot.offsetMin.y - rectRoot.offsetMax.y)) / 2;

        maxListCount = 0;
        foreach (List<float> list in listValuesList)
        {
            maxListCount = Mathf.Max(maxListCount, list.Count);
        }
        // baseList is the same list object as the first series, so the replacements below are
        // written into that series too, and it plots as a flat zero line.
        baseList = listValuesList[0];

        //find all infinities and replace them with real values
        if (baseList.Count > 0)
        {
            for (int i = 0; i < baseList.Count; ++i)
            {
                if (float.IsInfinity(baseList[i]))
                {
                    // Infinite baseline samples are interpolated on a straight line from zero to
                    // the last value: with {2.5, inf, 10.2, -inf, 18.4}, index 1 becomes 18.4 / 5
                    // * 2 = 7.36 and index 3 becomes 14.72.
                    baseList[i] = baseList[baseList.Count - 1] / baseList.Count * (i + 1);
                }
            }
        }
    }

    public void InitGrid(object param)
    {
        // Calling this again also resets rootMaxRectY, baseList and maxListCount.
        CalcualteRootStuff();
        Clear();
        InitGridAndLines();

        for (int i = 0; i < maxListCount; ++i)
        {
            GameObject go = Instantiate(graphGridelement, gridContent.transform);
            go.transform.localScale = Vector3.one;
        }
    }

    private void InitGridAndLines()
    {
        RectTransform rect = (RectTransform)gridContent.transform;

        // Both extremes start at zero, so the range always includes zero.
        float maxValue = 0;
        float minValue = 0;

        foreach (List<float> list in listValuesList)
        {
            for (int i = 0; i < maxListCount; ++i)
            {
                float val = list[i] - baseList[i];
                if (float.IsInfinity(list[i]))
                {
                    continue;
                }
                maxValue = Mathf.Max(maxValue, val);
                minValue = Mathf.Min(minValue, val);
            }
        }

        // Each extreme is rounded outward to an interval step: maxValue 6.58 gives max 7, minValue
        // -4.26 gives min -5.
        float max = FindMinInterval(maxValue);
        float min = -FindMinInterval(-minValue);

        float minAbs = Mathf.Abs(min);

        float fullInterval = max - min;

        // With max 7 and min -5, yOffset is -1 and scale is rootMaxRectY / 6, so 7 maps to (7 - 1)
        // * scale = rootMaxRectY, -5 to -rootMaxRectY and zero to -scale.
        float yOffset = -(max + min) / 2;

        float scaleFactor = rootMaxRectY / (fullInterval / 2);

        zeroGroup.SetActive(true);
        SetGroup(zeroGroup, 0, 0, yOffset, scaleFactor);

        // A zero bound puts its full group on the zero line, shifted by fullLineOffsetWhenZero,
        // with its images hidden.
        if (max == 0)
        {
            SetGroup(positiveFullGroup, 1, max, yOffset, scaleFactor, true);
        }
        else
        {
            positiveFullGroup.SetActive(true);
            SetGroup(positiveFullGroup, 1, max, yOffset, scaleFactor);
        }

        if (min == 0)
        {
            SetGroup(negativeFullGroup, -1, -min, yOffset, scaleFactor, true);
        }
        else
        {
            negativeFullGroup.SetActive(true);
            SetGroup(negativeFullGroup, -1, -min, yOffset, scaleFactor);
        }

        negativeHalfGroup.SetActive(true);
        positiveHalfGroup.SetActive(true);

        // Half guides sit at half the larger bound: max 7 and min -5 show both at plus and minus
        // 3.5, while max 10 and min -4 hide the negative one because -5 lies below the bottom
        // bound.
        if (max == minAbs)
        {
            SetGroup(positiveHalfGroup, 0.5f, max, yOffset, scaleFactor);
            SetGroup(negativeHalfGroup, -0.5f, -min, yOffset, scaleFactor);
        }
        else if (max > minAbs)
        {
            SetGroup(positiveHalfGroup, 0.5f, max, yOffset, scaleFactor);
            if (max / 2 < minAbs)
            {
                SetGroup(negativeHalfGroup, -0.5f, max, yOffset, scaleFactor);
            }
            else
            {
                negativeHalfGroup.SetActive(false);
            }
        }
        else if (max < minAbs)
        {
            SetGroup(negativeHalfGroup, -0.5f, minAbs, yOffset, scaleFactor);
            if (minAbs / 2 < max)
            {
                SetGroup(positiveHalfGroup, 0.5f, minAbs, yOffset, scaleFactor);
            }
            else
            {
                positiveHalfGroup.SetActive(false);
            }
        }


        // One active clone of lineRendererMaster per series; Clear destroys these on the next
        // InitGrid.
        lineRendererList = new List<GameObject>();
        foreach (List<float> listVal in listValuesList)
        {
            GameObject gameObject = Instantiate(lineRendererMaster, lineRendererMaster.transform.parent);
            gameObject.SetActive(true);
            gameObject.transform.localScale = Vector3.one;
            lineRendererList.Add(gameObject);
        }

        for (int i = 0; i < listValuesList.Count; ++i)
        {
            Gradient gradient;
            if (i < listGradients.Count)
            {
                gradient = listGradients[i];
            }
            else
            {
                gradient = new Gradient();
                GradientColorKey[] colorKey = new GradientColorKey[2] { new GradientColorKey(Color.white, 0.0f), new GradientColorKey(Color.white, 1.0f) };
                GradientAlphaKey[] alphaKey = new GradientAlphaKey[2] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(1.0f, 1.0f) };
                gradient.SetKeys(colorKey, alphaKey);
            }
            DrawLine(lineRendererList[i].GetComponent<LineRenderer>(), rect, listValuesList[i], yOffset, scaleFactor, gradient);
        }
    }

    /// <summary>
    /// Returns 0 for 0, the smallest intervals entry at or above values up to 60 (6.58 gives 7),
    /// and above 60 the next multiple of ten strictly greater (63 gives 70, 70 gives 80).
    /// </summary>
    private float FindMinInterval(float value)
    {
        float defaultValue = intervals[0];
        if (value == 0)
        {
            return 0;
        }
        if (value > intervals[intervals.Length - 1])
        {
            return ((int)(value / 10) + 1) * 10;
        }
        for (int i = 0; i < intervals.Length; ++i)
        {
            if (value <= intervals[i])
            {
                return intervals[i];
            }
        }
        return defaultValue;
    }

    private void SetGroup(GameObject group, float designation, float value, float yDelta, float scaleForPixels, bool disableImage = false)
    {
        Text[] texts = group.GetComponentsInChildren<Text>();
        RectTransform rect = (RectTransform)group.transform;
        float offset = 0;
        if (disableImage)
        {
            offset = fullLineOffsetWhenZero * Mathf.Sign(designation);
        }
        rect.anchoredPosition = new Vector2(0, (yDelta + value * designation) * scaleForPixels + offset);

        if (designation == 0)//we must not set a text for the about value is equal to zero
        {
            return;
        }

        foreach (Text text in texts)
        {
            text.text = FormatTextForGroups(value * designation);
        }

        // Images are fetched including inactive ones, so images hidden by an earlier call are
        // shown again.
        Image[] images = group.GetComponentsInChildren<Image>(true);
        foreach (Image image in images)
        {
            image.gameObject.SetActive(!disableImage);
        }
    }

    private string FormatTextForGroups(float value)
    {
        // 3.5 gives "+03:500" and -3.5 gives "-03:500", the minus coming from the whole part's own
        // format.
        float intPart = (int)value;
        float frictionalPart = Mathf.Abs((value - intPart) * 1000);
        string sign = value >= 0 ? "+" : string.Empty;
        return string.Format("{0}{1:00}:{2:000}", sign, intPart, frictionalPart);
    }

    private void DrawLine(LineRenderer lineRenderer, RectTransform rect, List<float> valuesList, float yDelta, float scaleForPixels, Gradient color)
    {
        List<Vector3> positions = new List<Vector3>();
        float width = rect.rect.width;
        // Width is split into one slot per value, with each point at its slot's right end after a
        // start point on the zero line at the left edge; width 500 and five values put points 100
        // apart.
        float deltaX = width / valuesList.Count;
        positions.Add(new Vector3(rect.offsetMin.x, yDelta * scaleForPixels, 0));
        for (int i = 0; i < valuesList.Count; ++i)
        {
            Vector3 pos;
            pos = new Vector3();
            pos.x = rect.offsetMin.x + (i + 1) * deltaX;
            float value = valuesList[i] - baseList[i];

            // An infinite sample adds no point, so the line joins its neighbours directly.
            if (float.IsInfinity(valuesList[i]))
            {
                continue;
            }
            value = valuesList[i] - baseList[i];
            pos.y = (value + yDelta) * scaleForPixels;
            positions.Add(pos);
        }
        lineRenderer.colorGradient = color;
        lineRenderer.positionCount = positions.Count;
        lineRenderer.SetPositions(positions.ToArray());
    }

    public void Clear()
    {
        RabbitUtils.DeleteAllChildren(gridContent);

        if (lineRendererList != null)
        {
            foreach (GameObject go in lineRendererList)
            {
                // Removed at once, before InitGridAndLines creates new clones in the same InitGrid
                // call.
                DestroyImmediate(go);
            }
        }
    }
}
