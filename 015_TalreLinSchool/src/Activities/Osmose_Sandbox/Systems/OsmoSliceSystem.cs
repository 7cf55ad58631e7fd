/*
 * Splits numbers with a swipe gesture. While the pointer is held, world-space samples are recorded
 * at a fixed interval and aged out. Each consecutive pair of samples is tested against the segment
 * between every pair of neighbouring digit centres on each interactive number. A crossing that
 * passes IsSlicePossible spawns a new number below the source holding the sliced part, and the
 * source keeps the rest. A trail follows the pointer. The system disables itself during digit or
 * atom drags on numbers it subscribed to, and restores its earlier enabled state at the end of the
 * frame after the drag ends.
 */
using TalreLin.Entities;
using UnityEngine;
using TalreLin.Entities.Attributes;
using System;
using System.Collections.Generic;
using System.Collections;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using Zenject;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Utilities;


namespace TalreLin.School.Activities.Osmose_Sandbox.Systems
{
  /// <summary>
  /// A recorded gesture sample: a world position plus the Time.time at which it was taken, used to
  /// age samples out.
  /// </summary>
  struct SlicePosition
  {
    internal Vector3 position;
    internal float time;

    internal SlicePosition(Vector3 position, float time)
    {
      this.position = position;
      this.time = time;
    }
  }

  public class OsmoSliceSystem : EntitySystem
  {
    [Inject]
    private IInstantiator instantiator;

    [Inject]
    MultiTouchMgr multiTouchManager;

    /// <summary>
    /// sliceRecordInterval is the number of seconds between samples.
    /// </summary>
    [Header("Parameters")]

    [SerializeField]
    float sliceRecordInterval = 0.01f;

    /// <summary>
    /// Age in seconds past which the oldest sample is dropped.
    /// </summary>
    [SerializeField]
    float slicePositionLifeTime = 0.5f;

    /// <summary>
    /// Upper limit on stored samples. Adding one more removes the oldest.
    /// </summary>
    [SerializeField]
    int sliceMaxPositions = 50;

    List<SlicePosition> slicePositions = new List<SlicePosition>();

    [SerializeField, Header("Dependencies")]
    OsmoNumber numberPrefab;

    [SerializeField]
    TrailRenderer trailPrefab;

    [SerializeField]
    bool allowSliceInBlobMode;

    [SerializeField]
    bool debugClickShiftEnabled;

    [SerializeField]
    bool drawGizmosEnabled;

    [SerializeField]
    AudioClip sliceSound;

    TrailRenderer trail;

    float sliceRecordTimer;

    /// <summary>
    /// The enabled state saved when a drag begins and put back by RestoreEnabled.
    /// </summary>
    bool enabledTemp;

    [Enject]
    EntityModel<OsmoNumber> numbers;

    public override void Start()
    {
      base.Start();
      numbers.OnEntityAdded += OnOsmoNumberAdded;
      numbers.OnEntityRemoved += OnOsmoNumberRemoved;

      // The trail is created once here, then repositioned every frame by UpdateSliceTrailRenderer.
      trail = Instantiate(trailPrefab);
      trail.gameObject.SetActive(true);

    }

    public void Update()
    {
      UpdateSliceGesture();
      UpdateSliceTrailRenderer();
    }

