/*
 * Wraps one key and its string value from the server settings and reads the value as an int, a
 * float or an int array, using 0 wherever parsing fails.
 */
using UnityEngine;
using System.Linq;
using System.Globalization;

public class StateSetting
{

	public string key;
	public string value;

	public StateSetting ()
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

  #region Getters

  /// <summary>
  /// Parses with the current culture, unlike GetFloatValue; "abc" gives 0.
  /// </summary>
  public int GetIntValue ()
  {
    int ret;
    if (int.TryParse (value, out ret)) {
      return ret;
    }
    return 0;
  }

  public float GetFloatValue ()
  {
    float ret;
    // Uses the invariant culture and allows thousands separators, so "1,250.5" gives 1250.5 on any
    // device locale.
    if (float.TryParse (value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out ret)) {
      return ret;
    }
    return 0f;
  }

  public int[] GetIntArrayValue ()
  {
    // Drops the first and last characters as brackets and splits on commas: "[4, x,7]" gives 4, 0,
    // 7. The value must be at least two characters long, or Substring throws.
    string[] arrayValues = value.Substring (1, value.Length - 2).Split (',');
	return arrayValues.Select (s => {
		int ret;
		if (int.TryParse (s.Trim (), out ret)) {
			return ret;
		}
		return 0;
	}).ToArray ();
  }

  #endregion

  #region Setters

  public void Fill (ApiStructures.Setting s)
	{
		key = s.key;
		value = s.value;
	}

  public ApiStructures.Setting GetApiSetting ()
  {
    ApiStructures.Setting setting = new ApiStructures.Setting ();
    setting.key = key;
    setting.value = value;
    return setting;
  }

	public static StateSetting CreateFromSetting (ApiStructures.Setting s)
	{
		StateSetting e = new StateSetting ();
		e.Fill (s);
		return e;
	}	

	#endregion	


}
