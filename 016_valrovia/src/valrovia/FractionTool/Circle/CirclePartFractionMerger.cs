/*
 * When merging is enabled and another fraction part that also has a merger enters this part's
 * trigger, adds the other part's fraction to this one and destroys the other part. Different
 * denominators are first brought to a common one. The sum is applied only if it does not exceed
 * one whole, and this part's slice and rotation are then redrawn to cover both sectors. Once this
 * part's fraction is whole, merging stops and a new CircleFractionable replaces the part. It is
 * built through the injected container with the part's sprite, diameter and denominator,
 * configured when a config is set, and announced through onCircleSpawned, after which this part is
 * destroyed.
 */
using UnityEngine;
using System.Linq;
using System;

namespace VALROVIA.FractionTool.Circle
{
    public class CirclePartFractionMerger : MonoBehaviour
    {
        [SerializeField] private CirclePartFraction circlePartFraction;

        /// <summary>
        /// OnTriggerEnter2D checks this flag, and it must also be set for MergeParts to act.
        /// </summary>
        public bool mergeEnabled;

        public event Action<CircleFractionable> onCircleSpawned;

        [SerializeField] private CircleFractionable circlePrefab;
        public CircleFractionConfig circleConfig;

        private void MergeParts(CirclePartFraction _circlePart)
        {
            // Nothing merges unless the other part also has a merger.
            CirclePartFractionMerger merger = _circlePart.GetComponent<CirclePartFractionMerger>();
            CirclePart partToRemove = _circlePart.CirclePart;
            CirclePart partToEat = circlePartFraction.CirclePart;
            bool resizeNeeded = false;
            if (merger != null && mergeEnabled)
            {
                // This part's rotation, normalised to 0–360, used to choose between the two
                // candidate rotations below.
                float idealAngle = partToEat.RotateAngle % 360;
                if (idealAngle < 0) idealAngle += 360;

                int currentDenominator = circlePartFraction.Denominator;
                int currentNumerator = circlePartFraction.Numerator;
                int remove_currentDenominator = _circlePart.Denominator;
                int remove_currentNumerator = _circlePart.Numerator;

                if (currentDenominator != remove_currentDenominator)
                {
                    //Needs to resize
                    resizeNeeded = true;
                    // Cross-multiplies to a common denominator and then divides by the GCD of all
                    // four numbers. For example, 1/2 and 1/4 become 4/8 and 2/8, then 2/4 and 1/4.
                    // For 1/2 and 1/3 the result is 3/6 and 2/6.
                    currentDenominator = circlePartFraction.Denominator * _circlePart.Denominator;
                    currentNumerator = circlePartFraction.Numerator * _circlePart.Denominator;

                    remove_currentDenominator = currentDenominator;
                    remove_currentNumerator = _circlePart.Numerator * circlePartFraction.Denominator;
                    //Simplification
                    int tmpPGCD = PGCD(new int[]
                    {
                        currentDenominator,
                        currentNumerator,
                        remove_currentDenominator,
                        remove_currentNumerator
                    });
                    currentDenominator /= tmpPGCD;
                    currentNumerator /= tmpPGCD;
                    remove_currentDenominator /= tmpPGCD;
                    remove_currentNumerator /= tmpPGCD;
                }

                // There are two candidate rotations. remove_angle advances this part's rotation by
                // the other part's share, and angle advances the other part's rotation by this
                // part's share.
                float remove_angle = partToEat.RotateAngle + ((360.0f / currentDenominator) *
                                                              (remove_currentNumerator));

                float angle = (partToRemove.RotateAngle + ((360.0f / remove_currentDenominator) *
                                                           (currentNumerator))) % 360.0f;

                if (remove_angle < 0)
                    remove_angle += 360;

                if (angle < 0)
                    angle += 360;

                // A sum larger than one whole, such as 3/4 + 2/4, leaves both parts untouched, but
                // the whole check below still runs.
                if ((currentNumerator + remove_currentNumerator) <= currentDenominator) // if result is valid
                {
                    currentNumerator += remove_currentNumerator;
                    // The slice is set from the summed fraction; for example, 3/4 gives 270.
                    float _sliceAngle = 360.0f / currentDenominator * currentNumerator;

                    partToEat.SetSliceAngle(_sliceAngle);
                    // If the other part's candidate lands within 0.15° of this part's current
                    // rotation, that candidate is used; otherwise this part is advanced by the
                    // other part's share.
                    if (Mathf.Abs(idealAngle - angle) <= 0.150f)
                    {
                        partToEat.SetRotateAngle(angle);
                    }
                    else
                    {
                        partToEat.SetRotateAngle(remove_angle);
                    }

                    if (resizeNeeded)
                    {
                        // simplification
                        int pgcd = PGCD(currentNumerator, currentDenominator);

                        if (currentNumerator != currentDenominator)
                        {
                            currentNumerator /= pgcd;
                            currentDenominator /= pgcd;
                        }
                    }

                    // The slice was already set above, so the circle is not refreshed again, but
                    // the fraction event still fires.
                    circlePartFraction.SetFractionAndCircle(currentNumerator, currentDenominator, false);

                    Destroy(_circlePart.gameObject);
                }

                // Checked after every merge attempt, so it also fires for a part that is already
                // whole. The non-zero denominator excludes an unset fraction.
                if (circlePartFraction.Numerator == circlePartFraction.Denominator &&
                    circlePartFraction.Denominator != 0)
                {
                    // Merging is turned off first, so no trigger merges into this part before it
                    // is destroyed.
                    mergeEnabled = false;
                    CircleFractionable t_newCircleFractionable =
                        factory.InstantiatePrefab(circlePrefab.gameObject).GetComponent<CircleFractionable>();
                    t_newCircleFractionable.transform.SetParent(partToEat.transform.parent);
                    t_newCircleFractionable.transform.position = partToEat.transform.position;
                    t_newCircleFractionable.SetSprite(partToEat.CircleSprite);
                    t_newCircleFractionable.SetDiameter(partToEat.Diameter);
                    // The new circle is given fraction 0 over the merged denominator.
                    t_newCircleFractionable.SetFraction(0, circlePartFraction.Denominator, true);

                    CircleFractionConfigurator t_circleConfigurator =
                        t_newCircleFractionable.gameObject.GetComponentRecu<CircleFractionConfigurator>();
                    // Configuration is applied only when both a configurator is found and a config
                    // asset is assigned.
                    if (t_circleConfigurator != null && circleConfig != null)
                    {
                        t_circleConfigurator.circleConfig = circleConfig;
                        t_circleConfigurator.ConfigureCircle();
                    }

                    if (onCircleSpawned != null)
                        onCircleSpawned.Invoke(t_newCircleFractionable);

                    Destroy(partToEat.gameObject);
                }
            }
        }

        /// <summary>
        /// Euclid's algorithm. For example, (8,6) goes to (6,2), then (2,0), and returns 2. When b
        /// is 0 or less, a is returned unchanged.
        /// </summary>
        private int PGCD(int a, int b)
        {
            while (b > 0)
            {
                int c = a % b;
                a = b;
                b = c;
            }

            return a;
        }

        private int PGCD(int[] args)
        {
            // Folds pairwise from left to right: gcd(gcd(gcd(a,b),c),d).
            return args.Aggregate((gcd, arg) => PGCD(gcd, arg));
        }

        void OnTriggerEnter2D(Collider2D _other)
        {
            if (mergeEnabled)
            {
                CirclePartFraction circlePart = _other.gameObject.GetComponent<CirclePartFraction>();
                if (circlePart != null)
                {
                    MergeParts(circlePart);
                }
            }
        }

        /// <summary>
        /// The container is used to instantiate the whole circle, so the circle's own injected
        /// fields are filled.
        /// </summary>
        [Zenject.Inject] private Zenject.DiContainer factory;
    }
}
