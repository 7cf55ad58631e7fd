/*
 * Number-line quiz card that shows or hides a star child and records that choice in a flag
 * readable through StarIsVisible.
 */
using TalreLin.School.Core.Tools.Card.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.NumberLineD_Quiz
{
  public class CardNbrLine : CardVlb
  {
    private bool m_StarIsVisible = true;

    [SerializeField]
    private GameObject m_Star;
    public bool StarIsVisible{
      get{return m_StarIsVisible;}
    }

    public GameObject Star { get => m_Star;}

    public void ShowStar(bool _value){
      m_StarIsVisible = _value;
      m_Star.gameObject.SetActive(_value);
    }
    /// <summary>
    /// True activates the inherited m_Root object, false deactivates it.
    /// </summary>
    public void HideValue(bool _value){
      m_Root.SetActive(_value);
    }
  }
}
