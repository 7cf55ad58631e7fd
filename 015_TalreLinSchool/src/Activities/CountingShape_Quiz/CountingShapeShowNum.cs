/*
 * Writes an integer or a string into the first TextMesh found on this object or its children.
 */
using UnityEngine;

namespace TalreLin.School.Activities.CountingShape_Quiz
{
    public class CountingShapeShowNum : MonoBehaviour
    {
        public void SetNumber(int Num) => transform.GetComponentInChildren<TextMesh>().text = Num.ToString();
        public void SetString(string playerIndication) => transform.GetComponentInChildren<TextMesh>().text = playerIndication;
    }
}
