/*
 * Runs a round-based matching game. Each round spawns Ecaille pieces at scattered spots inside a
 * spawn zone and gives the Objectif the same value list. The player drags the dragon to eat the
 * pieces. Once it holds as many as were spawned and has stopped moving, it flies to m_RootTest and
 * its eating order is compared index by index with the spawn order. A pass flies the old dragon
 * away with its body, brings in a new one, advances m_CurrentProg and starts the next round. A
 * fail scatters the pieces again and gives control back. All sequencing runs on m_ActMgr, which
 * Update advances.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;
using TalreLin.School.Core.Valuables.Scripts;
using Zenject;

namespace TalreLin.School.Activities._Quarantine.Pattern.Scripts
{
    public class DragonGame : MonoBehaviour
    {
        public Dragon m_Dragon;
        public GameObject m_DragonPrefab;
        public List<Ecaille> m_LBodyPart = new List<Ecaille>();
        public List<Texture2D> m_LEcaille = new List<Texture2D>();
        public GameObject m_Ecaille;

        [Inject] private ValueableBk m_VlbBk;
        [Inject] private IInstantiator instantiator;

        ActionMgr m_ActMgr = new ActionMgr();

        /// <summary>
        /// The default of 1 applies unless the serialized value overrides it.
        /// </summary>
        public int m_NbrMax = 1;
        public BoxCollider m_CurrentSpawZone;
        public BoxCollider m_SpawZone;
        Bounds m_SpawnZoneSize;
        public Objectif m_Objt;
        public GameObject m_RootTest;
        bool m_TestEnd = false;

        int m_CurrentProg = 0;

        /// <summary>
        /// One round: the piece values in target order, the valuable key for the pieces, and the
        /// valuable key for the objective.
        /// </summary>
        struct DragonProg
        {
            public List<int> m_LValues;
            public string m_V;
            public string m_VObj;
        }
        List<DragonProg> m_Prog = new List<DragonProg>();

        DragonProg CreateProgression_LL(List<int> _lV, string _v, string _VObj)
        {
            // The value list is copied so the stored round does not share the caller's list.
            return new DragonProg
            {
                m_LValues = new List<int>(_lV),
                m_V = _v,
                m_VObj = _VObj
            };
        }

        void CreateProgression()
        {
            // Clearing first means repeated calls do not append duplicates. Rounds play in the
            // order added, and every value 0–3 also indexes m_LEcaille.
            m_Prog.Clear();
            m_Prog.Add(CreateProgression_LL(new List<int>(){3}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){2}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){1}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){0}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){1, 3}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){2, 0}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){2, 3}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){1, 0}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){2, 2, 2}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){3, 2, 1, 0}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){0, 1, 2, 3}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){2, 2, 2, 0}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){2, 2, 2, 0, 0}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){1, 1, 2, 2}, "EcaillesCocci", "ECailleChiffres"));
            m_Prog.Add(CreateProgression_LL(new List<int>(){1, 2, 1, 2, 1, 2}, "EcaillesCocci", "ECailleChiffres"));
        }

        void Start()
        {
            CreateProgression();
            m_ActMgr.Start();
            m_LBodyPart.Sort();
            // The spawn bounds must be cached before NewList, because piece placement reads them.
            SetSpawnZone(m_SpawZone);
            NewList();
        }

        public void SetSpawnZone(BoxCollider _collider)
        {
            m_CurrentSpawZone = _collider;
            // Caches the collider's bounds. Later changes to the collider take effect only when
            // this is called again.
            m_SpawnZoneSize = m_CurrentSpawZone.gameObject.BoundsCollider();
        }

        string GetString(ref List<string> _LSz, bool _remove)
        {
            // On an empty list the index is 0 and the indexer throws.
            int _Idx = Random.Range(0, _LSz.Count);
            string _Sz = _LSz[_Idx];
            if(_remove)
            {
                _LSz.RemoveAt(_Idx);
            }
            return _Sz;
        }

        void GenerateBodyParts_LL(List<int> _LT, string _v)
        {
            int _N = _LT.Count;
            // The dragon drops its references before the old pieces are destroyed below.
            m_Dragon.Explose();

            for(int i = 0; i < m_LBodyPart.Count; ++i)
            {
                // Unity's equality treats destroyed objects as null, so pieces already destroyed
                // with an old dragon are skipped.
                if(m_LBodyPart[i] != null)
                {
                    Destroy(m_LBodyPart[i].gameObject);
                }
                
            }
            m_LBodyPart.Clear();
            var _LTs = new List<Texture2D>();
            for(int i = 0; i < _N; ++i)
            {
                var _T = _LT[i];
                var _newEcaille = instantiator.InstantiatePrefab(m_Ecaille);
                // SetValuable must come before Compute, which instantiates the object set here and
                // assigns it value _T.
                _newEcaille.GetComponent<Ecaille>().SetValuable(m_VlbBk.GetElement(_v));
                _newEcaille.GetComponent<Ecaille>().Compute(_T);
                // m_LBodyPart already holds the pieces made earlier in this loop, so each new spot
                // keeps its distance from them and from the dragon.
                Vector3 _Pos = ComputeGoRandomPos();
                _LTs.Add(m_LEcaille[_T]);
                _newEcaille.transform.rotation = Quaternion.Euler(0,0,Random.Range(0, 360));
                _newEcaille.transform.position = _Pos;
                var _itCmp = _newEcaille.GetComponent<Ecaille>();
                _itCmp.ShowHallo(true);
                m_LBodyPart.Add(_itCmp);
            }
        }

        void GenerateBodyParts()
        {
            var _LT = new List<int>();
            string _V = "";
            string _VObj = "";

            // Fixed rounds come first. After the last one, each round uses 5 to 9 random values
            // from 0 to 3, since the integer Random.Range excludes its upper bound.
            if(m_CurrentProg < m_Prog.Count)
            {
                _LT.AddRange(m_Prog[m_CurrentProg].m_LValues);
                _V = m_Prog[m_CurrentProg].m_V;
                _VObj = m_Prog[m_CurrentProg].m_VObj;
            }
            else
            {
                _V = "EcaillesCocci";
                _VObj = "ECailleChiffres";
                var _N = UnityEngine.Random.Range(5, 10);
                for(int i = 0; i < _N; ++i)
                {
                    _LT.Add(UnityEngine.Random.Range(0, 4));
                }
            }

            GenerateBodyParts_LL(_LT, _V);
            // The objective gets the same list, so the target order is the generation order that
            // IsValid checks against.
            m_Objt.SetObj(_LT, m_VlbBk.GetElement(_VObj));
        }

        public Vector3 ComputeGoRandomPos_LL(List<Vector3> _LPos)
        {
            
            Vector3 _Pos = Vector3.zero;
            float _Minx = m_SpawnZoneSize.min.x;
            float _Maxx = m_SpawnZoneSize.max.x;
            float _Miny = m_SpawnZoneSize.min.y;
            float _Maxy = m_SpawnZoneSize.max.y;

            float _R = 1000f;
            // Samples points in the zone until one is at least 5 units from every point in _LPos.
            // An empty list leaves _R at 1000, so the first sample is accepted.
            do
            {
                _R = 1000f;
                _Pos = new Vector3(Random.Range(_Minx, _Maxx),
                                            Random.Range(_Miny, _Maxy),
                                            0);
                for(int i = 0; i < _LPos.Count; ++i)
                {
                    _R = Mathf.Min(_R, Vector3.Distance(_LPos[i], _Pos));
                }
            }while(_R < 5.0f);
            return _Pos;
        }

        public Vector3 ComputeGoRandomPos()
        {
            var _LPos = new List<Vector3>();
            for(int i = 0; i < m_LBodyPart.Count; ++i)
            {
                _LPos.Add(m_LBodyPart[i].transform.position);
            }
            // The dragon's position is included so pieces do not spawn on top of it.
            _LPos.Add(m_Dragon.transform.position);
            return ComputeGoRandomPos_LL(_LPos);
        }

        public void NewList()
        {
            // Re-arms TestEnd for the new round.
            m_TestEnd = false;
            GenerateBodyParts();
        }

        void Update()
        {
            m_ActMgr.Update();
            // The T key regenerates the current round.
            if(Input.GetKeyDown(KeyCode.T))
            {
                NewList();
            }
            TestEnd();
            RecupDragon();
        }

        public void TestEnd()
        {
            // The Count guard stops an empty round from matching 0 == 0. The m_TestEnd flag makes
            // sure the check is queued only once.
            if(m_LBodyPart.Count > 0 && m_TestEnd == false)
            {
                if(m_Dragon.m_LEcailes.Count == m_LBodyPart.Count && m_Dragon.m_IsMoving == false)
                {
                    // Input is disabled so the dragon cannot be dragged while it is judged.
                    m_Dragon.SetInputable(false);
                    m_TestEnd = true;
                    m_ActMgr.Add(GoToTest());
                }
            }
        }

        

        /// <summary>
        /// Queues three steps: start moving, glide to m_RootTest over 2.5 s, then reset the dragon
        /// and judge it.
        /// </summary>
        ActionBase GoToTest()
        {
            var _A = new ActionSerie();

            var _first = new ActionDelegate();
            _first.StartActionEvent += () =>
            {
                m_Dragon.InitMove();
            };

            var _second = new ActionGoTo(m_Dragon.gameObject, m_RootTest.transform.position, 2.5f, Ease.Linear, false);

            var _third = new ActionDelegate();
            _third.StartActionEvent += () =>
            {
                m_Dragon.Reset();
                if(IsValid())
                {
                    TestPassed();
                }
                else
                {
                    TestFailed();
                }
            };

            _A.AddAction(_first);
            _A.AddAction(_second);
            _A.AddAction(_third);
            return _A;
        }

        void TestPassed()
        {
            // Captures the current dragon before NewDragon replaces m_Dragon. The later steps fly
            // away and destroy this old one while the new one arrives.
            var _Drag = m_Dragon;
            var _Seri = new ActionSerie();
            _Seri.AddAction(new ActionWait(1f));
            _Seri.AddAction(() =>
            {
                m_Objt.Clear();
                m_Dragon.Happy();

                SoundMgr.PlaySoundOnCam("Sounds/yeah_02", 0.4f);

            });
            _Seri.AddAction(new ActionWait(0.5f));
            _Seri.AddAction(() =>
            {
                // Clears the list without destroying the pieces. They belong to the old dragon's
                // body and go with _Drag.Destroy.
                m_LBodyPart.Clear();
                NewDragon();
                // Advanced here so that NewList at the end of this series builds the next round.
                m_CurrentProg++;
            });
            _Seri.AddAction(_Drag.InitMove);
            // Flies the old dragon to (-40, 40, 0) over 3 s before destroying it and its body.
            _Seri.AddAction(new ActionGoTo(_Drag.gameObject, new Vector3(-40,40,0), 3.0f, Ease.Linear, false));
            _Seri.AddAction(_Drag.Destroy);
            _Seri.AddAction(NewList);
            m_ActMgr.Add(_Seri);
        }

        void NewDragon()
        {
            var _NewDrag = instantiator.InstantiatePrefab(m_DragonPrefab);
            // The new dragon starts at (20, 20, 0) and glides over 3 s to the camera's x and y at
            // z 0.
            _NewDrag.transform.position = new Vector3(20, 20, 0);
            var _Drag = _NewDrag.GetComponent<Dragon>();
            m_Dragon = _Drag;

            var _EndPos = Camera.main.transform.position;
            _EndPos.z = 0;

            var _Seri = new ActionSerie();
            _Seri.AddAction(_Drag.InitMove);
            _Seri.AddAction(new ActionGoTo(_NewDrag, _EndPos, 3.0f, Ease.Linear, false));
            _Seri.AddAction(_Drag.Reset);
            m_ActMgr.Add(_Seri);
        }

        /// <summary>
        /// Waits 1 s, plays the unhappy animation and sound, and waits 2 s. It then scatters the
        /// pieces, returns to idle, and finally gives input back and re-arms the test.
        /// </summary>
        void TestFailed()
        {
            var _A = new ActionSerie();
            _A.AddAction(new ActionWait(1f));
            _A.AddAction(() =>
            {
                m_Dragon.NotHappy();
                SoundMgr.PlaySoundOnCam("Sounds/boung10");
            });
            _A.AddAction(new ActionWait(2f));
            // ActResetPos runs now, while the series is built, so the pieces are copied and their
            // destinations picked immediately. The dragon lets go of them only when the series
            // reaches that step.
            _A.AddAction(ActResetPos());
            _A.AddAction(m_Dragon.Idle);
            _A.AddAction(() => 
                {
                    m_Dragon.SetInputable(true);
                    m_TestEnd = false;
                });
            m_ActMgr.Add(_A);
        }

        void ExploseDragon()
        {
            m_Dragon.Explose();
            // The list is emptied before re-adding, so each placement avoids only the pieces
            // already moved plus the dragon.
            var _CopyEcaille = new List<Ecaille>();
            _CopyEcaille.AddRange(m_LBodyPart);
            m_LBodyPart.Clear();
            for(int i = 0; i < _CopyEcaille.Count; ++i)
            {
                Vector3 _Pos = ComputeGoRandomPos();
                _CopyEcaille[i].transform.position = _Pos;
                m_LBodyPart.Add(_CopyEcaille[i]);
                _CopyEcaille[i].ShowHallo(true);
            }
        }

        /// <summary>
        /// Returns true only if every eaten piece matches the generated piece at the same index by
        /// Valuable.Value. For example, pieces generated A then B but eaten B then A fail at index
        /// 0.
        /// </summary>
        bool IsValid()
        {
            bool _Rslt = true;
            var _LEc = m_Dragon.m_LEcailes;
            for(int i = 0; i < _LEc.Count; ++i)
            {
                // Reached only through TestEnd, where both lists have the same length.
                _Rslt &= _LEc[i].GetComponent<Ecaille>().Compare(m_LBodyPart[i]);
            }
            return _Rslt;
        }

        /// <summary>
        /// When the dragon is idle, each axis that lies outside the camera's half-extents is moved
        /// 15 units back toward the view, and the dragon glides there. Example: a camera at x 0
        /// with size 5 and aspect 2 has a half-width of 10, so a dragon at x 12 is sent to x -3.
        /// </summary>
        void RecupDragon()
        {
            if(m_Dragon.m_IsMoving == false)
            {
                var _PosMax = Vector3.zero;
                _PosMax.x = Camera.main.orthographicSize * Camera.main.aspect;
                _PosMax.y = Camera.main.orthographicSize;
                _PosMax.z = 1;
                var _MainPos = Camera.main.transform.position;
                var _DragPos = m_Dragon.transform.position;
                if(m_Dragon.transform.position.x < _MainPos.x - _PosMax.x)
                {
                    _DragPos.x += 15;
                }
                if(m_Dragon.transform.position.x > _MainPos.x + _PosMax.x)
                {
                    _DragPos.x -= 15;
                }

                if(m_Dragon.transform.position.y < _MainPos.y - _PosMax.y)
                {
                    _DragPos.y += 15;
                }
                if(m_Dragon.transform.position.y > _MainPos.y + _PosMax.y)
                {
                    _DragPos.y -= 15;
                }

                if(_DragPos != m_Dragon.transform.position)
                {
                    m_Dragon.Goto(_DragPos);
                }
                
            }
        }

        /// <summary>
        /// The dragon first lets go of its pieces. Then every piece, in parallel, waits i×0.15 s,
        /// glides for 4 s to a new spot, shows its halo and gets a random z rotation.
        /// </summary>
        ActionBase ActResetPos()
        {
            var _Seri = new ActionSerie();
            var _actDel = new ActionDelegate();

            var _CopyEcaille = new List<Ecaille>();
            _CopyEcaille.AddRange(m_LBodyPart);
            m_LBodyPart.Clear();

            _actDel.StartActionEvent += () =>
            {
                m_Dragon.Explose();
            };
            var _ParaAct = new ActionParallel();
            var _LPos = new List<Vector3>();
            // Destinations avoid the dragon and every spot picked earlier in this loop, keeping at
            // least 5 units apart.
            _LPos.Add( m_Dragon.transform.position);
            for(int i = 0; i < _CopyEcaille.Count; ++i)
            {
                var Go = _CopyEcaille[i].gameObject;
                var Ec = _CopyEcaille[i];
                var _Ser = new ActionSerie();
                _Ser.AddAction(new ActionWait(i * 0.15f));
                Vector3 _Pos = ComputeGoRandomPos_LL(_LPos);
                _LPos.Add( _Pos);
                _Ser.AddAction(new ActionGoTo(Go, _Pos, 4f, Ease.Linear, false));
                _Ser.AddAction(() =>
                {
                    Ec.ShowHallo(true);
                    Go.transform.rotation = Quaternion.Euler(0,0,Random.Range(0, 360));
                });

                _ParaAct.AddAction(_Ser);
                
                // m_LBodyPart is rebuilt in the original order, so IsValid still compares against
                // the target sequence.
                m_LBodyPart.Add(Ec);
            }
            _Seri.AddAction(_actDel);
            _Seri.AddAction(_ParaAct);
            return _Seri;
        }
    }
}
