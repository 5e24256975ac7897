/*
 * Serializable reorderable list of SkinData entries, with no added members.
 */
using Malee;
using UnityEngine;

[System.Serializable]
public class SkinDataList : ReorderableArray<SkinData>
{
}
