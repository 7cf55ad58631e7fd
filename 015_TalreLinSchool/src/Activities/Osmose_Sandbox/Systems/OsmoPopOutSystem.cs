/*
 * Moves units out of one digit of a number into a new number placed one digit-height below it, and
 * lets further taps move more units from the same digit into that new number. A pick step raycasts
 * a screen point and records which numbers and digits were hit. An end step then uses the first
 * hit either to start a pop-out or to add to one already running. Each PopOut tracks its source,
 * its source digit, the new target number and a start time. Update ends any pop-out whose cooldown
 * has elapsed by sliding the target down and removing it from the active list.
 */
using TalreLin.Entities;
using UnityEngine;
using TalreLin.Entities.Attributes;
using System.Collections.Generic;
using System;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using Zenject;
using VALROVIA.Core.Math;
namespace TalreLin.School.Activities.Osmose_Sandbox.Systems
{
  [Obsolete]
  public class OsmoPopOutSystem : EntitySystem
  {
    [Inject]
    private IInstantiator instantiator;

    [Enject]
    EntityModel<OsmoNumber> numbers;

    [SerializeField]
    OsmoNumber numberPrefab;

    /// <summary>
    /// One active pop-out. Its window stays open while Time.time minus startTime is within
    /// coolDown, and every Pop restarts the window.
    /// </summary>
    public class PopOut
    {
      private OsmoNumber source;
      private OsmoDigit sourceDigit;
      private float coolDown;
      private float startTime;
      private OsmoNumber target;

      public PopOut(OsmoNumber n, OsmoDigit d, OsmoNumber target, float coolDown)
      {
        source = n;
        sourceDigit = d;
        this.coolDown = coolDown;
        this.target = target;
        this.startTime = Time.time;

      }

      public bool CooledDown()
      {
        // The comparison is strict: with coolDown 2 and a start at 10.0, the pop-out counts as
        // cooled down only after 12.0.
        return Time.time - startTime > coolDown;
      }

      public bool IsUsed(OsmoNumber n)
      {
        // A number on either side matches, so tapping the new number also routes to this pop-out.
        return n == source || n == target;
      }

      public void Pop()
      {

        // The target digit is looked up by the same place index as the source digit, so the unit
        // keeps its place value.
        OsmoDigit targetDigit = target.GetDigit(sourceDigit.Digit);

        // Outside blob mode one unit moves by lowering the source digit value by one and raising
        // the target digit value by one.
        if (!source.BlobMode)
        {
          sourceDigit.SetValue(sourceDigit.Value - 1);
          targetDigit.SetValue(targetDigit.Value + 1);
        }
        else
        {
          // In blob mode an actual atom object moves instead: the last child of the source digit's
          // atom container is handed to the target digit, and its Dragable is assigned to the
          // target container's ZSyncDisabledElement.
          OsmoAtom atom = sourceDigit.Atoms.transform.GetChild(sourceDigit.Atoms.transform.childCount - 1).GetComponent<OsmoAtom>();
          sourceDigit.RemoveAtom(atom);
          targetDigit.AddAtom(atom);
          targetDigit.Atoms.ZSyncDisabledElement = atom.GetComponent<Dragable>();
        }
        // Restarting the timer keeps the pop-out open for another full cooldown after every pop.
        this.startTime = Time.time;
      }

      public void EndPop()
      {
        // Moves the target down by the source's DigitSize once more as the pop-out ends.
        target.Translate(new Vector3(0, - source.DigitSize), 0.2f, 0);
      }
    }

    [SerializeField]
    float popOutCooldown = 2.0f;

    [SerializeField]
    int popOutTapCount = 1;

    /// <summary>
    /// When false, numbers in blob mode are skipped entirely by the pick step.
    /// </summary>
    [SerializeField]
    bool popOutInBlobModeEnabled = true;

    /// <summary>
    /// The active pop-outs. Entries are removed only by ProcessCoolDowns.
    /// </summary>
    List<PopOut> popOuts = new List<PopOut>();

    /// <summary>
    /// Scratch list refilled each frame, so expired pop-outs can be removed without changing
    /// popOuts while it is being enumerated.
    /// </summary>
    List<PopOut> cooledDowns = new List<PopOut>();

    /// <summary>
    /// potentialPopOuts and potentialPopOutDigits are parallel lists filled by the pick step, so
    /// entry i of each belongs to the same hit.
    /// </summary>
    List<OsmoNumber> potentialPopOuts = new List<OsmoNumber>();

    List<OsmoDigit> potentialPopOutDigits = new List<OsmoDigit>();

    public override void Start()
    {

    }

    void Update()
    {
      ProcessCoolDowns();
    }

