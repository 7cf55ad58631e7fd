/*
 * Contract for turning a digit image into per-class scores.
 */
using UnityEngine;

namespace TalreLin.NumberRecognitionBox.NumberRecognizer
{
    public interface INumberRecognizer
    {
       float[] Execute(Texture2D texture);
    }
}
