/*
 * Creates a number from the on-screen keypad. Pressing Return spawns an OsmoNumber holding the
 * typed amount at the toggle's position, resets the keypad and flips the toggle. The number is
 * then moved to a random height right of the view's centre.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using TalreLin.School.Activities.Osmose_Sandbox.View;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Utilities;
namespace TalreLin.School.Activities.Osmose_Sandbox.Systems
{
  public class OsmoSpawnManager : MonoBehaviour
  {
    [Inject]
    private DiContainer factory;

    [SerializeField]
    Toggle numericKeyboardToggle;

    [SerializeField]
    NumericKeyPad numericKeyboard;

    [SerializeField]
    OsmoNumber osmoNumberPrefab;

    public void Start()
    {
      numericKeyboard.onKeyActioned += OnKeyActioned;
    }

    void OnKeyActioned(NumericKeyPad keyboard, KeyCode keyCode, int amount)
    {
      // Only Return acts here. Other keys are left to the keypad itself.
      if (keyCode == KeyCode.Return)
      {
        CreateNumber(amount);
        numericKeyboard.Reset();
        numericKeyboardToggle.isOn = !numericKeyboardToggle.isOn;
      }
    }

    void CreateNumber(float number)
    {
      StartCoroutine(CreateAnimation(number));
    }

    IEnumerator CreateAnimation(float number)
    {

      OsmoNumber n = factory.InstantiatePrefabForComponent<OsmoNumber>(osmoNumberPrefab);

      Vector3 pos = numericKeyboardToggle.transform.position;
      pos.z = 0;
      n.SetValue(number);
      n.SetPosition(pos, NumberUtility.GetMaxDigit(number));
    
      // Two end-of-frame waits pass before the move, so TranslateTo is called two frames after the
      // number is positioned.
      yield return new WaitForEndOfFrame();

      yield return new WaitForEndOfFrame();

      Vector3 target = Vector3.zero;

      // y is random within 80% of the orthographic half-height. x is half the half-width right of
      // centre, then shifted left 1.2 per unit of the highest digit index. For example, size 5,
      // aspect 1.6 and highest digit 2 give x = 4 - 2.4 = 1.6.
      target.y += Random.Range(-Camera.main.orthographicSize * 0.8f, Camera.main.orthographicSize * 0.8f);
      target.x += Camera.main.orthographicSize * Camera.main.aspect * 0.5f;
      target.x -= 1.2f * NumberUtility.GetMaxDigit(number);
      n.TranslateTo(target, 0.5f, NumberUtility.GetMaxDigit(number));
    }
  }
}
