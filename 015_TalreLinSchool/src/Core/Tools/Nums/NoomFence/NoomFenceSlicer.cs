/*
 * Turns a single-pointer drag that starts on no touchable object into a cutting stroke across
 * number fences. Update samples the pointer path one screen unit at a time and raycasts each
 * sample against the "Nums" layer. The first fence hit outside its empty top-right area becomes
 * the target, and its entry point is recorded. Each later sample passes the entry point and the
 * current point to TrySlice, which picks a horizontal or vertical cut from the stroke's local
 * angle. The slice methods then replace the fence with two copies whose values sum to the
 * original, fire events and destroy it. A particle follows the pointer, and the drag ends on
 * release, a second touch or a cut.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    /// <summary>
    /// A concrete subclass, so the generic UnityEvent can be serialized and wired in the inspector.
    /// </summary>
    [System.Serializable]
    public class EventNumsHorizontal : UnityEngine.Events.UnityEvent<NoomFence>
    {
    }

    public class NoomFenceSlicer : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem m_PS;

        [Inject]
        MultiTouchMgr touchMgr;

        [Inject]
        DiContainer factory;

        bool isDraging = false;

        ParticleSystem currentParticle;
        Vector3 lastPos = Vector3.zero;

        public EventNumsHorizontal eventSlice;
        public EventNumsHorizontal eventDestroy;
        public UnityEngine.Events.UnityEvent eventSliced;

        List<NoomFence> numsJusteCreated = new List<NoomFence>();

        AudioSource m_Audio;
        NoomFence currentNoomfence = null;
        NoomFenceMergeable currentNoomfenceMergeable = null;
        Vector3 screenSliceEntryPoint = Vector3.zero;
        Camera mainCamera=null;
        /// <summary>
        /// Tolerance in degrees around horizontal (0 or 180) and vertical (90).
        /// </summary>
        float sliceAngleTreshold = 20;

        void Awake()
        {
            mainCamera = Camera.main;
        }

        void Update()
        {
            //initialize drag when mouse/pointer/finger goes down
            if (touchMgr.GetTouchCount() < 2 && !isDraging && touchMgr.CurrentState == MultiTouchMgr.TouchState.ClickDown && touchMgr.CurrentTouchable == null)
            {
                OnStartDrag();
            }

            if (isDraging)
            {
                numsJusteCreated.Clear();
                if (touchMgr.CurrentState == MultiTouchMgr.TouchState.Drag)
                {
                    // The do-while samples at least once even without movement, and it stops early
                    // once a cut ends the drag. Example: moving from (0,0) to (3,0) samples x = 0,
                    // 1 and 2, and x = 3 becomes lastPos for the next frame.
                    float step = 1;
                    Vector3 dir = (touchMgr.MousePosition() - lastPos);
                    float dist = dir.magnitude;
                    dir = dir.normalized;
                    float walked = 0;
                    do
                    {
                        Vector3 p = lastPos + dir * walked;
                        SLice_LL(p);
                        walked += step;
                    }
                    while (walked < dist && isDraging);
                }
                lastPos = touchMgr.MousePosition();

                //particle sticks to the last used mouse/touch position
                Vector3 world_pos = mainCamera.ScreenToWorldPoint(lastPos);
                world_pos.z = 0;
                if (currentParticle)
                {
                    currentParticle.transform.position = world_pos;
                }

                //stop drag on mouse up or another finger touch
                if (touchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp
                    || touchMgr.CurrentState == MultiTouchMgr.TouchState.None
                    || touchMgr.GetTouchCount() >= 2)
                {
                    OnEndDrag();
                }
            }
        }

        void OnStartDrag()
        {
            isDraging = true;
            lastPos = touchMgr.MousePosition();
            this.currentParticle = factory.InstantiatePrefabForComponent<ParticleSystem>(m_PS);
            currentParticle.transform.parent = transform.parent;
            currentParticle.transform.localScale = Vector3.one;
        }

        bool PointOverlapsTransparentAreaOfNoomfence(NoomFence noomFence, Vector3 screenPoint)
        {
            Vector3 entryPointRelativeToNoomfence = noomFence.transform.InverseTransformPoint(mainCamera.ScreenToWorldPoint(screenPoint));
            // Rows filled in the rightmost column. Example: value 23 in base 10 gives 3, so a
            // point in the last column above local y 3 lands on the empty part.
            int digits = Mathf.Abs(noomFence.Value) % noomFence.NumberBase;
            int width = Mathf.FloorToInt(noomFence.GetSize().x);
            // Rounds local x to a tile index, for example 1.6 gives floor(2.1) = 2.
            int entryPointTileX = Mathf.FloorToInt(Mathf.Abs(entryPointRelativeToNoomfence.x) + 0.5f);
            // A remainder of 0 means the last column is full, so there is no empty part.
            if (digits == 0)
            { 
                return false;
            }
            return entryPointTileX == width - 1 && entryPointRelativeToNoomfence.y > digits;
        }

        void SLice_LL(Vector3 _mousePos)
        {
            NoomFence nums = null;

            Ray ray = Camera.main.ScreenPointToRay(_mousePos);

            RaycastHit hit;
            // Bit mask that selects only the "Nums" layer.
            int layerMask = 1 << LayerMask.NameToLayer("Nums");
            if (Physics.Raycast(ray, out hit, 10000, layerMask))
            {
                nums = hit.collider.GetComponent<NoomFence>();
            }

            // The target is fixed at the first valid hit. Samples over a fence's empty area are
            // skipped, so the entry point lies on a drawn tile.
            if (currentNoomfence == null && nums != null)
            {
                if (!PointOverlapsTransparentAreaOfNoomfence(nums, _mousePos))
                {
                    currentNoomfence = nums;
                    currentNoomfenceMergeable = currentNoomfence.GetComponent<NoomFenceMergeable>();
                    screenSliceEntryPoint = _mousePos;
                }
            }
            else if (currentNoomfence != null && currentNoomfenceMergeable.MergeEnable)
            {
                if (TrySlice(currentNoomfence, screenSliceEntryPoint, _mousePos)) OnEndDrag();
                //easier to slice horizontally than vertically, since you need to slice every row vertically but only slice once horizontally
            }
        }

        #region Fence Slicing
        bool TrySlice(NoomFence _n, Vector3 _mouseEntryPoint, Vector3 _mouseExitPoint)
        {
            Vector3 entryPointRelativeToNoomfence = _n.transform.InverseTransformPoint(mainCamera.ScreenToWorldPoint(_mouseEntryPoint));
            Vector3 exitPointRelativeToNoomfence= _n.transform.InverseTransformPoint(mainCamera.ScreenToWorldPoint(_mouseExitPoint));
            Vector2 localDist = exitPointRelativeToNoomfence - entryPointRelativeToNoomfence;

            int tileDistanceX = Mathf.CeilToInt(Mathf.Abs(exitPointRelativeToNoomfence.x - entryPointRelativeToNoomfence.x));
            int tileDistanceY = Mathf.CeilToInt(Mathf.Abs(exitPointRelativeToNoomfence.y - entryPointRelativeToNoomfence.y));
            // Folds the direction into 0 to 180 degrees. Dragging left gives atan2 = π, and π % π
            // = 0, so the angle is 0. Dragging down gives |-π/2| = 90.
            float localSliceAngle = Mathf.Abs(Mathf.Rad2Deg * (Mathf.Atan2(localDist.y, localDist.x) % Mathf.PI));

            Vector2 size = _n.GetSize();
            // Strokes shorter than about 0.71 local units are ignored, and sampling continues.
            if (localDist.sqrMagnitude < .5f)
            {
                return false;
            }

            bool shouldSliceHorizontally = false;
            bool shouldSliceVertically = false;

            // With a 20-degree threshold the two ranges (below 20 or above 160, and 70 to 110)
            // cannot both match. A fence one column wide cannot be cut vertically.
            if (localSliceAngle < sliceAngleTreshold || 180 - localSliceAngle < sliceAngleTreshold)
            {
                shouldSliceHorizontally = true;
            }
            if (size.x > 1 && localSliceAngle > 90 - sliceAngleTreshold && localSliceAngle < 90 + sliceAngleTreshold)
            {
                shouldSliceVertically = true;
            }

            // Cut row = entry y plus the absolute y travel, rounded. Example: entry 1.2 and exit
            // 1.6 give 1.6, so the row is 2.
            int sliceHorPos = Mathf.RoundToInt(entryPointRelativeToNoomfence.y + Mathf.Abs(exitPointRelativeToNoomfence.y - entryPointRelativeToNoomfence.y));
            // Example: entry x 0.9 and exit x 1.1 give 0.9 + 0.2 + 0.25 = 1.35, so the column is
            // 1.
            int sliceVerPos = Mathf.RoundToInt(entryPointRelativeToNoomfence.x + Mathf.Abs(exitPointRelativeToNoomfence.x - entryPointRelativeToNoomfence.x) + .25f);
            int digits = Mathf.Abs(_n.Value) % _n.NumberBase;

            // The cut row must lie strictly between the bottom and the top of the fence.
            if (shouldSliceHorizontally && !shouldSliceVertically && sliceHorPos > 0 && sliceHorPos < size.y)
            {
                // A single-column fence crossed by 0 to 1 local units in x gets a plain horizontal
                // split.
                if (size.x == 1 && tileDistanceX == size.x)
                {
                    SliceHorizontal(_n, sliceHorPos); //LLL|| on same row
                }
                else
                {
                    if (digits == 0) digits = _n.NumberBase;
                    // Length of the stroke inside the last column, with x clamped up to that
                    // column's start. Example: width 3, entry x 0.5 and exit x 2.6 give 2.6 − 2 =
                    // 0.6.
                    float sliceLenghtOnLastColumn = Mathf.Abs(Mathf.Max(exitPointRelativeToNoomfence.x, size.x - 1)
                        - Mathf.Max(entryPointRelativeToNoomfence.x, size.x - 1));
                    // The cut must lie below the top of the last column and cross more than 0.35
                    // of it. Otherwise nothing is cut and the drag goes on.
                    if (sliceHorPos < digits && sliceLenghtOnLastColumn > 0.35f)
                    {
                        SplitRightmostRodAndSliceHorizontally(_n, sliceHorPos, digits);
                    }
                    else return false;
                }
                PlayZipScratchAudio();
                return true;
            }
            else if (shouldSliceVertically && !shouldSliceHorizontally && sliceVerPos > 0 && sliceVerPos < size.x)
            {
                // A cut just left of a partial last column must cross at least that column's
                // height, measured from its top or from the entry point, whichever is lower. Any
                // other vertical cut must cross a full base of rows.
                if (digits>0 && sliceVerPos == size.x - 1)
                {
                    tileDistanceY = Mathf.RoundToInt(Mathf.Abs(exitPointRelativeToNoomfence.y - Mathf.Min(entryPointRelativeToNoomfence.y, digits)));
                    if (tileDistanceY < digits)
                    {
                        return false;
                    }
                }
                else if (tileDistanceY<_n.NumberBase) return false;
                SliceVertical(_n, sliceVerPos);
                PlayZipScratchAudio();
                return true;
            }
            return false;
        }

        private void PlayZipScratchAudio()
        {
            // Destroys the previous sound object, so only one zip sound plays.
            if (m_Audio != null) Destroy(m_Audio.gameObject);
            m_Audio = SoundMgr.PlaySoundOnCam("Sounds/zipCratch", 0.1f, false);
        }

        NoomFence SplitRightmostRodAndSliceHorizontally(NoomFence _n, int _v, int _digits)
        {
            Vector3 firstPos = _n.transform.position;
            Vector3 secondPos = _n.transform.position + (_n.GetSize().x - 1) * Vector3.right + _v * Vector3.up;
            
            // Example: value 23 in base 10 with the cut at 1 gives value2 = 3 − 1 = 2 and value1 =
            // 21. With value −23, value2 = −2 and value1 = −21. The piece is placed over the last
            // column, shifted up by the cut height.
            int value2 = _digits - _v;
            if (_n.Value < 0) value2 = -_digits + _v;
            int value1 = _n.Value - value2;

            NoomFence n1 = factory.InstantiatePrefabForComponent<NoomFence>(_n);
            n1.SetValue(value1);
            n1.transform.position = firstPos;
            n1.transform.SetParent(_n.transform.parent);

            NoomFence n2 = factory.InstantiatePrefabForComponent<NoomFence>(_n);
            n2.SetValue(value2);
            n2.transform.position = secondPos;
            n2.transform.SetParent(_n.transform.parent);

            SliceEvents(_n, n1, n2);

            GameObject.Destroy(_n.gameObject);
            // Ends the drag here as well. The caller's later OnEndDrag does nothing because
            // isDraging is already false.
            OnEndDrag();
            return n2;
        }

        void SliceHorizontal(NoomFence _n, int _v)
        {
            Vector3 firstPos = _n.transform.position;
            Vector3 secondPos = _n.transform.position + new Vector3(0, _v, 0);
            Vector2 size = _n.GetSize();
            // Only single-column fences arrive here. Example: 7 cut at 3 gives 3 at the bottom and
            // 4 placed 3 units up; −7 gives −3 and −4.
            int value1 = _v;//Si il est à -13 je veux -1 et -3
            if (_n.Value < 0) value1 = -value1;
            int value2 = _n.Value - value1;

            NoomFence n1 = factory.InstantiatePrefabForComponent<NoomFence>(_n);
            n1.SetValue(value1);
            n1.transform.position = firstPos;
            n1.transform.SetParent(_n.transform.parent);

            NoomFence n2 = factory.InstantiatePrefabForComponent<NoomFence>(_n);
            n2.SetValue(value2);
            n2.transform.position = secondPos;
            n2.transform.SetParent(_n.transform.parent);

            SliceEvents(_n, n1, n2);

            GameObject.Destroy(_n.gameObject);
        }

        void SliceVertical(NoomFence _n, int _v)
        {
            Vector3 firstPos = _n.transform.position;
            Vector3 secondPos = _n.transform.position + new Vector3(_v + 1, 0, 0);
            // Example: 34 in base 10 cut at 2 gives 20 and 14, with 14 placed at x + 3; −34 gives
            // −20 and −14.
            int value1 = _n.NumberBase * _v;//Si il est à -13 je veux -1 et -3
            if (_n.Value < 0) value1 = -value1;
            int value2 = _n.Value - value1;

            NoomFence n1 = factory.InstantiatePrefabForComponent<NoomFence>(_n);
            n1.SetValue(value1);
            n1.transform.position = firstPos;
            n1.transform.SetParent(_n.transform.parent);

            NoomFence n2 = factory.InstantiatePrefabForComponent<NoomFence>(_n);
            n2.SetValue(value2);
            n2.transform.position = secondPos;
            n2.transform.SetParent(_n.transform.parent);

            SliceEvents(_n, n1, n2);

            GameObject.Destroy(_n.gameObject);
        }

        void SliceEvents(NoomFence _origin, NoomFence _n1, NoomFence _n2)
        {
            // The original is notified first, then the destroy and sliced events fire, then
            // eventSlice fires once for each new piece.
            _origin.Sliced(_n1, _n2);
            if (eventDestroy != null) eventDestroy.Invoke(_origin);
            if (eventSliced != null) eventSliced.Invoke();
            if (eventSlice != null) eventSlice.Invoke(_n1);
            if (eventSlice != null) eventSlice.Invoke(_n2);
        }
        #endregion
        void OnEndDrag()
        {
            // The guard makes repeated calls do nothing.
            if (isDraging)
            {
                isDraging = false;
                Destroy(currentParticle.gameObject);
                currentParticle = null;
                numsJusteCreated.Clear();
                currentNoomfence = null;
                currentNoomfenceMergeable = null;
            }
        }
    }
}
