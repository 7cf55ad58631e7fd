/*
 * Serializable list of number-line points that makes up one strategy, plus a mode and an optional
 * pair of target points. List order matters: the first point is the start and the last point is
 * where the next jump begins. Adding skips duplicates, and removing or clearing spares locked
 * points. Removing the start while targets are set also drops the targets and returns to Jump
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.NumberLine.Strategy {
    
    // We need a data class that is serializable
    [Serializable]
    public class StrategyData : IEquatable<StrategyData> {
        public StrategyMode mode;

        /// <summary>
        /// Returns the live list, so changes made through it change this strategy.
        /// </summary>
        public List<NumberLinePoint> Points => numberLinePoints;
        
        public NumberLinePoint TargetStartPoint {
            get {
                if (!HasTargetPoints()) {
                    return null;
                }
                else {
                    return Points[0];
                }
            }
        }

        /// <summary>
        /// Returns whichever target differs from the first list point. Example: targets {A, B} with
        /// Points[0] = A gives B; if Points[0] is C, neither matches and A is returned.
        /// </summary>
        public NumberLinePoint TargetEndPoint {
            get {
                if (!HasTargetPoints()) {
                    return null;
                }
                else {
                    return TargetModePoints.Where(t => t != Points[0]).FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Two slots; targets count as set only while both are non-null.
        /// </summary>
        public NumberLinePoint[] TargetModePoints { get; private set; } = new NumberLinePoint[2];
        
        // Datas
        // As we can't serialize a IList we have to create a new class if we want to make it work
        [UnityEngine.SerializeField] private List<NumberLinePoint> numberLinePoints = new List<NumberLinePoint>();
        
        public StrategyData() {
        }

        /// <summary>
        /// Takes the source's point entries only; mode and target points keep their defaults.
        /// </summary>
        public StrategyData(StrategyData _source) {
            numberLinePoints.AddRange(_source.numberLinePoints);
        }

        public StrategyData(List<NumberLinePoint> _points) {
            numberLinePoints.AddRange(_points);
        }

        public void SetTargetPoints(NumberLinePoint point0, NumberLinePoint point1) {
            // Both slots are cleared first, so a rejected pair (null start or two equal points)
            // leaves no targets.
            TargetModePoints[0] = TargetModePoints[1] = null;
            if (point0 == null || point0.Equals(point1)) {
                return;
            }

            TargetModePoints[0] = point0;
            TargetModePoints[1] = point1;
        }

        /// <summary>
        /// If startPoint is already listed it moves to the front; otherwise it replaces the current
        /// first point. Example: [A, B, C] with C gives [C, A, B], and with D gives [D, B, C].
        /// First() throws on an empty list.
        /// </summary>
        public void SetStartPoint(NumberLinePoint startPoint) {
            NumberLinePoint firstPoint = numberLinePoints.First();
            if (firstPoint == startPoint) {
                return;
            }
            
            if (!numberLinePoints.Remove(startPoint)) {
                numberLinePoints.Remove(firstPoint);
            }
            numberLinePoints.Insert(0, startPoint);

        }

        // NumberLinePoint methods
        public bool ContainsPoints(NumberLinePoint _point) => numberLinePoints.Contains(_point);

        public bool AddPoint(NumberLinePoint _point) {
            if (numberLinePoints.Contains(_point)) {
                return false;
            }
            numberLinePoints.Add(_point);
            return true;
        }

        /// <summary>
        /// Only points belonging to this strategy can be locked or unlocked.
        /// </summary>
        public bool LockPoint(NumberLinePoint _point, bool _lock) {
            if (!numberLinePoints.Contains(_point)) {
                return false;
            }

            _point.isLocked = _lock;
            
            return true;
        }

        /// <summary>
        /// Fails for points that are unknown or locked.
        /// </summary>
        public bool RemovePoint(NumberLinePoint _point) {
            if (!numberLinePoints.Contains(_point)) {
                return false;
            }

            if (_point.isLocked) {
                return false;
            }

            if (_point == TargetStartPoint) {
                SetTargetPoints(null, null);
                mode = StrategyMode.Jump;
            }
            
            numberLinePoints.Remove(_point);
            return true;
        }

        public void ClearPoints() {
            // Iterates over a copy because removing from the list being enumerated would throw.
            foreach (var p in numberLinePoints.ToList()) {
                if (!p.isLocked) {
                    numberLinePoints.Remove(p);
                }
            }
            // Targets are kept while any locked point remains.
            if (numberLinePoints.Count == 0) {
                SetTargetPoints(null, null);
            }
        }
        
        /// <summary>
        /// Compares only the points, position by position; mode and targets are ignored.
        /// </summary>
        public bool Equals(StrategyData other) {
            bool equal = false;

            if (numberLinePoints.Count == other.numberLinePoints.Count) {
                equal = true;
                
                for (int i = 0; i < other.numberLinePoints.Count; i++) {
                    if (!numberLinePoints[i].Equals(other.numberLinePoints[i])) {
                        equal = false;
                        break;
                    }
                }
            }
            
            return equal;
        }

        /// <summary>
        /// True only when both target slots are filled.
        /// </summary>
        public bool HasTargetPoints() => !TargetModePoints.Contains(null);

        public bool TargetEndBiggerThanStart() {
            if (!HasTargetPoints()) {
                return false;
            }
            // The comparison is against Points[0], the start.
            return TargetEndPoint.DecimalValue > Points[0].DecimalValue;
        }
    }
}
