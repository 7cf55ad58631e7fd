/*
 * Checks whether the top-level valuables in the scene match a layout described by m_LValue, with
 * one string per column. Evaluate picks one of two checks. When no expected entry names a NumBox,
 * BasicBehavior groups the valuables into columns by x, orders each column by y and compares them
 * entry by entry; it can also require some valuables to sit inside the scanner and, in grid mode,
 * to be evenly stacked. Otherwise NumboxBehavior ignores placement and compares per-name value
 * lists built by GetExpectedValues and GetValues.
 */
using TalreLin.School.Core.Tools.DisplaceableTools.Scripts;
using TalreLin.School.Core.Tools.NumBox;
using TalreLin.School.Core.Tools.OldScanner;
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementColumnSequenceScanner : AchievementComponent, IAchievementEvaluator
    {
        /// <summary>
        /// Each string is one column, read left to right. Its entries are separated by ';' and read
        /// bottom to top, each shaped Name_Value or Name_Value_Third, where Third is either a
        /// NumBox unit name or Scanned. Value must parse as an int, and an entry without '_' throws
        /// when it is parsed.
        /// </summary>
        [SerializeField]
        private List<string> m_LValue = new List<string>();
        /// <summary>
        /// When set, BasicBehavior also requires neighbouring columns and stacked valuables to keep
        /// the spacing checked at its end.
        /// </summary>
        [SerializeField]
        private bool m_GridMode = false;

        public bool Evaluate()
        {
            if (!DoesExpectedValuesCountainsNumbox())
            {
                return BasicBehavior();
            }
            else
            {
                return NumboxBehavior();
            }

        }

        /// <summary>
        /// Position-sensitive check: the column count, the entries per column, and each valuable's
        /// value and name must agree with m_LValue in the order GetColumns returns them. An empty
        /// scene always fails.
        /// </summary>
        public bool BasicBehavior()
        {
            List<List<ValuableBase>> columns = GetColumns();

            if (columns.Count == 0)
            {
                return false;
            }

            // Columns are matched to m_LValue by index, left to right, so a missing or extra
            // column fails even if the right values are present.
            if (columns.Count != m_LValue.Count)
            {
                return false;
            }

            for (int i = 0; i < m_LValue.Count; i++)
            {
                // RemoveEmptyEntries lets a trailing or doubled ';' pass, so "A_5;B_10;" still
                // yields two entries.
                var expectedValuesInColumn = m_LValue[i].Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (expectedValuesInColumn.Count() != columns[i].Count())
                {
                    return false;
                }

                for (int j = 0; j < expectedValuesInColumn.Count(); j++)
                {
                    var valueSplitted = expectedValuesInColumn[j].Split('_');

                    var expectedValue = int.Parse(valueSplitted[1]);
                    // Value is cast to int, so fractional values are truncated before the
                    // comparison.
                    var currentValue = (int)columns[i][j].Value;

                    string expectedName = valueSplitted[0];
                    string valueName = columns[i][j].GetName();


                    string expectedComplement = "";
                    string currentComplement = "";

                    // The complement is compared only for NumBox entries that have a third part.
                    // Otherwise both strings stay empty and cannot cause a mismatch.
                    if (expectedName.Contains("NumBox") && valueSplitted.Length >= 3)
                    {
                        expectedComplement = valueSplitted[2];
                        currentComplement = GetComplement(columns[i][j]);
                    }

                    if (expectedValue != currentValue || !VerifyExpectedName(valueName, expectedName) || currentComplement != expectedComplement)
                    {
                        return false;
                    }

                    bool shouldBeScanned = false;

                    // A third part of exactly Scanned adds a placement rule on top of the value
                    // and name match.
                    if (valueSplitted.Length >= 3 && valueSplitted[2] == "Scanned")
                    {
                        shouldBeScanned = true;
                    }

                    if (shouldBeScanned)
                    {
                        
                        // Bounds come from the ResizableBox if one exists, else from the Scanner.
                        // With neither, the default zero-size Bounds at the origin is passed on.
                        // The lookup is repeated for every scanned entry.
                        Bounds scanerBounds = new Bounds();
                        var resizableBox = FindObjectOfType<ResizableBox>();
                        if (resizableBox != null)
                        {
                            scanerBounds = resizableBox.gameObject.BoundsRender(true);
                        }
                        else
                        {
                            var Scanner = FindObjectOfType<Scanner>();
                            if (Scanner != null)
                                scanerBounds = Scanner.gameObject.BoundsRender(true);
                        }

                        var columnValueBounds = columns[i][j].gameObject.BoundsRender(true);
                        if (AchievementSequenceScanner.IsScannerContainingNums(scanerBounds, columnValueBounds) == false)
                        {
                            return false;
                        }
                    }
                }
            }

            // Columns are compared by their bottom valuable: each must lie more than 0.4 and less
            // than 1.4 to the right of the previous column's bottom valuable.
            if (m_GridMode)
            {
                if (columns.Count >= 2)
                {
                    for (int i = 1; i < columns.Count; i++)
                    {
                        if (!(columns[i - 1][0].transform.position.x < columns[i][0].transform.position.x - 0.4f && columns[i - 1][0].transform.position.x > columns[i][0].transform.position.x - 1.4f))
                        {
                            return false;
                        }
                    }
                }

                for (int i = 0; i < columns.Count; i++)
                {
                    if (columns[i].Count >= 2)
                    {
                        for (int j = 1; j < columns[i].Count; j++)
                        {
                            // The lower valuable's Value serves as its height, so the next one up
                            // must sit that far above it, within 0.4 either way. For example, a
                            // value of 3 at y=0 needs the next valuable at a y strictly between
                            // 2.6 and 3.4.
                            float valueHeight = columns[i][j - 1].Value;
                            if (!(columns[i][j - 1].transform.position.y < columns[i][j].transform.position.y + 0.4f - valueHeight && columns[i][j - 1].transform.position.y > columns[i][j].transform.position.y - 0.4f - valueHeight))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Finds the actual values for an expected name. A name containing Chiffres takes the first
        /// actual key that also contains Chiffres, so different Chiffres names are treated as one.
        /// Any other name needs an exact key.
        /// </summary>
        private bool TryGetExpectedValues(Dictionary<string, List<int>> _expectedValues, string _type, out List<int> _values)
        {
            bool result = false;
            _values = null;

            if (_type.Contains("Chiffres"))
            {
                string resultkey = _expectedValues.Keys.FirstOrDefault(s => s.Contains("Chiffres"));
                if (!string.IsNullOrEmpty(resultkey))
                {
                    result = true;
                    _values = _expectedValues[resultkey];
                }
            }
            else
            {
                result = _expectedValues.TryGetValue(_type, out _values);
            }

            return result;
        }

        /// <summary>
        /// Names must match exactly, except that an actual name containing Chiffres accepts any
        /// expected name containing Chiffres, whatever the rest of either name.
        /// </summary>
        private bool VerifyExpectedName(string _name, string _expectedName)
        {
            bool result = _name == _expectedName;
            if (_name.Contains("Chiffres"))
            {
                result = _expectedName.Contains("Chiffres");
            }

            return result;
        }

        /// <summary>
        /// Placement-free check: the number of distinct expected names must equal the number of
        /// distinct names in the scene, and each expected name's values must match. NumBox names
        /// compare only sums, so expected NumBox_3 and NumBox_4 pass against a single NumBox of 7.
        /// Other names compare their values as multisets, in any order.
        /// </summary>
        public bool NumboxBehavior()
        {
            var expectedValues = GetExpectedValues();
            var values = GetValues();

            if (expectedValues.Count != values.Count)
            {
                return false;
            }

            foreach (var expected in expectedValues)
            {
                List<int> compareValues = null;
                if (!TryGetExpectedValues(values, expected.Key, out compareValues))
                {
                    return false;
                }

                if (expected.Key.Contains("NumBox"))
                {
                    if (expected.Value.Sum() != compareValues.Sum())
                    {
                        return false;
                    }
                }
                else
                {
                    if (expected.Value.Count != compareValues.Count)
                    {
                        return false;
                    }

                    if (!expected.Value.OrderBy(t => t).SequenceEqual(compareValues.OrderBy(t => t)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the runtime type name rather than using an is-check. Only an object whose exact
        /// type is named NumBox yields its UnitName; anything else yields an empty string.
        /// </summary>
        private string GetComplement(ValuableBase g)
        {
            var type = g.GetType();
            if (type.Name == "NumBox")
            {
                return (g as NumBox).UnitName + "";
            }
            return "";
        }

        /// <summary>
        /// Groups every expected entry by its name part into a list of values, merging all columns,
        /// so column position is lost. For example, "A_2;A_5" and "A_1" give A -&gt; [2, 5, 1].
        /// </summary>
        private Dictionary<string, List<int>> GetExpectedValues()
        {
            var expectedValues = new Dictionary<string, List<int>>();

            for (int i = 0; i < m_LValue.Count; i++)
            {
                var expectedValuesInColumn = m_LValue[i].Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

                for (int j = 0; j < expectedValuesInColumn.Count(); j++)
                {
                    var valueSplitted = expectedValuesInColumn[j].Split('_');

                    var expectedValue = int.Parse(valueSplitted[1]);
                    var expectedType = valueSplitted[0];

                    if (!expectedValues.ContainsKey(expectedType))
                    {
                        expectedValues[expectedType] = new List<int>();
                    }

                    expectedValues[expectedType].Add(expectedValue);
                }
            }

            return expectedValues;
        }

        /// <summary>
        /// Builds the same structure from the scene: top-level valuables keyed by GetName, with
        /// each Value truncated to int.
        /// </summary>
        private Dictionary<string, List<int>> GetValues()
        {
            var valuables = FindObjectsOfType<ValuableBase>().ToList();
            valuables.RemoveAll(v => v.transform.parent != null);

            var values = new Dictionary<string, List<int>>();

            foreach (var valuable in valuables)
            {
                string valueName = valuable.GetName();

                if (!values.ContainsKey(valueName))
                {
                    values[valueName] = new List<int>();
                }

                values[valueName].Add((int)valuable.Value);
            }

            return values;
        }

        /// <summary>
        /// Splits top-level valuables into columns. After sorting by x, a new column starts when a
        /// valuable lies more than offsetX beyond the first valuable of the current column, not
        /// beyond the previous one. With x at 0.0, 0.5, 0.9 and 1.6, the columns are [0.0, 0.5] and
        /// [0.9, 1.6], since 1.6 is not past 0.9 + 0.8.
        /// </summary>
        private List<List<ValuableBase>> GetColumns()
        {
            List<ValuableBase> values = FindObjectsOfType<ValuableBase>().ToList();

            // On enlève les valuables qui sont dans d'autres objets
            values.RemoveAll(v => v.transform.parent != null);

            values = values.OrderBy(x => x.transform.position.x).ToList();
            if (values.Count == 0)
            {
                return new List<List<ValuableBase>>();
            }

            float offsetX = 0.8f;
            float columnX = values[0].transform.position.x;
            List<List<ValuableBase>> Lt_Result = new List<List<ValuableBase>>();
            List<ValuableBase> column = new List<ValuableBase>();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].transform.position.x > columnX + offsetX)
                {
                    columnX = values[i].transform.position.x;
                    Lt_Result.Add(column);
                    column = new List<ValuableBase>();
                }
                column.Add(values[i]);
            }
            Lt_Result.Add(column);
            column = null;

            // Each column is then ordered by ascending y, so index 0 is the lowest valuable,
            // matching the bottom-to-top reading of m_LValue.
            for (int i = 0; i < Lt_Result.Count; i++)
            {
                Lt_Result[i] = Lt_Result[i].OrderBy(x => x.transform.position.y).ToList();
            }
            return Lt_Result;
        }

        /// <summary>
        /// Returns true as soon as any entry's name part contains NumBox; this decides which check
        /// Evaluate runs.
        /// </summary>
        public bool DoesExpectedValuesCountainsNumbox()
        {
            for (int i = 0; i < m_LValue.Count; i++)
            {
                var expectedValuesInColumn = m_LValue[i].Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

                for (int j = 0; j < expectedValuesInColumn.Count(); j++)
                {
                    var valueSplitted = expectedValuesInColumn[j].Split('_');

                    var expectedType = valueSplitted[0];

                    if (expectedType.Contains("NumBox"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
