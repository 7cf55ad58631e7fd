/*
 * Draws a vertical rod from three renderers and lets callers set its size and color and read its
 * center. SetSize lays out the pieces, then has the RendererAnchor recompute.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;

public class PointiRodDsp : MonoBehaviour
{
    [SerializeField] private Renderer m_Up;
    [SerializeField] private Renderer m_Mid;
    [SerializeField] private Renderer m_Down;

    [SerializeField] private RendererAnchor m_RA;

    private float m_Size = 1;
    public float Size => m_Size;

    public void SetSize(float _value)
    {
        m_Size = _value;
        Compute(m_Size);
    }

    public Vector3 Center()
    {
        return m_Mid.transform.position;
    }

    private void Compute(float _value)
    {
        if (_value > 0)
        {
            m_Up.enabled = true;
            m_Mid.enabled = true;

            // Example: size 4 puts the bottom at 0, the middle at 1.5 scaled 4 tall with its
            // texture tiled 4 times, and the top at 3.
            var sz = (_value - 1);

            m_Down.transform.localPosition = Vector3.zero;
            m_Mid.transform.localPosition = new Vector3(0, sz * 0.5f, 0);
            m_Mid.transform.localScale = new Vector3(1, _value, 1);
            m_Up.transform.localPosition = new Vector3(0, sz, 0);
            m_Mid.GetMat().mainTextureScale = new Vector2(1, _value);
        }
        else
        {
            // Size 0 or less hides top and middle; the bottom's enabled state is left as it was.
            m_Up.enabled    = false;
            m_Mid.enabled   = false;
        }
        m_RA.Compute();
    }

	public void SetColor(Color _col)
	{
		m_Up.GetMat().color = _col;
		m_Mid.GetMat().color = _col;
		m_Down.GetMat().color = _col;
	}
}
