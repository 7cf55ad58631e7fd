/*
 * Shows or hides a help panel root. Clicking the background hides it, and ShowHelp also moves this
 * object last among its siblings so it draws on top. Each show or hide call fires the matching
 * serialized UnityEvent. Start applies startRevealed without firing either event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TalreLin.School.Helps
{
  public class HelpDisplayer : MonoBehaviour
  {
    [SerializeField]
    private GameObject root;
    [SerializeField]
    private Button background;
    [SerializeField]
    private bool startRevealed;
    [SerializeField]
    private UnityEvent _OnShow = null;
    [SerializeField]
    private UnityEvent _OnHide = null;
    /// <summary>
    /// These events forward to the serialized UnityEvents, so listeners added in code and in the
    /// Inspector fire together.
    /// </summary>
    public event UnityAction OnShow
    {
      add { _OnShow.AddListener(value); }
      remove { _OnShow.RemoveListener(value); }
    }
    public event UnityAction OnHide
    {
      add { _OnHide.AddListener(value); }
      remove { _OnHide.RemoveListener(value); }
    }

    private void Start()
    {
      background.onClick.AddListener(HideHelp);
      DisplayHelp(startRevealed);
    }

    public void ShowHelp()
    {
      DisplayHelp(true);
      transform.SetAsLastSibling();
      _OnShow.Invoke();
    }

    public void HideHelp()
    {
      DisplayHelp(false);
      _OnHide.Invoke();
    }

    private void OnDestroy()
    {
      HideHelp();
      background.onClick.RemoveListener(HideHelp);
    }

    private void DisplayHelp(bool active)
    {
      root.SetActive(active);
    }
  }
}
