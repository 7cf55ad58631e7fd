/*
 * Builds a wall of paired bars under a root that follows the camera. Each column holds a bottom
 * bar of height 1 to 9 and a top bar that makes the pair up to 10. Intro rebuilds the bars at
 * random, places them off-screen and slides them in column by column. Outro slides the same bars
 * back out, so it needs an earlier Intro to have filled the lists. Both steps run as coroutines on
 * this component, and neither uses the passed token.
 */
using System.Collections;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using System.Linq;
using System.Threading;

namespace TalreLin.Transitions.NoomWall
{
    public class NoomTransitioner : MonoTransitioner
    {
        [SerializeField] private Camera cam = null;
        /// <summary>
        /// Indexed by bar value minus one, so values 1 to 9 need at least nine textures.
        /// </summary>
        [SerializeField] private List<Texture2D> numTextures = new List<Texture2D>();
        [SerializeField] private GameObject numPrefab = null;
        [SerializeField] private GameObject root = null;
        [SerializeField] private float noomTogetherSoundVolume = 0.1f;
        [SerializeField] private float noomReacSoundVolume = 0.05f;
        [SerializeField] private AudioClip noomTogetherSound;
        [SerializeField] private AnimationCurve introEase;
        [SerializeField] private AnimationCurve outroEase;

        
        /// <summary>
        /// Filled by ComputeStartPos from the dictionary keys. Index i in both lists forms column
        /// i.
        /// </summary>
        private List<GameObject> numsDown = null;
        private List<GameObject> numsUp = null;

        private readonly Dictionary<GameObject, int> numsUpValues = new Dictionary<GameObject, int>();
        private readonly Dictionary<GameObject, int> numsDownValues = new Dictionary<GameObject, int>();

        /// <summary>
        /// Reaction clip paths under Resources, keyed by bar value. PlaySound(int, Vector3) picks
        /// one of a key's entries at random.
        /// </summary>
        private static readonly Dictionary<int, string[]> NoomReactionSounds = new Dictionary<int, string[]>
        {
            [1] = new string[]
            {
                "Sounds/NOOM 01_REAC 01", "Sounds/NOOM 01_REAC 02", "Sounds/NOOM 01_REAC 03",
                "Sounds/NOOM 01_REAC 04", "Sounds/NOOM 01_REAC 05", "Sounds/NOOM 01_REAC 06",
                "Sounds/NOOM 01_REAC 07", "Sounds/NOOM 01_REAC 08", "Sounds/NOOM 01_REAC 09"
            },
            [2] = new string[]
            {
                "Sounds/NOOM 02_REAC 01", "Sounds/NOOM 02_REAC 02", "Sounds/NOOM 02_REAC 03",
                "Sounds/NOOM 02_REAC 04"
            },
            [3] = new string[]
            {
                "Sounds/NOOM 03_REAC 01", "Sounds/NOOM 03_REAC 02", "Sounds/NOOM 03_REAC 03",
                "Sounds/NOOM 03_REAC 04"
            },
            [4] = new string[]
            {
                "Sounds/NOOM 04_REAC 01", "Sounds/NOOM 04_REAC 02", "Sounds/NOOM 04_REAC 03",
                "Sounds/NOOM 04_REAC 04", "Sounds/NOOM 04_REAC 05"
            },
            [5] = new string[] {"Sounds/NOOM 05_REAC 01", "Sounds/NOOM 05_REAC 02", "Sounds/NOOM 05_REAC 03"},
            [6] = new string[]
            {
                "Sounds/NOOM 06_REAC 01", "Sounds/NOOM 06_REAC 02", "Sounds/NOOM 06_REAC 03",
                "Sounds/NOOM 06_REAC 04", "Sounds/NOOM 06_REAC 05"
            },
            [7] = new string[]
            {
                "Sounds/NOOM 07_REAC 01", "Sounds/NOOM 07_REAC 02", "Sounds/NOOM 07_REAC 03",
                "Sounds/NOOM 07_REAC 04", "Sounds/NOOM 07_REAC 05", "Sounds/NOOM 07_REAC 06"
            },
            [8] = new string[]
            {
                "Sounds/NOOM 08_REAC 01", "Sounds/NOOM 08_REAC 02", "Sounds/NOOM 08_REAC 03",
                "Sounds/NOOM 08_REAC 04"
            },
            [9] = new string[]
            {
                "Sounds/NOOM 09_REAC 01", "Sounds/NOOM 09_REAC 02", "Sounds/NOOM 09_REAC 03",
                "Sounds/NOOM 09_REAC 04", "Sounds/NOOM 09_REAC 05", "Sounds/NOOM 09_REAC 06",
                "Sounds/NOOM 09_REAC 07", "Sounds/NOOM 09_REAC 08"
            },
            [10] = new string[]
            {
                "Sounds/NOOM 10_REAC 01", "Sounds/NOOM 10_REAC 02", "Sounds/NOOM 10_REAC 03",
                "Sounds/NOOM 10_REAC 04", "Sounds/NOOM 10_REAC 05", "Sounds/NOOM 10_REAC 06"
            }
        };

