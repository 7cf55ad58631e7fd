/*
 * Drives one labelled line of a number line: a LineRenderer draws it and a TextMesh shows its
 * integer Value. The label follows the line's first point, and its scale and x moves are tweened
 * over 0.2 s.
 */
using UnityEngine;
using DG.Tweening;
namespace TalreLin.School.Core.Tools.NbrLineC
{
    public class NbrLineCLine : MonoBehaviour
    {
        [SerializeField] LineRenderer lineRenderer;
        public int Value { get; private set; }
        //Set Color
        public void SetColors(Color start, Color end)
        {
            lineRenderer.startColor = start;
            lineRenderer.endColor = end;
        }
        //set size
        public void SetWidth(float start, float end)
        {
            lineRenderer.startWidth = start;
            lineRenderer.endWidth = end;
        }
        //Set Position
        public void SetPositions(Vector3[] posList)
        {
            lineRenderer.SetPositions(posList);
            // The label sits 0.45 left of the first point, e.g. x = 2 puts it at 1.55, with y and
            // z reset to 0.
            text.transform.localPosition = new Vector3(posList[0].x - 0.45f, 0, 0);
        }
        public void ShowText(bool show)
        {
            text.transform.DOScale(show ? Vector3.one : Vector3.zero, 0.2f);
        }
        //Set Number
        [SerializeField] TextMesh text;
        public void SetValue(int val)
        {
            Value = val;
            text.text = val.ToString();
        }
        public void SetTextColor(Color color)
        {
            text.color = color;
        }
        public void SetTextSize(float size)
        {
            text.characterSize = size;
        }
        public void SetTextLocalXPos(float x)
        {
            text.DOKill();
            text.transform.DOLocalMoveX(x, 0.2f).SetEase(Ease.OutBack);
        }
        public void ResetTextPos()
        {
            text.DOKill();
            // Returns the label to the same offset SetPositions uses, read back from the line's
            // first point.
            text.transform.DOLocalMoveX(lineRenderer.GetPosition(0).x - 0.45f, 0.2f).SetEase(Ease.OutBack);
        }
    }
}
