/*
 * Holds one skin definition and converts it to and from ApiStructures.Skin. When the API sends
 * only an id, Fill completes the name, part count and metadata from the skin list in
 * AppStateManager.
 */
using UnityEngine;

[System.Serializable]
public class StateSkin
{
  public StateItemType type;
	public int id;
	public string name;
	public int partsCount;
  public ApiStructures.SkinMetadata metadata;
  public ApiStructures.SkinGroup group;

	public StateSkin ()
	{
		Init ();
	}

	#region Init

	void Init ()
	{
		if (AppStateManager.DEBUG_MODE) {
			DebugInit ();
		}
	}

	void DebugInit ()
	{
    
	}

  #endregion

  #region Setters

  public void Fill (ApiStructures.Skin s)
	{
		id = s.id;
		name = s.name;
		partsCount = s.parts_count;
    metadata = s.metadata;
    group = s.group;
    // An empty name means the skin is given by id only, so its details come from the loaded skin
    // list.
    if (string.IsNullOrEmpty (s.name)) {
      FillFromId ();
    }
	}

	void FillFromId ()
	{
		StateSkin skin = AppStateManager.Instance.GetSkinList ().GetSkinBySkinId (id);
		// When there is no match, the values from the API stay as they were; group is never taken
		// from the list.
		if (skin != null) {
			name = skin.name;
			partsCount = skin.partsCount;
      metadata = skin.metadata;
		}
	}

	public ApiStructures.Skin GetApiSkin ()
	{
		ApiStructures.Skin skin = new ApiStructures.Skin ();
		skin.id = id;
		skin.name = name;
		skin.parts_count = partsCount;
    skin.metadata = metadata;
    skin.group = group;
		return skin;
	}

	public static StateSkin CreateFromSkin (ApiStructures.Skin s)
	{
		StateSkin e = new StateSkin ();
		e.Fill (s);
		return e;
	}	

	#endregion	
}
