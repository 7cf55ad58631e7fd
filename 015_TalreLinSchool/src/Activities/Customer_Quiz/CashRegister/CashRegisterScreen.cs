/*
 * Shows text on a TextMesh: SetText replaces it and ResetText restores resetText as set in the
 * inspector.
 */
using UnityEngine;

namespace TalreLin.School.Activities.Customer_Quiz.CashRegister
{
    public class CashRegisterScreen : MonoBehaviour
    {
        [SerializeField]
        TextMesh textMesh;

        public string resetText = "";
        public void SetText(string text)
        {
            textMesh.text = text;
        }

        public void ResetText()
        {
            textMesh.text = resetText;
        }
    }
}
