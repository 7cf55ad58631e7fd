/*
 * Checks that the character shapes lying loose in the scene are arranged in the same grid of
 * columns and rows as a stored layout. ExtractColumnsData groups the root-level PersoShapeBase
 * objects into columns by x position and orders each column by y. Evaluate walks that grid beside
 * the serialized columns and compares every cell's config with AreCompatible. PullState overwrites
 * the serialized columns with the current scene, so the present arrangement becomes the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.PersoShape;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.Serialization;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Achievements.Components
{
    public class AchievementCatego :
        AchievementComponent,
        IAchievementEvaluator,
        IAchievementStatePuller
    {
        /// <summary>
        /// One serialized cell of the expected layout; it copies the fields of a PersoShapeConfig
        /// both ways so the layout can be stored and compared.
        /// </summary>
        [System.Serializable]
        public class CategorySettings
        {
            public string Name;
            public bool Bras;
            public bool Face;
            public bool Ruban;
            public string Mode;
            public Color Col;

            public PersoShapeConfig GetPersoShapeConfig()
            {
                return new PersoShapeConfig()
                {
                    Name = Name,
                    Bras = Bras,
                    Face = Face,
                    Ruban = Ruban,
                    Mode = Mode,
                    Col = Col
                };
            }
            public void SetPersoShapeConfig(PersoShapeConfig config)
            {
                Name = config.Name;
                Bras = config.Bras;
                Face = config.Face;
                Ruban = config.Ruban;
                Mode = config.Mode;
                Col = config.Col;
            }            
        }

        [System.Serializable]
        public class CategoryColumn
        {
            [FormerlySerializedAs("values")]
            public List<CategorySettings> rows = new List<CategorySettings>();
        }
        
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field name "values" load into the
        /// renamed columns field and into rows.
        /// </summary>
        [FormerlySerializedAs("values")]
        [SerializeField]
        private List<CategoryColumn> columns = new List<CategoryColumn>();
        
        public bool Evaluate()
        {

            var persos = ExtractColumnsData();
            // An empty scene never passes, even against an empty layout.
            if (persos.Count == 0)
            {
                return false;
            }

            // The column count must match, then each column's row count, before any cell is
            // compared; the first mismatch fails the check.
            if (persos.Count != columns.Count)
            {
                return false;
            }
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].rows.Count != persos[i].Count)
                {
                    return false;
                }
                for (int j = 0; j < columns[i].rows.Count; j++)
                {
                    var d = columns[i].rows[j];
                    var p = persos[i][j].GetConfig() as PersoShapeConfig;
                    if (!AreCompatible(p, d.GetPersoShapeConfig()))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool AreCompatible(PersoShapeConfig p, PersoShapeConfig p2)
        {
            // Colour is compared on r, g and b with exact float equality, and alpha is not
            // checked.
            if (p.Name != p2.Name) { return false; }
            if (p.Bras != p2.Bras) { return false; }
            if (p.Col.r != p2.Col.r) { return false; }
            if (p.Col.g != p2.Col.g) { return false; }
            if (p.Col.b != p2.Col.b) { return false; }
            if (p.Face != p2.Face) { return false; }
            if (p.Mode != p2.Mode) { return false; }
            if (p.Ruban != p2.Ruban) { return false; }
            return true;
        }

        private static List<List<PersoShapeBase>> ExtractColumnsData()
        {
            var foundPersos = FindObjectsOfType<PersoShapeBase>().ToList();

            var results = new List<List<PersoShapeBase>>();
            var column = new List<PersoShapeBase>();

            // Only root-level shapes count; any shape parented to another object is dropped.
            foundPersos.RemoveAll((ps) => { return ps.transform.parent != null; });
            foundPersos = foundPersos.OrderBy(x => x.transform.position.x).ToList();
            if(foundPersos.Count == 0) { return results; }
            // A shape starts a new column when its x is more than 1.2 beyond the x of the current
            // column's first shape. Example: x values 0, 0.5, 1.3, 2.0 and 2.6 give the columns
            // [0, 0.5], [1.3, 2.0] and [2.6], because 2.0 stays within 1.3 + 1.2 but 2.6 does not.
            float pitchSize = 1.2f;
            float testRef = foundPersos[0].transform.position.x;

            for (int i = 0; i < foundPersos.Count; i++)
            {
                if (foundPersos[i].transform.position.x > testRef + pitchSize)
                {
                    testRef = foundPersos[i].transform.position.x;
                    results.Add(column);
                    column = new List<PersoShapeBase>();
                }
                column.Add(foundPersos[i]);
            }
            // The last column is added after the loop because no later shape closes it.
            results.Add(column);

            column = null;
            for (int i = 0; i < results.Count; i++)
            {
                // Rows within a column are ordered by ascending y, and both Evaluate and PullState
                // index rows in that order.
                results[i] = results[i].OrderBy(x => x.transform.position.y).ToList();
            }
            results.RemoveAll((x) => { return x == null; });
            return results;
        }

        public void PullState()
        {
            var persos = ExtractColumnsData();
            // The stored layout is replaced, not merged. Rows are copied in the same column and y
            // order that Evaluate reads, so evaluating an unchanged scene right after this passes
            // as long as the scene holds at least one shape.
            columns.Clear();

            for (int i = 0, count = persos.Count; i<count; i++)
            {
                columns.Add(new CategoryColumn());

                for (int j = 0, countRows = persos[i].Count; j < countRows; j++)
                {
                    var d = new CategorySettings();
                    d.SetPersoShapeConfig(persos[i][j].GetConfig() as PersoShapeConfig);
                    columns[i].rows.Add(d);
                }
            }
        }
    }
}
