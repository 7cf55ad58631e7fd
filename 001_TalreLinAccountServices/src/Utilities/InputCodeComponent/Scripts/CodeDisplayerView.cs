/*
 * Rebuilds a read-only row of code boxes: the old boxes under the container are destroyed, then
 * one prefab copy is filled for each character.
 */
using UnityEngine;

namespace TalreLin.AccountServices.Utilities.InputCodeComponent.Scripts
{
    /// <summary>
    /// Shows a code read-only, one code box per character.
    /// </summary>
    public class CodeDisplayerView : MonoBehaviour
    {
        [SerializeField] private CodeInputItemView codeItemPrefab;
        [SerializeField] private Transform codeItemContainer;

        public void Initialize(string code)
        {
            foreach (Transform item in codeItemContainer)
            {
                // Destroy is deferred to the end of the frame, so the old boxes still count as
                // children until then.
                Destroy(item.gameObject);
            }

            foreach (var character in code)
            {
                Instantiate(codeItemPrefab, codeItemContainer).Fulfill(character);
            }
        }
    }
}
