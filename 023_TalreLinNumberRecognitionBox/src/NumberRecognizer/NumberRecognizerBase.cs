/*
 * Lets a recognizer be assigned as a serialized component field.
 */
using UnityEngine;

namespace TalreLin.NumberRecognitionBox.NumberRecognizer
{
    public abstract class NumberRecognizerBase : MonoBehaviour, INumberRecognizer
    {
        public abstract float[] Execute(Texture2D texture);
    }
}
