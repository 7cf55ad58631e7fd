/*
 * Gives a Button press feedback with DOTween. On pointer down, an interactable button shrinks to
 * 0.9 scale in 0.05 s. On release it springs back to full size with an OutBack ease, while a
 * non-interactable button shakes in place instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.NumericalInput.Animations
{
  [RequireComponent(typeof(Button))]
  
  public class NumericalInputButtonAnimator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
  {
    private Button button;

    private void Start()
    {
      this.button = this.GetComponent<Button>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      if (!this.button.interactable)
        return;
      this.transform.DOScale(new Vector3(0.9f, 0.9f), 0.05f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      if (this.button.interactable)
      {
        this.transform.DOScale(Vector3.one, 0.1f).SetEase(Ease.OutBack);
      }
      else 
      {
        this.transform.DOShakePosition(0.1f, 3f, 40, 200f);
      }
    }
  }
}