    /// <summary>
    /// Converts the screen point to world space, using the camera's z position as the depth, and
    /// casts forward. It returns true whenever anything was hit, even if no digit matched, in which
    /// case both candidate lists are left empty.
    /// </summary>
    bool ProcessPopOutIntersections(Vector2 screenPosition)
    {
      RaycastHit hit;
      Physics.Raycast(Camera.main.ScreenToWorldPoint
      (
        new Vector3(screenPosition.x, screenPosition.y, Camera.main.transform.position.z)),
        Vector3.forward, out hit
      );
      if (hit.collider)
      {
        // The lists are cleared only on a hit, so a miss leaves the candidates from the previous
        // hit in place.
        potentialPopOuts.Clear();
        potentialPopOutDigits.Clear();

        foreach (OsmoNumber osmoNumber in numbers)
        {

          if (!osmoNumber.BlobMode || popOutInBlobModeEnabled)
          {
            foreach (OsmoDigit osmoDigit in osmoNumber.Digits)
            {
              // A hit on the digit's own collider records this number and digit and stops checking
              // this number's remaining digits.
              if (osmoDigit.gameObject == hit.collider.gameObject)
              {
                potentialPopOuts.Add(osmoNumber);
                potentialPopOutDigits.Add(osmoDigit);
                break;
              }
              // In blob mode a hit on any atom under the digit also selects it. That break only
              // leaves the atom loop, so later digits of the same number are still checked and can
              // add more entries.
              if (osmoNumber.BlobMode)
              {
                foreach (Transform at in osmoDigit.Atoms.transform)
                {
                  if (at.gameObject == hit.collider.gameObject)
                  {
                    potentialPopOuts.Add(osmoNumber);
                    potentialPopOutDigits.Add(osmoDigit);
                    break;
                  }
                }
              }

            }
          }
        }
        return true;
      }
      return false;
    }

    void ProcessCoolDowns()
    {

      cooledDowns.Clear();

      foreach (PopOut popOut in popOuts)
        if (popOut.CooledDown())
          cooledDowns.Add(popOut);

      if (cooledDowns.Count > 0)
      {
        // EndPop runs on every expired entry before any of them are removed from popOuts.
        cooledDowns.ForEach(p => p.EndPop());
        cooledDowns.ForEach(p => popOuts.Remove(p));

      }
    }

    /// <summary>
    /// Only the first candidate is used, and it needs both a positive digit value and a positive
    /// number value. A number with no pop-out starts one, and a number whose pop-out window is
    /// still open gets one more unit. Once the window has elapsed but before Update removes the
    /// pop-out, a tap does nothing.
    /// </summary>
    void ProcessPopOutEnd()
    {

      OsmoNumber n = potentialPopOuts.Count > 0 ? potentialPopOuts[0] : null;
      OsmoDigit d = potentialPopOutDigits.Count > 0 ? potentialPopOutDigits[0] : null;

      if (n && d && d.Value > 0 && n.Value > 0.0f)
      {
        if (!IsPopingOut(n))
        {
          StartPop(n, d);
        }
        else if (!IsCooledDown(n))
        {
          Pop(n);
        }
      }
    }

    bool IsPopingOut(OsmoNumber n)
    {
      foreach (PopOut popOut in popOuts)
        if (popOut.IsUsed(n))
        {
          return true;
        }
      return false;
    }

    /// <summary>
    /// True if any pop-out that uses n has passed its cooldown.
    /// </summary>
    bool IsCooledDown(OsmoNumber n)
    {
      foreach (PopOut popOut in popOuts)
        if (popOut.IsUsed(n) && popOut.CooledDown())
          return true;
      return false;

    }

    /// <summary>
    /// For example, starting from digit 2 creates a new number of value 10^2 = 100 at that digit's
    /// position and moves it one DigitSize lower over 0.3. It then takes 1 from the source digit
    /// and calls UpdateValueFromAtoms on the source.
    /// </summary>
    void StartPop(OsmoNumber n, OsmoDigit d)
    {

      Vector3 target = n.GetPosition(d.Digit);
      target.y -= n.DigitSize;

      OsmoNumber newNumber = instantiator.InstantiatePrefabForComponent<OsmoNumber>(numberPrefab);
      newNumber.SetValue(Mathf.Pow(10, d.Digit));
      newNumber.SetPosition(n.GetPosition(d.Digit), d.Digit);
      newNumber.SetBlobMode(n.BlobMode);
      newNumber.TranslateTo(target, 0.3f, d.Digit);
      d.SetValue(d.Value - 1);
      n.UpdateValueFromAtoms();

      popOuts.Add(new PopOut(n, d, newNumber, popOutCooldown));

      // Places the new number one unit further along z than the source.
      Vector3 pos = newNumber.transform.position;
      pos.z = n.transform.position.z + 1.0f;
      newNumber.transform.position = pos;
    }

    /// <summary>
    /// Forwards to the first pop-out that uses n, and returns false when none does.
    /// </summary>
    bool Pop(OsmoNumber n)
    {
      foreach (PopOut popOut in popOuts)
        if (popOut.IsUsed(n))
        {
          popOut.Pop();
          return true;
        }
      return false;
    }
  }
}