        public override UniTask Intro(CancellationToken cancellationToken = default)
        {
            // ToUniTask(this) runs the coroutine on this component, and the task ends when the
            // last column has landed.
            return StartFadeIn().ToUniTask(this);
        }

        public override UniTask Outro(CancellationToken cancellationToken = default)
        {
            return StartFadeOut().ToUniTask(this);
        }
        
        void Update()
        {
            // Each frame this keeps the root at the camera's position plus 0.5 on z, so the bars'
            // local positions stay relative to the view.
            root.transform.position = cam.transform.position + new Vector3(0, 0, 0.5f);
        }
        
        void CreateList()
        {
            // Destroy is deferred to the end of the frame, so the old bars linger briefly while
            // the value maps are already cleared.
            ClearRoot();
            numsUpValues.Clear();
            numsDownValues.Clear();

            // Column count covers the wider view extent: size 5 with aspect 16/9 gives max(8.89,
            // 2.81), rounded up to 9, then 9*2+2 = 20 columns.
            int l_MaxTotal = Mathf.CeilToInt(Mathf.Max((cam.orthographicSize * cam.aspect), cam.orthographicSize / cam.aspect));
            int l_AdjustedMax = l_MaxTotal * 2 + 2;

            if (l_AdjustedMax % 2 != 0)
            {
                l_AdjustedMax += 1;
            }

            // Random walk: it starts at 1 to 9 (the int upper bound is exclusive), steps by 1 up
            // or down and turns back at 9 and 1, so every value stays within 1 to 9. A start of 9
            // forces the first value to 8.
            int l_Move = (Random.Range(0.0f, 1.0f) >= 0.5f) ? 1 : -1;
            int l_Current = Random.Range(1, 10);

            for (int l_Nums = 0; l_Nums < l_AdjustedMax; l_Nums++)
            {
                int l_Value = 0;

                if (l_Current >= 9)
                {
                    l_Move = -1;
                }
                else if (l_Current <= 1)
                {
                    l_Move = 1;
                }

                l_Value = l_Current + l_Move;
                l_Current = l_Value;


                // The top bar takes the complement, so each column's two heights sum to 10.
                int l_InverseValue = 10 - l_Value;

                // Each CreateNums call spawns a new object, so keys never repeat.
                numsDownValues.Add(CreateNums(l_Value), l_Value);
                numsUpValues.Add(CreateNums(l_InverseValue), l_InverseValue);
            }
        }

        // DESTROY ALL CHILDREN OF THE ROOT
        void ClearRoot()
        {
            foreach (Transform l_Child in root.transform)
            {
                Destroy(l_Child.gameObject);
            }
        }

