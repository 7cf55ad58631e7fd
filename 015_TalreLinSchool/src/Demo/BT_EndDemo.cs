/*
 * Drives an end-of-demo button widget. A fill image shows progress, and while pulsing, the
 * object's scale oscillates and an arrow is shown. Start resets it to empty and not pulsing, and
 * callers set the fill, the pulse and whether the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Demo
{
  public class BT_EndDemo : MonoBehaviour
  {
    [SerializeField]
    private Button ButtonGoTo;
    [SerializeField]
    private Image SliderFill;
    [SerializeField]
    private Image Arrow;

    private bool m_IsPulsing = false;


    private void Start()
    {
      SetFillRatio(0.0f);
      SetPulse(false);
    }

    private void Update()
    {
      float scale = 1.0f;

      if( m_IsPulsing )
      {
        // Scale swings between 0.85 and 1.05, and at 16 rad/s one full cycle takes about 0.39 s.
        scale = 0.95f + 0.1f * Mathf.Cos(Time.time * 16.0f);
      }

      transform.localScale = new Vector3(scale, scale, 1);
    }

    public void SetPulse(bool _b)
    {
      m_IsPulsing = _b;

      Arrow.gameObject.SetActive(_b);
    }

    public bool GetInteractable()
    {
      return ButtonGoTo.interactable;
    }

    public void SetInteractable(bool _b)
    {
      ButtonGoTo.interactable = _b;
    }

    public void SetFillRatio(float N)
    {
      SliderFill.fillAmount = N;
    }
  }
}
