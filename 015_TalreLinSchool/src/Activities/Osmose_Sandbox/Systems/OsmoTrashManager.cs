/*
 * Lets a dragged digit send its whole number to a trash target. While a digit drag is in progress,
 * Update compares the digit's collider bounds with the trash collider's bounds in the z = 0 plane,
 * and grows or shrinks the trash's parent through scale coroutines. On drag end, an overlap hands
 * the number's GameObject to the trash to destroy, and the trash is scaled back. Each added number
 * is registered with the trash and subscribed to its digit drag events.
 */
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using UnityEngine;
using TalreLin.School.Activities.Osmose_Sandbox.Entities;
using TalreLin.School.Core.Tools.Poubelle;
using UnityEngine.UI;
using System.Collections;
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.Osmose_Sandbox.Systems
{
  public class OsmoTrashManager : EntitySystem
  {
    [SerializeField]
    Trash trash;

    [SerializeField]
    float trashScaleOnOver = 1.1f;

    /// <summary>
    /// The digit currently being dragged. It is null when no drag is active, which turns off the
    /// checks in Update.
    /// </summary>
    OsmoDigit dragging;

    float trashOriginalScale;

    /// <summary>
    /// Each handle is non-null while its animation runs and is cleared by ScaleTrash, so the same
    /// scaling is not restarted every frame.
    /// </summary>
    Coroutine trashGrow, trashReduce;

    [Enject]
    EntityModel<OsmoNumber> numbers;

    public override void Start()
    {
      base.Start();

      numbers.OnEntityAdded += Numbers_OnEntityAdded;
      numbers.OnEntityRemoved += Numbers_OnEntityRemoved;

      // Only the x component of scale is read here and in every later scale check.
      trashOriginalScale = trash.transform.parent.localScale.x;
    }

    void Numbers_OnEntityRemoved(OsmoNumber entity)
    {
      // The Unity object check skips entities that are already destroyed.
      if (entity)
      {
        entity.DigitDragEnd -= OnDragEnd;
      }
    }

    void Numbers_OnEntityAdded(OsmoNumber entity)
    {
      trash.RegisterGO(entity.gameObject);

      entity.DigitDragStart += OnDragStart;
      entity.DigitDragEnd += OnDragEnd;
    }

    void OnDragStart(OsmoNumber n, OsmoDigit d)
    {
      dragging = d;
    }

    void Update()
    {
      if (dragging)
      {
        Bounds bounds = trash.GetComponentInChildren<Collider>().bounds;
        // Both centres are flattened to z = 0, so overlap depends only on x and y.
        bounds.center = new Vector3(bounds.center.x, bounds.center.y, 0);

        Bounds digitBounds = dragging.Collider.bounds;
        digitBounds.center = new Vector3(digitBounds.center.x, digitBounds.center.y, 0);

        if (digitBounds.Intersects(bounds))
        {
          // The trash grows only from its original scale and only when no grow is running.
          // StopAllCoroutines first cancels any scale animation running on this component.
          if (trash.transform.parent.localScale.x - trashOriginalScale < Mathf.Epsilon && trashGrow == null)
          {
            StopAllCoroutines();
            trashGrow = StartCoroutine(ScaleTrash(trashScaleOnOver));
          }
        }
        else
        {
          if (trash.transform.parent.localScale.x - trashOriginalScale > Mathf.Epsilon && trashReduce == null)
          {
            StopAllCoroutines();
            trashReduce = StartCoroutine(ScaleTrash(trashOriginalScale));
          }
        }
      }
    }

    void OnDragEnd(OsmoNumber n, OsmoDigit d)
    {
      Bounds bounds = trash.GetComponentInChildren<Collider>().bounds;
      bounds.center = new Vector3(bounds.center.x, bounds.center.y, 0);

      Bounds digitBounds = d.Collider.bounds;
      digitBounds.center = new Vector3(digitBounds.center.x, digitBounds.center.y, 0);

      if (digitBounds.Intersects(bounds))
      {
        // The whole number is destroyed, not just the dragged digit.
        trash.Destroy(n.gameObject);
      }

      // The trash shrinks back after every drop, whether or not the number was destroyed.
      if (trash.transform.parent.localScale.x - trashOriginalScale > Mathf.Epsilon && trashReduce == null)
      {
        StopAllCoroutines();
        trashReduce = StartCoroutine(ScaleTrash(trashOriginalScale));
      }

      dragging = null;
    }

    /// <summary>
    /// Animates the x scale from its current value, so an interrupted animation carries on from
    /// where it stopped. Both handles are cleared when it finishes.
    /// </summary>
    IEnumerator ScaleTrash(float scale, float duration = 0.2f)
    {
      yield return StartCoroutine(AnimationUtils.Scale(trash.transform.parent, trash.transform.parent.localScale.x, scale, duration));

      trashGrow = null;
      trashReduce = null;
    }
  }
}