        /// <summary>
        /// Bars grow upward from their base (see CreateNums). When hidden, the bottom bar sits with
        /// its top on the lower view edge and the top bar with its base on the upper edge.
        /// </summary>
        float GetHideY(int _value, bool _down)
        {
            float l_Output = 0f;

            if (_down)
            {
                l_Output = -(_value + cam.orthographicSize);
            }
            else
            {
                l_Output = cam.orthographicSize;
            }

            return l_Output;
        }

        /// <summary>
        /// When shown, the bottom bar's base rests on the lower edge and the top bar's top on the
        /// upper edge. With size 5 and values 3 and 7, the two meet at y = -2.
        /// </summary>
        float GetShowY(int _value, bool _down)
        {
            float l_Output = 0f;

            if (_down)
            {
                l_Output = -cam.orthographicSize;
            }
            else
            {
                l_Output = cam.orthographicSize - _value;
            }

            return l_Output;
        }

        void ComputeStartPos()
        {
            numsDown = numsDownValues.Keys.ToList();

            // Columns are centred on the root, one unit apart: 20 columns give x from -10 to 9.
            float l_NumsMiddle = ((float) numsDown.Count) * 0.5f;

            for (int l_Nums = 0; l_Nums < numsDown.Count; l_Nums++)
            {
                float l_NomsX = ((float) l_Nums) - l_NumsMiddle;
                float l_NumsY = GetHideY(numsDownValues[numsDown[l_Nums]], true);

                Vector3 l_Position = new Vector3(l_NomsX, l_NumsY, 0.0f);

                numsDown[l_Nums].transform.localPosition = l_Position;
            }

            numsUp = numsUpValues.Keys.ToList();

            for (int l_Nums = 0; l_Nums < numsUp.Count; l_Nums++)
            {
                float l_NomsX = ((float) l_Nums) - l_NumsMiddle;
                float l_NumsY = GetHideY(numsUpValues[numsUp[l_Nums]], false);

                Vector3 l_Position = new Vector3(l_NomsX, l_NumsY, 0.0f);

                numsUp[l_Nums].transform.localPosition = l_Position;
            }
        }

        IEnumerator StartFadeIn()
        {
            CreateList();
            ComputeStartPos();

            // Seconds each bar takes to slide. It also sets the stagger between columns.
            float l_Time = 0.15f;
            int l_NumsCount = numsDown.Count;

            // Every column but the last starts as its own coroutine. The last is awaited directly
            // because it has the longest stagger and all columns share one duration, so it lands
            // last.
            for (int l_Nums = 0; l_Nums < l_NumsCount - 1; l_Nums++)
            {
                StartCoroutine(ColumnAnimation(l_Nums, l_Time, true));
            }

            yield return ColumnAnimation(l_NumsCount - 1, l_Time, true);
        }

        IEnumerator StartFadeOut()
        {
            // Reuses the bars and lists built by the last Intro without rebuilding them.
            int l_NumsCount = numsDown.Count;
            float l_Time = 0.15f;

            for (int l_Nums = 0; l_Nums < l_NumsCount - 1; l_Nums++)
            {
                StartCoroutine(ColumnAnimation(l_Nums, l_Time, false));
            }

            yield return ColumnAnimation(l_NumsCount - 1, l_Time, false);
        }

