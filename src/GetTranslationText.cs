/*
 * Sets the Text component on the same object to the Lean Localization translation of Key, once, at
 * Awake.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class GetTranslationText : MonoBehaviour
{
    public string Key;



    private void Awake()
    {
        GetComponent<Text>().text = LeanLocalization.GetTranslationText(Key);
    }
}
