using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text whose content comes from a translation key, plain or with format arguments.
/// </summary>
public interface ITranslationText
{
    MonoBehaviour GetBehaviour();
    string GetTranslationKey();
    void SetTranslationKey(string inKey);
    bool GetIsAllCaps();
    void SetIsAllCaps(bool inAllCaps);
    void SetFormatArguments(List<string> inFormatArguments);
}