        // MAIN MOVE COROUTINE
        IEnumerator ColumnAnimation(int i, float time, bool isIntro)
        {
            int l_NumsCount = numsDown.Count;

            GameObject l_BottomNum = numsDown[i];
            GameObject l_TopNum = numsUp[i];

            int l_BottomValue = numsDownValues[l_BottomNum];
            int l_TopValue = numsUpValues[l_TopNum];

            // Start and end points are recomputed from the bar values, matching the layout
            // ComputeStartPos applied.
            Vector2 l_StartDown = new Vector2(((float) i - l_NumsCount * 0.5f), GetHideY(l_BottomValue, true));
            Vector2 l_EndDown = new Vector2(((float) i - l_NumsCount * 0.5f), GetShowY(l_BottomValue, true));

            Vector2 l_StartTop = new Vector2(((float) i - l_NumsCount * 0.5f), GetHideY(l_TopValue, false));
            Vector2 l_EndTop = new Vector2(((float) i - l_NumsCount * 0.5f), GetShowY(l_TopValue, false));

            // Stagger is i times time/4: at 0.15 s, column 19 waits about 0.71 s, so a 20-column
            // pass lasts about 0.86 s.
            yield return new WaitForSeconds((float) i * (time * 0.25f));

            if (isIntro)
            {
                StartCoroutine(NoomAnimation(l_BottomNum, l_StartDown, l_EndDown, time, introEase));
                yield return NoomAnimation(l_TopNum, l_StartTop, l_EndTop, time, introEase);
            }
            else
            {
                // Outro swaps start and end, sliding each bar from its shown spot to its hidden
                // one along the outro curve.
                StartCoroutine(NoomAnimation(l_BottomNum, l_EndDown, l_StartDown, time, outroEase));
                yield return NoomAnimation(l_TopNum, l_EndTop, l_StartTop, time, outroEase);
            }
        }

        IEnumerator NoomAnimation(GameObject go, Vector2 start, Vector2 end, float duration, AnimationCurve ease)
        {
            float l_ElapsedTime = 0f;

            while (l_ElapsedTime < duration)
            {
                // Progress is clamped to 0..1 before the curve is applied. Vector2.Lerp also
                // clamps the curve's output, so an overshooting curve cannot push a bar past
                // either point.
                go.transform.localPosition =
                    Vector2.Lerp(start, end, ease.Evaluate(Mathf.Clamp01(l_ElapsedTime / duration)));
                l_ElapsedTime += Time.deltaTime;
                yield return null;
            }

            // Snaps to the exact end, since the last frame's progress usually stops short of 1.
            go.transform.localPosition = end;
        }

        GameObject CreateNums(int _value)
        {
            GameObject l_Num = Instantiate(numPrefab);
            // Local position is set later by ComputeStartPos.
            l_Num.transform.parent = root.transform;

            Renderer l_Renderer = l_Num.GetComponentInChildren<Renderer>();

            l_Renderer.material.mainTexture = numTextures[_value - 1];

            // For a one-unit mesh centred on its origin, this makes the bar span local y 0 to
            // value, so the object's position marks the bar's base.
            l_Renderer.transform.localScale = new Vector3(1, _value, 1);
            l_Renderer.transform.localPosition = new Vector3(0, _value * 0.5f, 0);

            return l_Num;
        }

        private void PlaySound()
        {
            // Unity object truthiness: this fails for an unassigned or destroyed clip.
            if (noomTogetherSound)
            {
                AudioSource.PlayClipAtPoint(noomTogetherSound, Vector3.zero, noomTogetherSoundVolume);
            }
            else
            {
                Debug.LogWarning("m_NoomTogetherSound not defined");
            }
        }
        
        void PlaySound(int _value, Vector3 _position)
        {
            // An unknown value logs an error and falls back to key 1's clips.
            if (!NoomReactionSounds.ContainsKey(_value))
            {
                Debug.LogError(_value.ToString() + " doesn't exist. Using 1");
                _value = 1;
            }

            string[] l_Path = NoomReactionSounds[_value];

            PlaySound(l_Path[Random.Range(0, l_Path.Length)], _position, noomReacSoundVolume);
        }

        /// <summary>
        /// permet de jouer un son situer en /Resources/ a partir de son chemin
        /// </summary>
        /// <param name="SoundPath">chemin du son</param>
        /// <param name="Position">position du son</param>
        static void PlaySound(string SoundPath, Vector3 Position, float Volume)
        {
            // Loads the clip by its Resources path on every call. A missing clip is logged, and
            // nothing plays.
            AudioClip l_Myson = Resources.Load<AudioClip>(SoundPath);
            if (l_Myson == null)
            {
                Debug.LogError(SoundPath + " : does not exist");
                return;
            }

            AudioSource.PlayClipAtPoint(l_Myson, Position, Volume);
        }
    }
}
