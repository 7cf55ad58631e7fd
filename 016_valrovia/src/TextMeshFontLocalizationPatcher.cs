/*
 * After localization, copies the material of the TextMesh's current font onto this object's
 * renderer, so both a TextMesh and a Renderer must be on the object; nothing is done before
 * localizing.
 */
using UnityEngine;

public class TextMeshFontLocalizationPatcher : MonoBehaviour, VALROVIA.Glocalization.ILocalizerCallbackReceiver
{
    public void OnBeforeLocalize(VALROVIA.Glocalization.Glocale locale, VALROVIA.Glocalization.Localizer localizer, VALROVIA.Glocalization.LocalizationManager localizationManager)
    {
    }

    public void OnAfterLocalize(VALROVIA.Glocalization.Glocale locale, VALROVIA.Glocalization.Localizer localizer, VALROVIA.Glocalization.LocalizationManager localizationManager)
    {
        Font font = GetComponent<TextMesh>().font;
        GetComponent<Renderer>().material = font.material;
    }
}
