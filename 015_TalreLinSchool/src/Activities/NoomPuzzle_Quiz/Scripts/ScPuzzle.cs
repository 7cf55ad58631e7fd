/*
 * Runs a number puzzle quiz. A texture is cut into valued pieces and the player fills them with
 * spawned number valuables. ComputeConfig builds the puzzle and pre-fills pieces whose values come
 * from FilledValues or from 1 through MinValue. It then picks a target value and either reveals
 * every unfilled piece or a random batch of at most maxConcurrentlyRevealedPieces pieces with that
 * value, hiding the rest. PopNums spawns valuables until their total exceeds the smallest value in
 * the batch. Each fill removes the piece from the batch, picks a new batch once it is empty, and
 * spawns more numbers. When the puzzle is complete, an end animation plays and the right answer is
 * reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Menus.SuccessfulFeedback;
using TalreLin.School.Activities.NoomModel_Sandbox.Scripts;
using TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts;
using TalreLin.School.Core.Activities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using VALROVIA.Core;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class NoomPuzzleQuizConfig : ActivityQuizConfig
    {
        public string Puzzle
        {
            get;
            set;
        }

        public int MaxValue
        {
            get;
            set;
        }
        
        public int MinValue
        {
            get;
            set;
        }

        public string FilledValues
        {
            get;
            set;
        }
        
        /// <summary>
        /// -1, or any value of 0 or below, makes PopNums pick random values; a positive value is
        /// given to every spawned valuable.
        /// </summary>
        public int ForceValue
        {
            get;
            set;
        }
        
        public bool AllRevealed
        {
            get;
            set;
        }

        public bool HosgardMode
        {
            get;
            set;
        }

        /// <summary>
        /// One-based index into m_AHosgardSprite; an out-of-range value falls back to the first
        /// sprite.
        /// </summary>
        public int HosgardImage
        {
            get;
            set;
        }

        public NoomPuzzleQuizConfig()
        {
            Puzzle = "aigle";
            MaxValue = 4;
            FilledValues = "";
            MinValue = 0;
            ForceValue = -1;
            AllRevealed = false;
            HosgardMode = false;
            HosgardImage = 1;
        }
    }
    
    public class ScPuzzle : ActivityQuizController<NoomPuzzleQuizConfig>
    {
        public Texture2D m_Tex;
        public Texture2D m_RealTex;
        /// <summary>
        /// Maximum piece size passed to the builder; ComputeConfig overwrites it with
        /// config.MaxValue, which also sets the base for random valuable values.
        /// </summary>
        public int m_MaxPzlPSize = 5;
        public PuzzlePieceBase m_PzlPiecePrefab;
        public PzlPieceCacheBase m_PzlPCachePrefab;
        public PzlPieceCacheBase m_PzlCachePrefabHosgard;
        [SerializeField]
        private Sprite[] m_AHosgardSprite;
        public PuzzleBase m_PzlPrefab;
        public PzlFillerBase m_PzlFiller;
        public PuzzleBase m_CurrentPzl;
        [SerializeField]
        private ValuableBase m_VlbPrefab;
        [SerializeField]
        private GameObject m_RootNums;
        [SerializeField]
        private GameObject m_RootPzl;
        [SerializeField]
        private FeedbackPlayer m_AnimEnd;
        
        /// <summary>
        /// Valuables in play; PopNums sums their IntValue to decide whether more are needed.
        /// </summary>
        private List<ValuableBase> m_LVlb = new List<ValuableBase>();
        
        /// <summary>
        /// The current batch of revealed pieces to fill; filled pieces are removed from it by the
        /// m_OnPieceFilledPzlP handler.
        /// </summary>
        private List<PuzzlePieceBase> m_PiecesToFill = new List<PuzzlePieceBase>();
        
        public int maxConcurrentlyRevealedPieces = 3;       

        /// <summary>
        /// The value shared by every piece in the current batch.
        /// </summary>
        private int m_CurrentValue;

        public int m_CountSlice;
        public int m_BestNbrCoup;
        
        private int m_CurrentForceValue = -1;

        public override void ComputeConfig(NoomPuzzleQuizConfig config)
        {
            // Clearing the root first lets a repeated ComputeConfig replace the previous puzzle.
            m_RootPzl.ClearAllChild();
            m_CurrentPzl = null;
            
            this.m_Tex = Resources.Load<Texture2D>("Puzzles/" + config.Puzzle);
            // The "Real" texture, when present, is only what is displayed; the pieces are still
            // cut from m_Tex.
            this.m_RealTex = Resources.Load<Texture2D>("Puzzles/" + config.Puzzle + "Real");
            
            if (this.m_RealTex == null)
            {
                this.m_RealTex = this.m_Tex;
            }
            
            this.m_CurrentForceValue = config.ForceValue;
            this.m_MaxPzlPSize = config.MaxValue;
            List<int> LEntValue = new List<int>();

            if (!string.IsNullOrEmpty(config.FilledValues))
            {
                // int.Parse throws on any entry that is not a number.
                LEntValue = config.FilledValues.Split<int>((string s) => int.Parse(s), separators);
            }
            
            // Adds 1 through MinValue; MinValue 3 adds 1, 2 and 3, and 0 adds nothing.
            for (int i = 1; i < config.MinValue + 1; i++)
            {
                LEntValue.Add(i);
            }

            // Removing duplicates keeps a value listed twice from decrementing m_BestNbrCoup twice
            // for the same pieces.
            LEntValue = LEntValue.Distinct().ToList();
            //Puzzle
            this.m_CurrentPzl = this.CreatePzl(config.HosgardMode);
            this.m_CurrentPzl.transform.SetParent(this.m_RootPzl.transform);

            // Starts at the piece count and drops by one per pre-filled piece, leaving the number
            // of pieces still to fill.
            this.m_BestNbrCoup = this.m_CurrentPzl.LPieces.Count;
            
            for (int i = 0; i < LEntValue.Count; i++)
            {
                for (int j = 0; j < this.m_CurrentPzl.LPieces.Count; j++)
                {
                    // Every piece with a matching value is filled, not just the first one.
                    if (this.m_CurrentPzl.LPieces[j].Value == LEntValue[i])
                    {
                        this.m_CurrentPzl.LPieces[j].Filed();
                        this.m_BestNbrCoup--;
                    }
                }
            }

            this.m_CurrentPzl.m_OnPieceFilled += () => AfterPieceFilled(config.HosgardMode);

            this.m_CurrentPzl.m_OnPieceFilledPzlP += (piece) =>
            {
                if (this.m_PiecesToFill.Contains(piece))
                {
                    this.m_PiecesToFill.Remove(piece);
                }
            };

            // The target value comes from one of the still unfilled pieces.
            var pieces = this.m_CurrentPzl.LPieces.Where(piece => !piece.IsField).ToList();
            this.m_CurrentValue = pieces.GetElt(false).Value;
            
            if (config.AllRevealed)
            {
                // In this mode every unfilled piece is the batch and nothing is hidden.
                m_PiecesToFill = pieces;
            }
            else
            {
                Setup_LL();
            }
            
            // PopNums takes a minimum over m_PiecesToFill, which throws if the batch is empty.
            this.PopNums();
            // Making this scene active ensures the background GameObject created below is placed
            // in it.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(this.gameObject.scene.name));

            if (config.HosgardMode)
            {
                m_StarBar.gameObject.SetActive(false);
                Bounds bound = m_CurrentPzl.gameObject.BoundsCollider(true);
                GameObject new_backgroung = new GameObject();
                SpriteRenderer spr_rend = new_backgroung.AddComponent<SpriteRenderer>();
                int nbr = config.HosgardImage-1;
                if (nbr >= m_AHosgardSprite.Length || nbr < 0)
                {
                    nbr = 0;
                }
                spr_rend.sprite = m_AHosgardSprite[nbr];
                // The background is centred on the puzzle's collider bounds and pushed one unit
                // further along z.
                new_backgroung.transform.position = bound.center + Vector3.forward;
                
                Bounds spr_bound = new_backgroung.BoundsRender(true);
                Vector3 scale = Vector3.one;
                // Bounds are measured at scale one; a puzzle 8 units wide over a 4-unit sprite
                // gives an X scale of 2.
                scale.x = bound.size.x / spr_bound.size.x;
                scale.y = bound.size.y / spr_bound.size.y;
                new_backgroung.transform.localScale = scale;
            }
        }

        public void OnSlice()
        {
            m_CountSlice++;
        }

        public PuzzleBase CreatePzl(bool hosgardMode)
        {
            // The cache prefab depends on the mode, and the piece size limit comes from
            // m_MaxPzlPSize, so that value must be set before this call.
            PuzzleBase puzzleBase = new PzlBuilderBase(instantiator)
            {
                m_PzlPiecePrefab = this.m_PzlPiecePrefab,
                m_PzlPCachePrefab = hosgardMode ? m_PzlCachePrefabHosgard : m_PzlPCachePrefab,
                m_PzlPrefab = this.m_PzlPrefab,
                m_MaxPieceSize = this.m_MaxPzlPSize
            }.Build(this.m_Tex);
            
            puzzleBase.SetTexture(this.m_RealTex);
            puzzleBase.transform.position = new Vector3(0, 0, 1);
            this.m_PzlFiller.SetPzl(puzzleBase);
            
            return puzzleBase;
        }

        public void PopNums()
        {
            // Spawning continues while the total on screen is at most the smallest batch value, so
            // it ends strictly above it.
            int valuablesRemainedSum = this.m_LVlb.Sum(vlbBase => vlbBase.IntValue);
            int minPuzzlePieceValue = this.m_PiecesToFill.Min(piece => piece.Value);

            ActionSerie actions = new ActionSerie();

            while (valuablesRemainedSum <= minPuzzlePieceValue)
            {
                ValuableBase vlbTmp = this.instantiator.InstantiatePrefabForComponent<ValuableBase>(this.m_VlbPrefab);

                if (m_CurrentForceValue > 0)
                {
                    vlbTmp.SetValue(m_CurrentForceValue);
                }
                else
                {
                    // Random.Range with ints excludes the upper bound, so this adds 2 to 4; with
                    // MaxValue 4 the values are 6 to 8.
                    vlbTmp.SetValue(this.m_MaxPzlPSize + UnityEngine.Random.Range(2, 5));
                }
                
                valuablesRemainedSum += vlbTmp.IntValue;
                
                // The valuable is first placed at the spawn root with z set to 0; ActPopNums uses
                // that spot as the landing point.
                Vector3 posTmp = this.m_RootNums.transform.position;
                posTmp.z = 0;
                vlbTmp.gameObject.transform.position = posTmp;
                
                this.m_LVlb.Add(vlbTmp);

                actions.AddAction(ActPopNums(vlbTmp.gameObject));

                // Example: total 0, smallest piece 5, forced value 3; the first spawn gives 3 and
                // adds a 0.1 s pause, and the second gives 6 and ends the loop with no trailing
                // pause.
                if (valuablesRemainedSum <= minPuzzlePieceValue)
                {
                    actions.AddAction(new ActionWait(0.1f));
                }
            }

            this.actionManager.Add(actions);
        }

        private ActionBase ActPopNums(GameObject _go)
        {
            ActionSerie actSrlBase = new ActionSerie();

            ActionParallel actPrl = new ActionParallel();

            Vector3 posStart = _go.transform.position;
            Vector3 posEnd = _go.transform.position;

            // Starts two units above the top edge of the orthographic view, at zero scale.
            posStart.y = Camera.main.transform.position.y + Camera.main.orthographicSize + 2.0f;

            _go.transform.position = posStart;
            _go.transform.localScale = Vector3.zero;

            ActionInterpolateVec3 ActIntPos = new ActionInterpolateVec3(Ease.BackOut, posStart, posEnd, 1.5f);
            ActIntPos.m_UpdateValue += () =>
            {
                // The null check stops the update from touching a valuable destroyed
                // mid-animation.
                if(_go != null) _go.transform.position = ActIntPos.GetValue();
            };

            ActionInterpolate ActIntScl = new ActionInterpolate(Ease.ElasticOut, 0, 1, 1.5f);
            ActIntScl.m_UpdateValue += () =>
            {
                if(_go != null) _go.transform.localScale = Vector3.one * ActIntScl.GetValue();
            };

            actPrl.AddAction(ActIntPos);
            actPrl.AddAction(ActIntScl);

            actSrlBase.AddAction(actPrl);

            return actSrlBase;
        }

        /// <summary>
        /// Keeps m_LVlb free of duplicates so the PopNums total counts each valuable once.
        /// </summary>
        public void RegisterVlb(ValuableBase _vlb)
        {
            if (!m_LVlb.Contains(_vlb))
            {
                m_LVlb.Add(_vlb);
            }
        }
        public void UnregisterVlb(ValuableBase _vlb)
        {
            if (m_LVlb.Contains(_vlb))
            {
                m_LVlb.Remove(_vlb);
            }
        }

        private void AfterPieceFilled(bool hosgardMode)
        {
            if (!m_CurrentPzl.IsComplete())
            {
                // A new batch is chosen only once the current one is fully filled.
                if (m_PiecesToFill.Count < 1)
                {
                    SelectPieces_LL();
                }
                
                m_LVlb.Clean();
                
                PopNums();
            }
            else
            {
                actionManager.Add(ActPuzzleComplete(hosgardMode));
            }
        }

        private ActionBase ActPuzzleComplete(bool hosgardMode)
        {
            var actions = new ActionSerie();

            // The root grows to twice its size and then settles back to its normal size before the
            // feedback plays.
            var actCrcSize = new ActionInterpolate(Ease.ElasticOut, 1, 2f, 0.75f);
            actCrcSize.m_UpdateValue += () =>
            {
                m_RootPzl.transform.localScale = Vector3.one * actCrcSize.GetValue();
            };
            
            var actCrcSize2 = new ActionInterpolate(Ease.BackOut, 2, 1f, 0.5f);
            actCrcSize2.m_UpdateValue += () =>
            {
                m_RootPzl.transform.localScale = Vector3.one * actCrcSize2.GetValue();
            };

            var actStartEndFeedback = new ActionDelegate();
            actStartEndFeedback.StartActionEvent += () =>
            {
                m_AnimEnd.Play();
            };

            var actRightAnswer = new ActionDelegate();
            actRightAnswer.StartActionEvent += () =>
            {
                // Remaining valuables are destroyed before the step is set and the right answer is
                // reported.
                this.DestroyAll();
                this.m_NextStep = 1;
                this.RightAnswer();
            };
            
            actions.AddAction(actCrcSize);
            actions.AddAction(actCrcSize2);
            
            // The feedback plays once, or five times in Hosgard mode, each play followed by a 2 s
            // wait.
            for (var i = 0; i < (hosgardMode ? 5 : 1); i++)
            {
                actions.AddAction(actStartEndFeedback);
                actions.AddAction(new ActionWait(2f));
            }
            
            actions.AddAction(actRightAnswer);

            return actions;
        }

        private void DestroyAll()
        {
            m_LVlb.Clean();
            
            for (int i = 0; i < m_LVlb.Count; i++)
            {
                Destroy(m_LVlb[i].gameObject);
            }
            
            m_LVlb.Clear();
        }

        /// <summary>
        /// Marks every unfilled piece fillable. It keeps a random batch from those with the target
        /// value and hides all other unfilled pieces, including matching ones not picked.
        /// </summary>
        private void Setup_LL()
        {
            List<PuzzlePieceBase> lPzlP = m_CurrentPzl.LPieces
                .Where(piece => !piece.IsField)
                .ToList();

            foreach (var piece in lPzlP)
            {
                piece.m_IsFillable = true;
            }

            List<PuzzlePieceBase> lPzlPRest = new List<PuzzlePieceBase>();
            List<PuzzlePieceBase> lPzlPRevealed = PickPiecesWithValue(lPzlP, m_CurrentValue, out lPzlPRest);

            // PickPiecesToFill removes the chosen pieces from lPzlPRevealed, so the list keeps
            // only the unchosen matches added to the hidden set below.
            m_PiecesToFill =  PickPiecesToFill(ref lPzlPRevealed);
            
            
            lPzlPRest.AddRange(lPzlPRevealed);
            ActionBase act = ActHidePzlPs(lPzlPRest);

            actionManager.Add(act);
        }

        private void SelectPieces_LL()
        {
            List<PuzzlePieceBase> lPzlP = new List<PuzzlePieceBase>(this.m_CurrentPzl.LPieces);
            
            lPzlP.RemoveAll(Pz => Pz.IsField);
            
            this.m_CurrentValue = lPzlP.GetElt(false).Value;

            List<PuzzlePieceBase> lPzlPTmp = new List<PuzzlePieceBase>();
            List<PuzzlePieceBase> lPzlPRev = PickPiecesWithValue(lPzlP, m_CurrentValue, out lPzlPTmp);

            // Only pieces still fillable, which means visible, need hiding; the rest are already
            // hidden.
            lPzlPTmp.RemoveAll(PzlP => !PzlP.m_IsFillable);
            // Only hidden matching pieces are candidates to show; matching pieces that are already
            // fillable sit in neither list, so they are neither shown again nor hidden.
            lPzlPRev.RemoveAll(PzlP => PzlP.m_IsFillable);

            m_PiecesToFill = PickPiecesToFill(ref lPzlPRev);
            
            lPzlPTmp.AddRange(lPzlPRev);
            
            var actSequence = ActHidePzlPs(lPzlPTmp);
            
            actionManager.Add(actSequence);
            actionManager.Add(ActShowPzlPs(m_PiecesToFill));
        }
        
        /// <summary>
        /// Splits pieces by value in their original order: matches are returned and all others go
        /// to rest.
        /// </summary>
        private List<PuzzlePieceBase> PickPiecesWithValue(List<PuzzlePieceBase> pieces, int value, out List<PuzzlePieceBase> rest)
        {
            var output = new List<PuzzlePieceBase>();
            rest = new List<PuzzlePieceBase>();

            foreach (var piece in pieces)
            {
                if (piece.Value == value)
                {
                    output.Add(piece);
                }
                else
                {
                    rest.Add(piece);
                }
            }
            
            return output;
        }

        /// <summary>
        /// Draws without replacement; with 5 candidates and a cap of 3, three random pieces are
        /// returned and two remain in the caller's list.
        /// </summary>
        private List<PuzzlePieceBase> PickPiecesToFill(ref List<PuzzlePieceBase> pieces)
        {
            var output = new List<PuzzlePieceBase>();
            var r = new System.Random();
            var count = Math.Min(maxConcurrentlyRevealedPieces, pieces.Count);

            for (var i = 0; i < count; i++)
            {
                var index = r.Next(0, pieces.Count);
                output.Add(pieces[index]);
                pieces.RemoveAt(index);
            }
            
            return output;
        }

        private ActionBase ActHidePzlPs(List<PuzzlePieceBase> _lPzlP)
        {
            return ActDisplayPzlPs_LL(_lPzlP, Vector3.one, Vector3.zero, false, Ease.BackIn);
        }
        
        private ActionBase ActShowPzlPs(List<PuzzlePieceBase> _lPzlP)
        {
            return ActDisplayPzlPs_LL(_lPzlP, Vector3.zero, Vector3.one, true, Ease.ElasticOut);
        }

        /// <summary>
        /// All pieces animate in parallel over 0.75 s, each with its own serial steps.
        /// </summary>
        private ActionBase ActDisplayPzlPs_LL(List<PuzzlePieceBase> _lPzlP, Vector3 _start, Vector3 _end, bool _fillable, Ease _eqt)
        {
            ActionSerie actSrlBase = new ActionSerie();

            ActionParallel actPrl = new ActionParallel();

            for (int i = 0; i < _lPzlP.Count; i++)
            {
                PuzzlePieceBase PzlPTmp = _lPzlP[i];

                ActionSerie actSrl = new ActionSerie();

                ActionDelegate actChgFilble = new ActionDelegate();
                actChgFilble.StartActionEvent += () =>
                {
                    PzlPTmp.m_IsFillable = _fillable;
                };

                ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(_eqt, _start, _end, 0.75f);
                ActInt.m_UpdateValue += () =>
                {
                    PzlPTmp.transform.localScale = ActInt.GetValue();
                };

                ActionDelegate actShwPzlP = new ActionDelegate();
                actShwPzlP.StartActionEvent += () =>
                {
                    PzlPTmp.gameObject.SetActive(_fillable);
                };

                // A piece being hidden stops being fillable before it shrinks and is deactivated
                // after. A piece being shown is activated before it grows and becomes fillable
                // only after. No piece can be filled mid-animation, and each scale change stays
                // visible.
                if (!_fillable)
                {
                    actSrl.AddAction(actChgFilble);
                }
                else
                {
                    actSrl.AddAction(actShwPzlP);
                }

                actSrl.AddAction(ActInt);

                if (_fillable)
                {
                    actSrl.AddAction(actChgFilble);
                }
                else
                {
                    actSrl.AddAction(actShwPzlP);
                }
                
                actPrl.AddAction(actSrl);
            }
            
            actSrlBase.AddAction(actPrl);

            return actSrlBase;
        }
    }
}