    private void UpdateSliceGesture()
    {
      

      if (multiTouchManager.CurrentState == MultiTouchMgr.TouchState.ClickDown)
      {
        var pos = multiTouchManager.MousePosition();
        // The timer counts down only while the pointer is pressed. At most one sample is taken per
        // frame, so an interval shorter than a frame still yields one sample per frame.
        sliceRecordTimer -= Time.deltaTime;

        if (sliceRecordTimer <= 0.0f)
        {
          slicePositions.Add(new SlicePosition(Camera.main.ScreenToWorldPoint(pos), Time.time));
          sliceRecordTimer = sliceRecordInterval;

          if (slicePositions.Count > sliceMaxPositions)
          {
            slicePositions.RemoveAt(0);
          }
        }

        // At most one expired sample is removed per frame, so old samples drain gradually rather
        // than all at once.
        if (slicePositions.Count > 0 && Time.time - slicePositions[0].time > slicePositionLifeTime)
        {
          slicePositions.RemoveAt(0);
        }

        // At least three samples are needed, which gives at least two segments. Each consecutive
        // pair forms one swipe segment.
        if (slicePositions.Count > 2)
        {
          for (int i = 0; i < slicePositions.Count - 1; i++)
          {
            SlicePosition pos1 = slicePositions[i];
            SlicePosition pos2 = slicePositions[i + 1];

            foreach (OsmoNumber n in numbers)
            {

              if (!n.blockInteraction)
              {
                // This condition reduces to: blob-mode numbers can be sliced only when
                // allowSliceInBlobMode is set, and other numbers always can.
                if ((!allowSliceInBlobMode && !n.BlobMode) ||
                   allowSliceInBlobMode)
                {
                  int k = 0;
                  foreach (OsmoDigit d in n.Digits)
                  {
                    // k counts the digits, so the first digit is skipped and each later digit k is
                    // paired with digit k-1. Inside the loop the upper bound always holds.
                    if (k > 0 && k < n.Digits.Count)
                    {
                      Vector3 p3Vec = d.transform.position;
                      Vector3 p4Vec = n.Digits[k - 1].transform.position;
                      Vector2 p3 = new Vector2(p3Vec.x, p3Vec.y);
                      Vector2 p4 = new Vector2(p4Vec.x, p4Vec.y);
                      Vector2 res = Vector2.zero;
                      // Only x and y take part: the digit segment is built in 2D, and the swipe
                      // positions lose their z when passed as 2D points.
                      if (GeometryUtil.IntersectSegmentSegment(ref res, p3, p4, pos1.position, pos2.position))
                      {
                        float targetValue = 0;
                        float sourceValue = 0;
                        
                        // Nothing stops later segments in the same frame from slicing again. Each
                        // attempt recomputes the split from the number's current value.
                        if (IsSlicePossible(n, d, ref sourceValue, ref targetValue))
                        {
                            Slice(n, d, sourceValue, targetValue);
                        }
                      }

                    }
                    k++;
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        // Releasing the pointer clears all samples, so the next press starts a fresh gesture.
        slicePositions.Clear();
      }
    }

    private void UpdateSliceTrailRenderer()
    {
      // In any state other than Stationnary, the trail moves to the pointer's world x and y with z
      // pinned at 0.
      if (multiTouchManager.CurrentState != MultiTouchMgr.TouchState.Stationnary)
      {
        if (trail && trail.gameObject.activeInHierarchy)
        {
          var pos = multiTouchManager.MousePosition();
          var targetPos = Camera.main.ScreenToWorldPoint(pos);
          trail.transform.SetXYZ(targetPos.x, targetPos.y, 0.0f);
        }
      }
    }

    /// <summary>
    /// These subscriptions mirror the removals in OnOsmoNumberRemoved, so a removed number no
    /// longer calls into this system.
    /// </summary>
    public void OnOsmoNumberAdded(OsmoNumber number)
    {
      number.DigitClick += OnDigitClick;
      number.AtomDragStart += OnAtomDragStart;
      number.AtomDragEnd += OnAtomDragEnd;
      number.DigitDragStart += OnDigitDragStart;
      number.DigitDragEnd += OnDigitDragEnd;
    }

    public void OnOsmoNumberRemoved(OsmoNumber number)
    {
      number.DigitClick -= OnDigitClick;
      number.AtomDragStart -= OnAtomDragStart;
      number.AtomDragEnd -= OnAtomDragEnd;
      number.DigitDragStart -= OnDigitDragStart;
      number.DigitDragEnd -= OnDigitDragEnd;
    }

    private void OnDigitDragStart(OsmoNumber n, OsmoDigit d)
    {

      // Saving enabled before clearing it means a drag that starts while the system is already off
      // restores it to off.
      enabledTemp = enabled;
      enabled = false;

    }

    private void OnDigitDragEnd(OsmoNumber n, OsmoDigit d)
    {
      StartCoroutine(RestoreEnabled());
    }

    void OnAtomDragStart(OsmoNumber n, OsmoDigit d, OsmoAtom a)
    {

      enabledTemp = enabled;
      enabled = false;

    }

    void OnAtomDragEnd(OsmoNumber n, OsmoDigit d, OsmoAtom a)
    {
      StartCoroutine(RestoreEnabled());
    }

    /// <summary>
    /// Restoring is deferred to the end of the current frame, so this system's Update does not run
    /// during the frame in which the drag ends.
    /// </summary>
    IEnumerator RestoreEnabled()
    {
      yield return new WaitForEndOfFrame();
      enabled = enabledTemp;
    }

    /// <summary>
    /// targetSlice comes from NumberUtility.GetValueBetweenDigits over digit d down to the number's
    /// minimum digit. sourceSlice is the value minus that, computed with AddFloatsSafely. A slice
    /// needs both parts positive and d below the number's maximum digit.
    /// </summary>
    public bool IsSlicePossible(OsmoNumber n, OsmoDigit d, ref float sourceSlice, ref float targetSlice)
    {
      targetSlice = NumberUtility.GetValueBetweenDigits(n.Value, d.Digit, NumberUtility.GetMinDigit(n.Value));
      sourceSlice = NumberUtility.AddFloatsSafely(n.Value, -targetSlice);

      return targetSlice > 0.0f && sourceSlice > 0.0f && d.Digit < NumberUtility.GetMaxDigit(n.Value);
    }

    /// <summary>
    /// Checks and slices in one call. When the check fails it returns false and changes nothing.
    /// </summary>
    public bool Slice (OsmoNumber n, OsmoDigit d)
    {
      float targetSlice = 0;
      float sourceSlice = 0;

      if (IsSlicePossible(n, d, ref sourceSlice, ref targetSlice))
      {
        Slice(n, d, sourceSlice, targetSlice);
        return true;
      }

      return false;
    }

    /// <summary>
    /// The new number takes targetSlice, starts at digit d's position and moves down by one
    /// DigitSize, matching the source's blob mode. The source keeps sourceSlice, set with false as
    /// the second argument.
    /// </summary>
    private void Slice(OsmoNumber n, OsmoDigit d, float sourceSlice, float targetSlice)
    {
      OsmoNumber newNumber = instantiator.InstantiatePrefabForComponent<OsmoNumber>(numberPrefab);
      newNumber.SetValue(targetSlice);
      newNumber.SetPosition(n.GetPosition(d.Digit), d.Digit);
      newNumber.Translate(new Vector3(0, -n.DigitSize, 0), 0.5f, d.Digit);
      newNumber.SetBlobMode(n.BlobMode);
      n.SetValue(sourceSlice, false);

      Vector3 pos = newNumber.transform.position;
      // A new number worth less than 1 is placed one unit further along z than the source,
      // otherwise one unit nearer, so z order depends on the sliced value.
      if (targetSlice < 1.0f)
        pos.z = n.transform.position.z + 1.0f;
      else
        pos.z = n.transform.position.z - 1.0f;

      newNumber.transform.position = pos;

      if (sliceSound)
        SoundMgr.PlaySoundOnCam(sliceSound, 0.4f, false);
    }

    /// <summary>
    /// With the debug flag on, holding either shift key while clicking a digit slices a non-blob
    /// number without a gesture.
    /// </summary>
    private void OnDigitClick(OsmoNumber n, OsmoDigit d)
    {
      if (debugClickShiftEnabled && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
      {
        if (!n.BlobMode)
          Slice(n, d);
      }
    }

    /// <summary>
    /// When enabled, draws every stored sample as a blue sphere. The red set first is overwritten
    /// before any sphere is drawn.
    /// </summary>
    private void OnDrawGizmos()
    {
      if (drawGizmosEnabled)
      {
        Gizmos.color = Color.red;

        foreach (SlicePosition p in slicePositions)
        {
          Gizmos.color = Color.blue;
          Gizmos.DrawSphere(p.position, 0.1f);
        }
      }
    }
  }
}
