/*
 * Turns an equation string such as "12+3=15" into a row of UI views under equationsContainer, and
 * returns the blanks to be filled. ComputeEquationView splits the text at '=' and tokenizes each
 * side with SplitEquationPart. ComputeSubPart then instantiates one number view or sign view per
 * token through the injected container, using prefabs from EquationViewSettings. The template
 * decides which sides show NumberViewFiller blanks instead of plain numbers, and the returned
 * dictionary maps each blank to the value it stands for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using Zenject;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{
    public class EquationViewBuilder : MonoBehaviour
    {
        /// <summary>
        /// Width and height of one token slot. Row widths are the token count times this, so 5
        /// tokens give 425.
        /// </summary>
        [SerializeField]
        float elementSize = 85f;

        [Inject]
        DiContainer factory;

        /// <summary>
        /// The container fills this when it has a binding; otherwise the inspector value stays in
        /// use. Every sign and number prefab is read from it.
        /// </summary>
        [InjectOptional]
        [SerializeField]
        EquationViewSettings equationViewSettings;
        [SerializeField]
        Transform equationsContainer;
        [SerializeField]
        RectTransform equationViewPrefab;

        public void Clear()
        {
            equationsContainer.gameObject.ClearAllChild();
        }

        /// <summary>
        /// The text must hold '=' with something on both sides, because Split drops empty entries
        /// and index 1 is then read; "12+3=" throws. The result maps each blank made on a filler
        /// side to the number it hides, so the caller can check answers against it.
        /// </summary>
        public Dictionary<NumberViewFiller, float> ComputeEquationView(string _equation, EquationViewTemplate _template)
        {
            Dictionary<NumberViewFiller, float> fillers = new Dictionary<NumberViewFiller, float>();

            RectTransform equationView = factory.InstantiatePrefabForComponent<RectTransform>(equationViewPrefab);

            var splitedEquation = _equation.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

            var equationLeft = SplitEquationPart(splitedEquation[0]);
            var equationRight = SplitEquationPart(splitedEquation[1]);

            ComputeSubPart(equationLeft, _template.FillerOnLeft, ref fillers, equationView.transform);
            // The '=' sign is added by hand because the split removed it. It is the +1 in the
            // width set below.
            AddSignToEquationView("=", equationView.transform);
            ComputeSubPart(equationRight, _template.FillerOnRight, ref fillers, equationView.transform);

            if (_template.IntermediateOperation)
            {
                // This extra row repeats the left side with plain numbers only. It passes false,
                // so no blanks are added to fillers.
                RectTransform intermediateEquationView = factory.InstantiatePrefabForComponent<RectTransform>(equationViewPrefab);
                ComputeSubPart(equationLeft, false, ref fillers, intermediateEquationView.transform);
                intermediateEquationView.sizeDelta = new Vector2(equationLeft.Count*elementSize, elementSize);
                // This row is parented before the main view, so it becomes the earlier sibling in
                // the container.
                intermediateEquationView.transform.SetParent(equationsContainer.transform);
                // SetParent keeps world scale by default, which can change localScale. Resetting
                // it to one keeps the prefab's own size.
                intermediateEquationView.transform.localScale = Vector3.one;
            }


            equationView.transform.SetParent(equationsContainer.transform);
            // For "12+3=15" the left side has 3 tokens and the right side 1, so the width is
            // (3+1+1)*85 = 425.
            equationView.sizeDelta = new Vector2(((equationLeft.Count+equationRight.Count+1)* elementSize),elementSize);
            equationView.transform.localScale = Vector3.one;
            return fillers;
        }

        void ComputeSubPart(List<string> _equationPart, bool _fillerMode, ref Dictionary<NumberViewFiller, float> _fillers, Transform _equationView)
        {
            for (int i = 0; i < _equationPart.Count; i++)
            {
                float value = 0;
                // A token that parses as an invariant-culture float is a number. Anything else
                // must be a sign that GetSignPrefab knows, or it throws.
                if (float.TryParse(_equationPart[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    // number
                    AddNumberToEquationView(value, _fillerMode, ref _fillers, equationViewSettings, _equationView);
                }
                else
                {
                    // sign
                    AddSignToEquationView(_equationPart[i], _equationView);
                }
            }
        }

        void AddSignToEquationView(string _sign, Transform _equationView)
        {
            GameObject sign = factory.InstantiatePrefab(equationViewSettings.GetSignPrefab(_sign));
            sign.transform.SetParent(_equationView);
            sign.transform.localScale = Vector3.one;
        }

        void AddNumberToEquationView(float _value, bool _fillerMode, ref Dictionary<NumberViewFiller, float> _fillers, EquationViewSettings _setting, Transform _equationView)
        {
            if (_fillerMode)
            {
                // number viewer with filler
                NumberViewFiller numberViewer = factory.InstantiatePrefabForComponent<NumberViewFiller>(_setting.NumberViewFillerPrefab);
                numberViewer.transform.SetParent(_equationView);
                numberViewer.transform.localScale = Vector3.one;
                // Each entry is keyed by a new instance, so equal values on several blanks never
                // collide.
                _fillers[numberViewer] = _value;
            }
            else
            {
                // number viewer
                NumberView numberViewer = factory.InstantiatePrefabForComponent<NumberView>(equationViewSettings.NumberViewPrefab);
                numberViewer.transform.SetParent(_equationView);
                numberViewer.transform.localScale = Vector3.one;
                numberViewer.SetValue(_value);
            }
        }

        /// <summary>
        /// Greedy tokenizer: characters are added to the current number while the text still
        /// parses, and a character that breaks parsing ends the number and becomes its own token.
        /// Tracing "12+3.5": "1" and "12" parse, then "12+" fails, so "12" and "+" are emitted.
        /// Next "3", "3." and "3.5" parse, and "3.5" is flushed after the loop. A lone '-' does not
        /// parse, so "-5" gives "-" and "5".
        /// </summary>
        List<string> SplitEquationPart(string _equationPart)
        {
            // Spaces are removed, so "12 + 3" tokenizes the same as "12+3".
            var equationPart = _equationPart.Replace(" ", "");

            List<string> result = new List<string>();
            string s = "";
            for (int i = 0; i < equationPart.Length; i++)
            {
                var testS = s + equationPart[i];
                float value;
                if (float.TryParse(testS, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    s = testS;
                }
                else
                {
                    if (!string.IsNullOrEmpty(s))
                    {
                        result.Add(s);
                        s = "";
                    }
                    result.Add(equationPart[i].ToString());
                }
            }

            // Flushes a number that runs to the end of the text.
            if (!string.IsNullOrEmpty(s))
            {
                result.Add(s);
            }

            return result;
        }
    }
}
