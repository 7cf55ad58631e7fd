/*
 * Builds a horizontal rail of place-value columns, one per power of ten, and keeps one column in
 * focus. Initialize clears the previous build. Setup then creates a PlaceValueSpawner, a side wall
 * and a back wall for each column, walking leftwards, and FocusOnSpawner centres and zooms on the
 * units column. Moving to another column runs the ChangeBox coroutine, which animates root
 * position, this object's scale and CurrentSize together while the working flag blocks most input.
 * Values change through Add, Remove, MoveUp, MoveDown and SetValue, each raising OnValueChange
 * except the dictionary SetValue, and GetValue reads the total back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using VALROVIA.Core.Math;
using TalreLin.School.Utilities;

namespace TalreLin.School.Core.Tools.PlaceValue
{
    public class PlaceValueRail : MonoBehaviour
    {
        [SerializeField]
        private GameObject root;
        [SerializeField]
        private GameObject rootSpawners;
        [SerializeField]
        private GameObject wallPrefab;
        [SerializeField]
        private GameObject wall2Prefab;
        [SerializeField]
        private GameObject backWallPrefab;
        /// <summary>
        /// Holds one back wall per column, in the same order as spawners, so an index into spawners
        /// also indexes backs.
        /// </summary>
        [SerializeField]
        private List<GameObject> backs = new List<GameObject>();
        [SerializeField]
        private GameObject ground;
        [SerializeField]
        private GameObject decimalPrefab;
        [SerializeField]
        private Color selectedCol;
        [SerializeField]
        private Color unselectedCol;
        [SerializeField]
        private Color unselectedCol2;
        [SerializeField]
        private Texture2D textureWhite;
        [SerializeField]
        private Texture2D textureStri;

        [SerializeField]
        private GameObject wallsRoot;

        /// <summary>
        /// Seconds per column crossed, so a jump of three columns takes three times this.
        /// </summary>
        public float duration = 0.5f;

        /// <summary>
        /// Index into spawners of the focused column; Initialize sets it to nbrDecimal, which is
        /// the units column.
        /// </summary>
        public int currentIdx;

        [SerializeField]
        private PlaceValueSpawner spawnerPrefab;
        [SerializeField] 
        private List<PlaceValueSpawnerGrid> cubesPrefab = new List<PlaceValueSpawnerGrid>();
        /// <summary>
        /// True while a column transition runs or while a regroup fills its target column. Reset,
        /// Next, Prec, MoveUp, MoveDown and MoveToSpawner do nothing while it is set.
        /// </summary>
        private bool working = false;
        private List<PlaceValueSpawner> spawners = new List<PlaceValueSpawner>();
        [SerializeField]
        private int tenPowerMax = 4;

        /// <summary>
        /// Number of columns placed before the units column; column k gets power k minus this
        /// value, so with 2 the first two columns are hundredths and tenths.
        /// </summary>
        public int nbrDecimal;

        [SerializeField]
        private GameObject front;
        [SerializeField]
        private GameObject back;
        [SerializeField]
        private GameObject top;


        /// <summary>
        /// Events
        /// </summary>
        public event Action OnValueChange;
        public event Action OnIndexChange;
        public event Action onInitialized;

        /// <summary>
        /// Width of the focused column, interpolated during a transition by LerpCurrentSize.
        /// </summary>
        private float currentSize = 0f;
        public float CurrentSize => currentSize;
        public int NbrDecimal => nbrDecimal;
        public int CurrentIdx => currentIdx;
        public List<PlaceValueSpawner> Spawners => spawners;

        /// <summary>
        /// Building part
        /// </summary>
        public void Initialize(int _tenPowerMax)
        {
            // Coroutines are stopped and working is cleared first, otherwise Reset would skip
            // clearing while a transition was still marked as running.
            StopAllCoroutines();
            working = false;
            // Empties the old columns before their references are dropped from spawners below.
            Reset();
            
            rootSpawners.ClearAllChild();
            spawners.Clear();
            wallsRoot.ClearAllChild();
            backs.Clear();

            tenPowerMax = _tenPowerMax;

            // Scales go back to one so that the positions Setup assigns are not distorted by the
            // zoom of the previous focus.
            transform.localScale = Vector3.one;
            root.transform.localScale = Vector3.one;
            Setup();

            // Index nbrDecimal is the column of power zero.
            currentIdx = nbrDecimal;
            FocusOnSpawner(nbrDecimal);

            if (onInitialized != null)
                onInitialized();
        }
        /// <summary>
        /// Empties every column and raises OnValueChange, but only while no transition or regroup
        /// is running.
        /// </summary>
        public void Reset()
        {
            if (!working)
            {
                spawners.ForEach(x => x.Clear());
                if (OnValueChange != null)
                    OnValueChange();
            }
        }

        /// <summary>
        /// Lays out tenPowerMax columns from right to left in groups of three, with j counting
        /// groups and l the column inside a group. i counts all columns so both loops stop after
        /// the last one. Each group repeats the proportions of the one before it, ten times larger.
        /// </summary>
        private void Setup()
        {
            float currentX = 0f;


            // Shared height of walls and box zones and depth of the floor: with tenPowerMax 4 this
            // is 10^(4/3)*50, about 1077.
            float max = Mathf.Pow(10f, tenPowerMax / 3f) * 50;
            float depth = Mathf.Pow(10f, tenPowerMax / 3f) * 50;
            for (int i = 0, j = 0; j < tenPowerMax && i < tenPowerMax; j++)
            {
             
                //the size of the box in regards the power to have a constant volume of cubes
                float sizeBox0 = Mathf.Pow(10f, j);
                // Width basis of the group: 40 for the first group, 400 for the second.
                float sizeGeneral = (sizeBox0 * 10f) * 4;

                for (int l = 0; l < 3; l++)
                {
                    float scaleCam = 1f;
                    float size = sizeGeneral;
                    float spawnDepth = 0.5f;
                    float spawnSize = 1f;
                    // Column k of the rail, counted across groups, has power k - nbrDecimal.
                    int currentPower = j * 3 + l - nbrDecimal;

                    // The three columns in a group get their own width, spawn depth and camera
                    // zoom, so each group of three repeats the same look ten times larger.
                    if (l == 0)
                    {
                        size = size / 8f;
                        scaleCam = sizeBox0;
                    }
                    else if (l == 1)
                    {
                        size = size / 3;
                        scaleCam = sizeBox0 * 2f;
                        spawnSize = 10f;
                    }
                    else if (l == 2)
                    {
                        size = size / (2f);
                        spawnDepth = 5.5f;
                        scaleCam = sizeBox0 * 4;
                    }
                    // After this the widths are 3.75, 10 and 15 times 10^j. For j 0 the centres
                    // land at -1.875, -8.75 and -21.25, leaving currentX at -28.75.
                    size *= 0.75f;
                    // Half width before and half after places the spawner at the centre of its
                    // slot while currentX walks left.
                    currentX -= size * 0.5f;

                    Vector3 spawnerPos = new Vector3(currentX, 0f, 0f);
                    PlaceValueSpawner spawner = Instantiate(spawnerPrefab);
                    spawner.transform.SetParent(rootSpawners.transform);
                    spawner.transform.localScale = Vector3.one;

                    // sizeBox0 lands in _scale, the scale of the column's cube grid.
                    spawner.Setup(currentPower, spawnSize, size, sizeBox0, scaleCam, spawnDepth, Instantiate(cubesPrefab[l]),nbrDecimal);
                    spawner.transform.position = spawnerPos;
                    spawner.SetCubestextures(textureWhite);
                    spawner.onSelected += MoveToSpawner;
                    spawners.Add(spawner);


                    // Alternating by absolute column index keeps neighbouring columns in different
                    // colours.
                    Color col = (j * 3 + l) % 2 == 0 ? unselectedCol : unselectedCol2;
                    spawner.SetColor(col);
                    currentX -= size * 0.5f;

                    //Create box zone of the spawner
                    Vector3 rangeZone = new Vector3(size, max, sizeBox0 * 30f * (l + 1));
                    // The zone is as wide as the column, max high, and deeper for each later
                    // column in a group (30, 60 and 90 times sizeBox0). The centre offset makes it
                    // start at the spawner and reach up and back instead of around it.
                    spawner.boxZone.size = rangeZone;
                    spawner.boxZone.center = new Vector3(0f, rangeZone.y * 0.5f, rangeZone.z * 0.5f);

                    //Create walls of the boxes
                    GameObject wall = Instantiate(wallPrefab);
                    // Each side wall sits on its column's right edge; the left edge of the last
                    // column is closed by lastWall after the loop.
                    wall.transform.position = spawnerPos + new Vector3(size * 0.5f, 0f, 0f);
                    wall.transform.localScale = new Vector3(1f, max, depth);
                    wall.transform.SetParent(wallsRoot.transform);


                    GameObject backWall = Instantiate(backWallPrefab);
                    // The back wall sits at the depth where the box zone ends.
                    backWall.transform.position = spawnerPos + new Vector3(0f, 0f, sizeBox0 * 30f * (l + 1));
                    backWall.transform.localScale = new Vector3(size, max, 1f);
                    backWall.transform.SetParent(wallsRoot.transform);
                    backs.Add(backWall);


                    // The decimal marker goes at currentX, the left edge of the tenths column,
                    // which is where it meets the units column.
                    if (nbrDecimal > 0 && currentPower == -1)
                    {
                        GameObject decimalPart = Instantiate(decimalPrefab);
                        decimalPart.transform.SetParent(root.transform);
                        decimalPart.transform.localPosition = new Vector3(currentX, 0f, 0f);

                    }


                    // i is checked here as well so that a tenPowerMax that is not a multiple of
                    // three stops partway through a group.
                    i++;
                    if (i >= tenPowerMax)
                        break;
                }
                if (i >= tenPowerMax)
                    break;
            }

            GameObject lastWall = Instantiate(wallPrefab);
            lastWall.transform.position = new Vector3(currentX, 0f, 0);
            lastWall.transform.localScale = new Vector3(1f, max, depth);
            lastWall.transform.SetParent(wallsRoot.transform);


            // currentX is negative after the loop, so its negation is the total rail length.
            ground.transform.localScale = new Vector3(-currentX, 1f, depth);
            top.transform.localScale = new Vector3(-currentX, 1f, depth);
            top.transform.localPosition = new Vector3(0f, max, 0);


            front.transform.localScale = new Vector3(-currentX, max, 0.5f);
            back.transform.localScale = new Vector3(-currentX, max, 0.5f);
            back.transform.localPosition = new Vector3(0f, 0f, depth);

        }

        /// <summary>
        /// Centres the rail on a column by shifting root by the column's negative x, and zooms by
        /// setting this object's scale to 1/ScaleCam, for example 0.25 for the third column of the
        /// first group. The selected look is applied at once with no animation, and other columns
        /// keep their colours.
        /// </summary>
        public void FocusOnSpawner(int _idx)
        {

            root.transform.localPosition = new Vector3(-spawners[_idx].transform.localPosition.x, 0f, 0f);
            transform.localScale = Vector3.one * (1f/spawners[_idx].ScaleCam);
            backs[_idx].GetComponentInChildren<Renderer>().material.color = selectedCol;
            spawners[_idx].SetColor(selectedCol);
            spawners[_idx].SetCubesColor(selectedCol);
            spawners[_idx].SetGradientMode(true);
            spawners[_idx].SetRepresentation(0);
            currentSize = spawners[_idx].Size;
            currentIdx = _idx;
       
        }
        /// <summary>
        /// Matches by reference; a spawner not in the list leaves the focus unchanged.
        /// </summary>
        public void FocusOnSpawner(PlaceValueSpawner _spawner)
        {
            for (int i = 0; i < spawners.Count; i++)
            {
                if (spawners[i] == _spawner)
                {
                    FocusOnSpawner(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Focuses the first column with the given power; if no column has it, nothing changes.
        /// </summary>
        public void FocusOnPow(int _pow)
        {
            for (int i = 0; i < spawners.Count; i++)
            {
                if (spawners[i].Pow == _pow)
                {
                    FocusOnSpawner(i);
                    break;
                }
            }

        }

        /// <summary>
        /// Gives every column its unselected colour and white solid cubes; here the colour is
        /// chosen by the parity of the power.
        /// </summary>
        public void ResetSpawnersColors()
        {
            spawners.ForEach(x => { x.SetColor(x.Pow % 2 == 0 ? unselectedCol : unselectedCol2);x.SetCubesColor(Color.white);x.SetGradientMode(false); });
        }


        /// <summary>
        /// Handles each spawner's onSelected; spawners not in the list are ignored.
        /// </summary>
        private void MoveToSpawner(PlaceValueSpawner _spawner)
        {
            int idx = spawners.IndexOf(_spawner);
            if (idx >= 0)
                MoveToSpawner(idx);
        }
        /// <summary>
        /// Starts an animated transition unless one is running or the column is already focused.
        /// currentIdx is set before the animation ends, so physics and textures switch to the
        /// target at once. StartCoroutine runs ChangeBox up to its first yield, so working is
        /// already true when this returns.
        /// </summary>
        private void MoveToSpawner(int _idx)
        {
            if(!working)
            {
                if(_idx != currentIdx)
                {
                    StopAllCoroutines();
                    // Moving to a lower index, a smaller column, scales with CubicOut; moving
                    // higher scales with CubicIn.
                    Ease easeScale = Mathf.Sign(currentIdx - _idx) > 0 ? Ease.CubicOut : Ease.CubicIn;

                    // Duration grows with distance: going from index 2 to index 5 at the default
                    // 0.5 takes 1.5 seconds.
                    StartCoroutine(ChangeBox(currentIdx, _idx, duration * Mathf.Abs(currentIdx - _idx), easeScale, Ease.Linear));
                    currentIdx = _idx;

                    RefreshSpwanerPhysics(currentIdx);
                    RefreshTextures(currentIdx);
                }
            }
        }
        public void Next()
        {
            if (!working)
            {
                if(currentIdx < spawners.Count-1)
                {
                    MoveToSpawner(currentIdx + 1);
                }
            }
        }
        public void Prec()
        {
            if (!working)
            {
                if (currentIdx > 0)
                {
                    MoveToSpawner(currentIdx - 1);
                }
            }
        }
        /// <summary>
        /// Columns in the focused group of three, or in any lower group, get the white texture and
        /// higher groups get the striped one. With focus on index 4 (group 1), indices 0 to 5 are
        /// white and 6 onwards are striped.
        /// </summary>
        private void RefreshTextures(int _currentIdx)
        {
            for (int i = 0; i < tenPowerMax; i++)
            {
                if(Mathf.FloorToInt(_currentIdx / 3f) >= Mathf.FloorToInt(i / 3f))
                {
                    spawners[i].SetCubestextures(textureWhite);
                }
                else
                {
                    spawners[i].SetCubestextures(textureStri);
                }
            }
        }
        /// <summary>
        /// Physics runs only in the focused column and its direct neighbours, and every other
        /// column is paused.
        /// </summary>
        private void RefreshSpwanerPhysics(int _current)
        {
            spawners.ForEach(x => { x.Pause(true); });
            spawners[_current].Pause(false);
            if (_current - 1 >= 0)
                spawners[_current - 1].Pause(false);
            if (_current + 1 < spawners.Count)
                spawners[_current + 1].Pause(false);
        }


        /// <summary>
        /// Holds working for the whole transition and gives the old column its unselected look. It
        /// then runs the size, move and scale animations in parallel with one shared duration and
        /// waits only on ScaleRoot. Afterwards the new column gets the selected look, OnIndexChange
        /// fires and working clears.
        /// </summary>
        private IEnumerator ChangeBox(int _from, int _to, float _duration, Ease _easeScale, Ease _easeMove)
        {
            working = true;
            spawners[_from].SetColor(_from % 2 == 0 ? unselectedCol : unselectedCol2);
            spawners[_from].SetCubesColor(Color.white);
            spawners[_from].SetGradientMode(false);
            spawners[_from].SetRepresentation(0);
            backs[_from].GetComponentInChildren<Renderer>().material.color = unselectedCol;

            StartCoroutine(LerpCurrentSize(spawners[_from].Size, spawners[_to].Size, _duration, _easeMove));
            StartCoroutine(MoveRoot(_from, _to, _duration, _easeMove));
            yield return StartCoroutine(ScaleRoot(_from, _to, _duration, _easeScale));
            // The final width is set explicitly instead of relying on the last interpolated value.
            currentSize = spawners[_to].Size;


            backs[_to].GetComponentInChildren<Renderer>().material.color = selectedCol;
            spawners[_to].SetColor(selectedCol);
            spawners[_to].SetCubesColor(selectedCol);
            spawners[_to].SetGradientMode(true);
            spawners[_to].SetRepresentation(0);

            if (OnIndexChange != null)
                OnIndexChange();
            working = false;
        }

        /// <summary>
        /// Steps the AnimationUtils.Lerp enumerator by hand so that each float it yields is copied
        /// into currentSize; other yielded values pass through unchanged.
        /// </summary>
        private IEnumerator LerpCurrentSize(float _from, float _to, float _duration, Ease _ease)
        {
            IEnumerator lerp = AnimationUtils.Lerp(_from, _to, _duration, _ease);
            while (lerp.MoveNext())
            {
                if (lerp.Current is float)
                    currentSize = (float)lerp.Current;
                yield return lerp.Current;
            }
        }
        private IEnumerator MoveRoot(int _from, int _to, float _duration, Ease _ease)
        {
            // Starts from wherever root currently is and ends with the target column centred.
            Vector3 posFrom = root.transform.localPosition;
            Vector3 posTo = new Vector3(-spawners[_to].transform.localPosition.x, 0f, 0f);
            yield return AnimationUtils.Move(root.transform, posFrom, posTo, _duration, _ease, false);
        }

        private IEnumerator ScaleRoot(int _from, int _to, float _duration, Ease _ease)
        {
            // Starts from the current zoom and ends at the target column's 1/ScaleCam.
            float scaleFrom = transform.localScale.x;
            float scaleTo = 1f/spawners[_to].ScaleCam;

            yield return AnimationUtils.Scale(transform, scaleFrom, scaleTo, _duration, _ease);
        }

        /// <summary>
        /// Adds one cube to the focused column and reports the change; it does not check working.
        /// </summary>
        public void Add()
        {
            spawners[currentIdx].Add();

            if (OnValueChange != null)
                OnValueChange();
        }
        public void Remove()
        {
            spawners[currentIdx].Remove();

            if (OnValueChange != null)
                OnValueChange();
        }
        /// <summary>
        /// Regrouping up needs at least ten cubes in the focused column and a higher column to
        /// receive them.
        /// </summary>
        public void MoveUp()
        {
            if (!working)
            {
                if (spawners[currentIdx].CubesCount >= 10)
                {
                    if (currentIdx < spawners.Count - 1)
                    {
                        StartCoroutine(MoveUp_LL(currentIdx,currentIdx + 1));
                    }
                }
            }
        }
        /// <summary>
        /// Takes ten cubes from the start of the column, which also snaps the remaining slot cubes
        /// back into place, and adds one cube to the next higher column, so 10 tens become 1
        /// hundred. OnValueChange fires after each half.
        /// </summary>
        private IEnumerator MoveUp_LL(int _from, int _to)
        {
            spawners[currentIdx].Remove(10, true);

            if (OnValueChange != null)
                OnValueChange();

            working = true;
            spawners[_to].Add();

            if (OnValueChange != null)
                OnValueChange();

            working = false;
            yield return null;

        }
        /// <summary>
        /// Regrouping down needs at least one cube in the focused column and a lower column.
        /// </summary>
        public void MoveDown()
        {
            if (!working)
            {
                if (spawners[currentIdx].CubesCount > 0)
                {
                    if (currentIdx > 0)
                    {
                        StartCoroutine(MoveDown_LL(currentIdx, currentIdx - 1));
                    }
                }
            }
        }
        /// <summary>
        /// Removes one cube from the end of the focused column and adds ten to the next lower one,
        /// so 1 hundred becomes 10 tens and the total value stays the same.
        /// </summary>
        private IEnumerator MoveDown_LL(int _from, int _to)
        {
            spawners[currentIdx].Remove(1, false);

            if (OnValueChange != null)
                OnValueChange();

            working = true;
            spawners[_to].Add(10);

            if (OnValueChange != null)
                OnValueChange();

            working = false;
            yield return null;

        }
        /// <summary>
        /// Sums each column's count times ten to its power: 3 cubes at power 1 and 2 cubes at power
        /// -1 give 30 + 0.2 = 30.2.
        /// </summary>
        public float GetValue()
        {
            float currentVal = 0f;
            for (int i = 0; i < spawners.Count; i++)
            {
                if (spawners[i].CubesCount > 0)
                {
                    currentVal += spawners[i].CubesCount * Mathf.Pow(10, spawners[i].Pow);
                }
            }
            return currentVal;
        }
        /// <summary>
        /// Returns the last column with that power, or null when no column has it.
        /// </summary>
        public PlaceValueSpawner GetSpawner(int _pow)
        {
            PlaceValueSpawner spawner = null;
            for (int i = 0; i < spawners.Count; i++)
            {
                if (spawners[i].Pow == _pow)
                {
                    spawner = spawners[i];
                }

            }
            return spawner;
        }

        /// <summary>
        /// Clears every column and fills those whose power appears as a key; keys with no matching
        /// column are skipped. This overload does not raise OnValueChange.
        /// </summary>
        public void SetValue(Dictionary<int, int> _powerValues)
        {
            spawners.ForEach(x => { x.Clear(); });


            foreach (int key in _powerValues.Keys)
            {
                PlaceValueSpawner spawner = GetSpawner(key);
                if (spawner != null)
                {
                    spawner.Add(_powerValues[key]);
                }
            }

        }
        /// <summary>
        /// Clears every column and fills each one with the digit of _val at its power, for powers
        /// from minPow to maxPow; columns outside that range stay empty.
        /// </summary>
        public void SetValue(float _val)
        {
            spawners.ForEach(x => { x.Clear(); });


            // The loop runs from low to high.
            int maxPow = GetMaxDigitPower(_val);
            int minPow = DigitUtil.GetMinDigitPower(_val);

            for (int i = minPow; i <= maxPow; i++)
            {
                for (int j = 0; j < spawners.Count; j++)
                {
                    if (spawners[j].Pow == i)
                    {
                        spawners[j].Add(DigitUtil.GetAbsoluteDigit(_val, i));
                    }
                }
            }
            if (OnValueChange != null)
                OnValueChange();
        }
        /// <summary>
        /// Digit count of the integer part minus one: 345.6 gives "345", so 2, and any value below
        /// 1 gives 0.
        /// </summary>
        private int GetMaxDigitPower(float _val)
        {
            return Mathf.FloorToInt(_val).ToString().Length - 1;
        }
    }
}
