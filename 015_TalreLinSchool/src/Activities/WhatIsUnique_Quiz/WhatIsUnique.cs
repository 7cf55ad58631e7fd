/*
 * Builds an odd-one-out quiz: ComputeLConfig2 returns figure configs where the first differs from
 * the rest in one randomly picked enabled attribute. ComputeConfig destroys the previous figures,
 * creates one figure per config under m_RootPerso, wires the first to Right and the rest to Wrong,
 * then shuffles, lays out the row and fits the camera. Layout must run before the camera fit
 * because both read render bounds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Quiz;
using TalreLin.School.Core.Tools.PersoShape;
using TalreLin.School.Core.Tools;

namespace TalreLin.School.Activities.WhatIsUnique_Quiz
{
    public class WhatIsUnique : ActivityQuizController<WhatIsUniqueQuizConfig>
    {
        public List<GameObject> m_LPerso = new List<GameObject>();
        public PersoShapeCreator m_PSC;
        public Camera m_Cam;

        public GameObject m_RootPerso;
        [SerializeField] private RendererAnchor m_RA;
        public List<string> m_LShapeName = new List<string>() { "carre", "ron", "recto", "tri", "penta" };
        public List<string> m_LModeName = new List<string>() { "normal", "haut" };
        public List<Color> m_LColor = new List<Color>();

        public override void ComputeConfig(WhatIsUniqueQuizConfig config)
        {
            base.ComputeConfig(config);
            for (int i = 0; i < m_LPerso.Count; i++)
            {
                // Old figures and any leftover children of the root are both removed, so a new
                // question starts from an empty row.
                Destroy(m_LPerso[i]);
            }
            m_LPerso.Clear();
            m_RootPerso.ClearAllChild();


            List<PersoShapeConfig> l = ComputeLConfig2(config);
            for (int i = 0; i < l.Count; i++)
            {
                GameObject go = m_PSC.Create(l[i], false).gameObject;
                m_LPerso.Add(go);
                go.transform.parent = m_RootPerso.transform;
                Touchable t = instantiator.InstantiateComponent<Touchable>(go);

                // Index 0 holds the odd config, so every other figure gets Wrong here and the
                // first gets Right after the loop.
                if (i != 0)
                    t.m_TouchUp += Wrong;
            }

            m_LPerso[0].GetComponent<Touchable>().m_TouchUp += Right;

            // Shuffling comes after the handlers are attached, so the right answer moves with its
            // figure to a random position.
            m_LPerso = m_LPerso.RandomList<GameObject>();
            ComputePersoPos();
            ComputeCam();
            m_RA.Compute();
        }

        void Right()
        {
            SoundMgr.PlaySoundOnCam("Sounds/ping3",1f,false);

            RightAnswer();
        }

        void Wrong()
        {
            SoundMgr.PlaySoundOnCam("Sounds/puuu", 1f, false);
            WrongAnswer();
        }

        public void ComputeCam()
        {
            Bounds b = m_RootPerso.BoundsRender(true);

            // Orthographic size is half the visible height and visible width is twice that times
            // aspect, so this fits the row width with a 20% margin: width 10 at aspect 2 gives 3,
            // showing a width of 12.
            m_Cam.orthographicSize = b.size.x * 0.5f / m_Cam.aspect * 1.2f;
        }

        public void ComputePersoPos()
        {
            // Figures go left to right, each centered in a slot 1.2 times its render width: widths
            // 1 and 2 give x positions 0.6 and 2.4.
            float x = 0;

            for (int i = 0; i < m_LPerso.Count; i++)
            {
                Bounds b = m_LPerso[i].BoundsRender(true);
                Vector3 s = b.size * 1.2f;

                x += s.x * 0.5f;
                m_LPerso[i].transform.localPosition = new Vector3(x, 0, 0);
                x += s.x * 0.5f;
            }

            Bounds bCenter = m_RootPerso.BoundsRender(true);
            Vector3 center = bCenter.center;
            // The row is then shifted so the center of its render bounds lines up with the root's
            // x.
            float offset = m_RootPerso.transform.position.x - center.x;
                          

            for (int i = 0; i < m_LPerso.Count; i++)
            {

                m_LPerso[i].transform.localPosition += new Vector3(offset, 0, 0);
            }
        }

        private List<PersoShapeConfig> ComputeLConfig2(WhatIsUniqueQuizConfig _conf)
        {
            // At least 3 figures; the int Random.Range excludes its upper bound, so NbrMin 3 and
            // NbrMax 5 give 3 or 4, and equal bounds give exactly min.
            int min = Mathf.Max(3, _conf.NbrMin);
            int max = Mathf.Max(min, _conf.NbrMax);

            int nbr = Random.Range(min, max);


            List<string> lDifElt = new List<string>();
            if (_conf.Bras)
                lDifElt.Add("Bras");
            if (_conf.Face)
                lDifElt.Add("Face");
            if (_conf.Ruban)
                lDifElt.Add("Ruban");
            if (_conf.Mode)
                lDifElt.Add("Mode");
            if (_conf.Shape)
                lDifElt.Add("Shape");
            if (_conf.Color)
                lDifElt.Add("Color");

            // At least one attribute flag must be set; with none, the list is empty and there is
            // no valid index.
            string change = lDifElt[Random.Range(0, lDifElt.Count)];


            List<PersoShapeConfig> lPSConf = new List<PersoShapeConfig>();


            List<string> lShapeName = new List<string>();
            List<string> lModeName = new List<string>();
            List<Color> lColor = new List<Color>();

            lShapeName.AddRange(m_LShapeName);
            lModeName.AddRange(m_LModeName);
            lColor.AddRange(m_LColor);

            // With AllSame, attributes whose flag is off are narrowed to one value: "normal" mode,
            // white color, or a single shape.
            if (_conf.AllSame)
            {
                if (!_conf.Mode)
                    lModeName = new List<string>() { "normal" };

                if (!_conf.Color)
                    lColor = new List<Color>() { Color.white };

                if (!_conf.Shape)
                    lShapeName = new List<string>() { m_LShapeName.GetElt(false) };
            }



            // These values are used only for the picked attribute, as the value shared by every
            // figure except the first.
            string shape = lShapeName.GetElt(change == "Shape");
            string mode = lModeName.GetElt(change == "Mode");
            Color color = lColor.GetElt(change == "Color");


            // Each attribute not picked gets a list of nbr values, one per figure: one repeated
            // value under AllSame, otherwise a mix from ComputeLElt_LL.
            if(change != "Shape")
                lShapeName = (_conf.AllSame)?ComputeLElt_LLUnique(nbr, lShapeName.ToArray()) :ComputeLElt_LL(nbr, lShapeName.ToArray());

            if (change != "Mode")
                lModeName = (_conf.AllSame) ? ComputeLElt_LLUnique(nbr, lModeName.ToArray()) : ComputeLElt_LL(nbr, lModeName.ToArray());

            if (change != "Color")
                lColor = (_conf.AllSame) ? ComputeLElt_LLUnique(nbr, lColor.ToArray()) : ComputeLElt_LL(nbr, lColor.ToArray());


            int bras = 0;
            int ruban = 0;
            int face = 0;


            // Figures take an optional part while its counter is positive, in config order; a
            // count of 2 gives the part to figures 0 and 1 only, and with 3 or 4 figures the count
            // is always 2.
            if (_conf.Bras)
                bras = Random.Range(2, Mathf.Max(3, nbr - 1));
            if (_conf.Ruban)
                ruban = Random.Range(2, Mathf.Max(3, nbr - 1));
            if (_conf.Face)
                face = Random.Range(2, Mathf.Max(3, nbr - 1));

            var invert = RandomBool();

            // Without inversion, invert is forced true, so for a picked part the first figure
            // lacks it and every other figure has it.
            if (!_conf.AllowInversion)
                invert = true;


            // The first figure gets !invert for the picked part, and the conditional skips that
            // part's counter decrement.
            lPSConf.Add(new PersoShapeConfig()
            {
                Name = lShapeName.GetElt(true)
            , Mode = lModeName.GetElt(true)
            , Bras = change == "Bras" ? !invert : (bras-- > 0) ? true : false
            , Ruban = change == "Ruban" ? !invert : (ruban-- > 0) ? true : false
            , Face = change == "Face" ? !invert : (face-- > 0) ? true : false
            , Col = lColor.GetElt(true)
            });

            for (int i = 0; i < nbr - 1; i++)
            {
                lPSConf.Add(new PersoShapeConfig()
                {
                    Name = (change == "Shape")?shape:lShapeName.GetElt(true)
                    , Mode = (change == "Mode") ? mode : lModeName.GetElt(true)
                    , Bras = change == "Bras" ? invert : (bras-- > 0) ? true : false
                    , Ruban = change == "Ruban" ? invert : (ruban-- > 0) ? true : false
                    , Face = change == "Face" ? invert : (face-- > 0) ? true : false
                    , Col = (change == "Color")?color:lColor.GetElt(true)
                });
            }


            return lPSConf;
        }

        List<T> ComputeLElt_LLUnique<T>(int _nbr, params T[] _aT)
        {
            List<T> l = new List<T>();
            T t = _aT.ToList().GetElt(false);

            for (int i = 0; i < _nbr; i++)
            {
                l.Add(t);
            }
            return l;
        }

        List<T> ComputeLElt_LL<T>(int _nbr, params T[] _aT)
        {
            List<T> l = new List<T>();

            // Values 0 to 6 out of 0 to 9 give a 70% chance of a mix; otherwise one element is
            // repeated, as in ComputeLElt_LLUnique.
            if (Random.Range(0, 10) < 7)
            {
                while (l.Count < _nbr)
                {
                    T t = _aT[Random.Range(0, _aT.Length)];

                    var occ = t.GetOccurence_LL(l);

                    // A value is added only while it appears fewer than _nbr - 2 times, so with 5
                    // figures no value appears more than 3 times.
                    if (occ < _nbr -2)
                    {
                        // With more than 3 figures, a new value is added twice and refused for the
                        // last free slot, so every value in the list appears at least twice.
                        if (_nbr > 3 && l.Count == _nbr - 1 && occ == 0)
                        { }
                        else
                        {
                            int step = 1;
                            if (occ == 0 && _nbr > 3)
                                step = 2;

                            for (int i = 0; i < step; i++)
                            {
                                l.Add(t);
                            }
                        }
                    }
                }
            }
            else
            {
                T t = _aT.ToList().GetElt(false);

                for (int i = 0; i < _nbr; i++)
                {
                    l.Add(t);
                }
            }
            return l;
        }


        bool RandomBool()
        {
            // Random.Range(0, 2) yields 0 or 1, so true and false are equally likely.
            return (Random.Range(0, 2) < 1) ? true : false;
        }

    }

    // Config serialized in json and parsed in activity via ComputeConfig 
    public class WhatIsUniqueQuizConfig : ActivityQuizConfig {

        /// <summary>
        /// The effective minimum is at least 3, and NbrMax is exclusive unless it does not exceed
        /// that minimum.
        /// </summary>
        public int NbrMin { get; set; }
        public int NbrMax { get; set; }


        /// <summary>
        /// Each enabled flag makes its attribute a candidate for the difference; Bras, Ruban and
        /// Face also give those parts to some figures.
        /// </summary>
        public bool Bras { get; set; }
        public bool Ruban { get; set; }
        public bool Face { get; set; }
        public bool Mode { get; set; }

        public bool AllowInversion { get; set; }

        public bool Shape { get; set; }
        public bool Color { get; set; }

        /// <summary>
        /// Makes the shape, mode and color lists of attributes that are not picked repeat one value
        /// instead of a mix.
        /// </summary>
        public bool AllSame { get; set; }

    }
}
