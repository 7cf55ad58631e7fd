/*
 * Applies one of three aspects to the digipad. ReSkinnAll raises the UnityEvent for that aspect
 * and recolours every key, ReSkinnOneKey sets one key's text and background colours, and
 * ApplyLastKeySkinn marks the newest entered digit. DigicodeManager calls these both on the pad
 * keys and on the code cells it creates, so both kinds need a Text and an Image in their
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TalreLin.School.Hub.Digipad
{
    public class DigipadSkinner : MonoBehaviour
    {
        public  bool isNormalCodeHidden = false;

        [SerializeField]
        private UnityEvent ChangeToNormal;

        [SerializeField]
        private UnityEvent ChangeToProf;

        [SerializeField]
        private UnityEvent ChangeToProfCode;

        [SerializeField]
        private GameObject hiddenCodeTemplate;

        [SerializeField]
        private Color normalTextColor;

        [SerializeField]
        private Color profTextColor;

        [SerializeField]
        private Color normalBackgroundColor;

        [SerializeField]
        private Color profBackgroundColor;

        [SerializeField]
        private Color laskKeyTextColor;

        public uint normalCodeLength = 4;
        public uint profCodeLength = 5;
        public bool isProfCodeHidden = true;

        /// <summary>
        /// Only ProfCode uses the prof colours; Kid and Prof both use the normal colours and differ
        /// only in which UnityEvent ReSkinnAll raises.
        /// </summary>
        public enum Aspect
        {
            Kid,
            Prof,
            ProfCode
        }

        public void ReSkinnAll(Aspect _aspect)
        {
            switch (_aspect)
            {
                case Aspect.Kid:
                    ChangeToNormal?.Invoke();
                    break;
                case Aspect.Prof:
                    ChangeToProf?.Invoke();
                    break;
                case Aspect.ProfCode:
                    ChangeToProfCode?.Invoke();
                    break;
                default:
                    break;
            }

            // Iterates over direct children only and treats each child's first child as the key,
            // so every direct child needs at least one child.
            foreach (Transform key in this.transform)
            {
                ReSkinnOneKey(key.GetChild(0), _aspect);
            }
        }

        public void ReSkinnOneKey(Transform _key, Aspect _aspect)
        {
            switch (_aspect)
            {
                case Aspect.ProfCode:
                    // GetComponentInChildren also searches the object itself and returns the first
                    // match, so the colours go to the first Text and the first Image found.
                    _key.GetComponentInChildren<Text>().color = profTextColor;
                    _key.GetComponentInChildren<Image>().color = profBackgroundColor;
                    break;
                default:
                    _key.GetComponentInChildren<Text>().color = normalTextColor;
                    _key.GetComponentInChildren<Image>().color = normalBackgroundColor;
                    break;
            }
        }

        public void ApplyLastKeySkinn(GameObject _key)
        {
            _key.GetComponentInChildren<Text>().color = laskKeyTextColor;
        }

        public GameObject HiddenCodeTemplate
        {
            get
            {
                return hiddenCodeTemplate;
            }
        }
    }
}
