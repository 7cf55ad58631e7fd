/*
 * Judges a drawn 2D cut across a sprite against a target line and plays the cut animations. The
 * target line passes through a point set by slicePercentage along the object's up axis and runs at
 * sliceAngle degrees plus the object's z rotation. TestSlice measures how far a drawn enter/exit
 * segment misses that line in position and angle, and one overload also test-cuts a temporary copy
 * of the sprite. AnimateGoodSlice and AnimateBadSlice cut the real sprite through SpriteSlicer2D
 * and split one piece again along the target line. They expose up to three pieces through the
 * slice properties until the animation clears them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using TalreLin.Entities;
using System.Linq;
using TalreLin.School.Utilities;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.SliceSystem
{
    public class Sliceable : EntityProperty
    {   
        [Header("Dependencies")]
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private Rigidbody2D rigidBody2D;
        [SerializeField] private PolygonCollider2D polygonCollider2D;
        /// <summary>
        /// Fallback material for the extra piece in AnimateBadSlice when the caller passes none.
        /// </summary>
        [SerializeField] private Material rodRedMaterial;
        [FormerlySerializedAs("rodRedMaterial")]
        [SerializeField] private Material badSliceMaterial;

        /// <summary>
        /// Largest angle error, in degrees, that TestSlice still accepts.
        /// </summary>
        [Header("Parameters")]
        [Range(0, 360)]
        [SerializeField] private float sliceAngleEpsilon = 15f;
        
        /// <summary>
        /// Largest position error TestSlice accepts, as a fraction of the scaled sprite height; 0.1
        /// on a height of 2 lets the cut cross up to 0.2 units from the target point.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField] private float slicePercentageEpsilon = 0.1f;
        
        /// <summary>
        /// Target position along the up axis: 0.5 is the centre, and 0 and 1 lie half the scaled
        /// height below and above it.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField] private float slicePercentage = 0.5f;

        /// <summary>
        /// Target angle in degrees, measured from the object's right axis.
        /// </summary>
        [Range(0, 360)]
        [SerializeField] private float sliceAngle;
        
        /// <summary>
        /// Tint given to the pieces during both animations.
        /// </summary>
        [SerializeField] private Color color =  Color.white;
        
        [SerializeField] private bool interactionEnabled = true;

        /// <summary>
        /// Turns on the OnDrawGizmos drawing of the target line and its tolerance band.
        /// </summary>
        [Header("Debug Parameters")] [SerializeField] private bool debugSlice;

        /// <summary>
        /// Piece of the drawn cut that contains the target origin; set only while an animation
        /// runs.
        /// </summary>
        private Transform overlappingSlice;

        private Transform notOverlappingSlice;

        /// <summary>
        /// Piece split off the overlapping piece by the second cut along the target line; stays
        /// null in AnimateGoodSlice when no feedback material is given.
        /// </summary>
        private Transform fixSlice;

        public SpriteRenderer SpriteRenderer => spriteRenderer;

        public Rigidbody2D RigidBody2D => rigidBody2D;

        public PolygonCollider2D PolygonCollider2D => polygonCollider2D;

        public Transform OverlappingSlice => overlappingSlice;

        public Transform NotOverlappingSlice => notOverlappingSlice;

        public Transform FixSlice => fixSlice;

        public float SlicePercentageEpsilon => slicePercentageEpsilon;

        public float SliceAngleEpsilon => sliceAngleEpsilon;

        public bool InteractionEnabled
        {
            get { return interactionEnabled; }
            set { interactionEnabled = value; }
        }
        
        /// <summary>
        /// Each check only logs, so play continues if a component sits elsewhere; an unassigned
        /// reference throws here instead.
        /// </summary>
        private void Start()
        {
            //Make sure dependencies are OK
            if (spriteRenderer.transform.parent != transform)
            {
                Debug.LogError("The sprite must be child of Sliceable");   
            }

            if (rigidBody2D.transform.parent != transform)
            {
                Debug.LogError("The rigidBody must be child of sliceable");   
            }

            if (polygonCollider2D.transform.parent != transform)
            {
                Debug.LogError("The polygon collider must be child of sliceable");   
            }
        }

        /// <summary>
        /// Stores the tint for later pieces and applies it to the intact sprite at once.
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;
            spriteRenderer.color = color;
        }

        /// <summary>
        /// Unscaled sprite height from its bounds; unlike the slice math, it ignores localScale.
        /// </summary>
        public float GetHeight()
        {
            return spriteRenderer.sprite.bounds.extents.y * 2f;
        }

        public float GetWidth()
        {
            return spriteRenderer.sprite.bounds.extents.x * 2f;
        }

        public void SetSliceAngle(float angle)
        {
            this.sliceAngle = angle;
        }

        public void SetSlicePercentage(float percentage)
        {
            this.slicePercentage = percentage;
        }

        /// <summary>
        /// Geometric test only: both errors are written to the refs even when the result is false,
        /// so callers can show how close the cut came.
        /// </summary>
        public bool TestSlice(Vector3 enterPoint, Vector3 exitPoint, ref float slicePercentageError, ref float sliceAngleError)
        {
            slicePercentageError = GetSlicePercentageError(enterPoint, exitPoint);
            sliceAngleError = GetSliceAngleError(enterPoint, exitPoint);

            return sliceAngleError <= sliceAngleEpsilon && slicePercentageError <= slicePercentageEpsilon;
        }

        /// <summary>
        /// Applies the same tolerances, then also requires a test cut of a sprite copy to yield
        /// exactly two pieces.
        /// </summary>
        public bool TestSlice(Vector3 enterPoint, Vector3 exitPoint)
        {
            var slicePercentageError = GetSlicePercentageError(enterPoint, exitPoint);
            var sliceAngleError = GetSliceAngleError(enterPoint, exitPoint);

            // Tolerances are checked first so the costlier copy-and-cut runs only for cuts that
            // already pass.
            if (sliceAngleError > sliceAngleEpsilon || slicePercentageError > slicePercentageEpsilon)
                return false;
            
            return CountSpriteSlices(enterPoint, exitPoint) == 2;
        }

        /// <summary>
        /// Cuts a clone given the sprite's parent and local transform, so the cut lands in the same
        /// world spot, and returns the first result's piece count, or 0 when nothing was cut.
        /// </summary>
        private int CountSpriteSlices(Vector3 enterPoint, Vector3 exitPoint)
        {
            var slices = new List<SpriteSlicer2DSliceInfo>();
            var slicee = Instantiate(spriteRenderer.gameObject);
	
            slicee.transform.SetParent(spriteRenderer.transform.parent);
            slicee.transform.localPosition = spriteRenderer.transform.localPosition;
            slicee.transform.localRotation = spriteRenderer.transform.localRotation;
            slicee.transform.localScale    = spriteRenderer.transform.localScale;

            SpriteSlicer2D.SliceSprite(enterPoint, exitPoint, slicee, false, ref slices);
            int count = 0;
            if (slices.Count > 0)
            {
                count = slices[0].ChildObjects.Count;
            }

            // Every piece, sliced object and the clone is destroyed; the real sprite is never
            // passed to the slicer here.
            foreach (var sp in slices)
            {
                foreach (var go in sp.ChildObjects)
                {
                    Destroy(go);
                }
                Destroy(sp.SlicedObject);
            }
            
            Destroy(slicee);

            return count;
        }

        /// <summary>
        /// World point on the target line: the centre moved along up by height × (slicePercentage −
        /// 0.5), with height scaled by localScale.x; height 2 and 0.75 put it 0.5 units above the
        /// centre.
        /// </summary>
        public Vector3 GetSliceOrigin()
        {
            var height = spriteRenderer.sprite.bounds.extents.y * 2f * transform.localScale.x;
            var up = (Vector2) transform.up;
            return (Vector2) transform.position + up * height * (slicePercentage - 0.5f);
        }

        /// <summary>
        /// Unit vector of the target line in world space; adding the z rotation makes it turn with
        /// the object, so sliceAngle 0 on an object rotated 90° gives (0, 1).
        /// </summary>
        public Vector3 GetSliceDirection()
        {
            return new Vector2(Mathf.Cos(Mathf.Deg2Rad * (sliceAngle + transform.rotation.eulerAngles.z)),
                               Mathf.Sin(Mathf.Deg2Rad * (sliceAngle + transform.rotation.eulerAngles.z)));
        }

        /// <summary>
        /// Intersects the drawn segment with the centre line spanning the full scaled height along
        /// up, then divides the crossing's distance from the target point by height; height 2,
        /// target 0.5 and a crossing 0.3 above the centre give 0.15.
        /// </summary>
        public float GetSlicePercentageError(Vector3 enterPoint, Vector3 exitPoint)
        {
            var height = spriteRenderer.sprite.bounds.extents.y * 2f * transform.localScale.x;
            var up = (Vector2) transform.up;
            var pos = (Vector2)transform.position;
            up.Normalize();
            var target = pos + up * height * (0.5f);
            var source = pos - up * height * (0.5f);
            
            var intersection = default(Vector2);
            GeometryUtil.IntersectSegmentSegment(ref intersection, target, source,
                enterPoint, exitPoint);
            pos += up * height * (slicePercentage - 0.5f);
            return Vector2.Distance(intersection, pos) / height;
        }

        /// <summary>
        /// Vector2.Angle is unsigned, so cutAngle is 0 to 180; with sliceAngle 30, a cut at 150°
        /// gives min(120, 0) = 0.
        /// </summary>
        public float GetSliceAngleError(Vector3 enterPoint, Vector3 exitPoint)
        {
            var cutDirection = enterPoint - exitPoint;
            float cutAngle = Vector2.Angle(transform.right, cutDirection);

            // The second term mirrors the angle about 90 so a cut drawn in the opposite direction
            // matches the same target angle.
            return Mathf.Min(
                Mathf.Abs((cutAngle)      - sliceAngle),
                Mathf.Abs((180 - cutAngle) - sliceAngle));

        }

        /// <summary>
        /// Pairs a piece's transform with the local y of its renderer bounds centre in this
        /// object's space, taken once at construction.
        /// </summary>
        private struct SliceObject
        {
            public float localY;
            public Transform transform;

            public SliceObject(Sliceable sliceable, Transform t)
            {
                transform = t;
                localY = sliceable.transform.InverseTransformPoint(t.GetComponent<Renderer>().bounds.center).y;
            }
        }
        
        /// <summary>
        /// Splits the sprite along the drawn cut, pulls the pieces apart, optionally scales and
        /// shakes them, hands them to physics, explodes them and destroys this object. In fractions
        /// of duration, the moves run 0–0.75, scale and shake 0.2–0.95, and release comes at 1.0,
        /// with piece cleanup 4 seconds later.
        /// </summary>
        public IEnumerator AnimateGoodSlice(Vector3 enterPosition, Vector3 exitPosition, float duration, Material rodFeedbackMaterial = null, 
            float explosionForce = 50f, float beforeExplosionScale = 0f, float shakeMagnitude = 0.1f)
        {
            var origSlices = new List<SpriteSlicer2DSliceInfo>();
            SpriteSlicer2D.SliceSprite(enterPosition, exitPosition, spriteRenderer.gameObject, false, ref origSlices );

            var direction = Vector3.Normalize(exitPosition - enterPosition);
            // Half a unit along the drawn cut from its enter point; used below to pick which
            // second-cut piece becomes fixSlice.
            var projPoint = enterPosition + direction * 0.5f;

            // Any result other than two pieces skips the animation and goes straight to destroying
            // this object.
            if (origSlices.Count > 0 && origSlices[0].ChildObjects.Count == 2)
            {
                var slicePoint = GetSliceOrigin();
                var sliceDirection = Vector3.Normalize(GetSliceDirection());
                var targetSlice = slicePoint - sliceDirection * 1000;
                var sourceSlice = slicePoint + sliceDirection * 1000;
                var slice1 = origSlices[0].ChildObjects[0].transform;
                var slice2 = origSlices[0].ChildObjects[1].transform;

                // The piece holding the target origin is the one cut again along the target line.
                var overlappingSlice = slice1.GetComponent<PolygonCollider2D>().OverlapPoint(slicePoint)
                    ? slice1
                    : slice2;
                var notOverlappingSlice = overlappingSlice == slice2 ? slice1 : slice2;
                Transform fixSlice = null;

                origSlices.Clear();
                // Without a feedback material no second cut is made, origSlices stays empty,
                // fixSlice stays null, and only two pieces animate.
                if (rodFeedbackMaterial != null)
                {
                    SpriteSlicer2D.SliceSprite(targetSlice, sourceSlice, overlappingSlice.gameObject, true,
                        ref origSlices);
                }

                if (origSlices.Count > 0 && origSlices[0].ChildObjects.Count == 2)
                {
                    overlappingSlice = origSlices[0].ChildObjects[0].transform;
                    fixSlice = origSlices[0].ChildObjects[1].transform;
                }

                // Moves half a unit from projPoint toward the target origin; if fixSlice does not
                // contain that point, the two second-cut pieces swap roles.
                var projPoint2 = projPoint + Vector3.Normalize(slicePoint - projPoint) * 0.5f;
                //check which part of the second slice overlaps with the line
                if (fixSlice && !fixSlice.GetComponent<PolygonCollider2D>().OverlapPoint(projPoint2))
                {
                    var tmp = fixSlice;
                    fixSlice = overlappingSlice;
                    overlappingSlice = tmp;
                }
                var originalOverappingPoint          = overlappingSlice.position;
                var originalFixPoint                 = fixSlice ? fixSlice.position : Vector3.zero;
                var originalNotOverlappingPoint      = notOverlappingSlice.position;
               
                // Overlapping and fix pieces head half a unit back along the drawn cut, the other
                // piece half a unit forward, pulling the halves apart.
                var intersectionOverlappingPoint     = originalOverappingPoint     - direction * 0.5f;
                var intersectionFixPoint             = originalFixPoint            - direction * 0.5f;
                var intersectionNotOverlappingPoint1 = originalNotOverlappingPoint + direction * 0.5f;
                
                // Exposed through the slice properties while the pieces animate, and cleared again
                // before the explosion.
                this.overlappingSlice    = overlappingSlice;
                this.notOverlappingSlice = notOverlappingSlice;
                this.fixSlice            = fixSlice;

                if (rodFeedbackMaterial != null && fixSlice)
                {
                    // Only the fix piece gets the feedback material; the other two keep theirs and
                    // take the stored tint.
                    fixSlice.GetComponent<MeshRenderer>().material = rodFeedbackMaterial;
                }

                overlappingSlice.GetComponent<Renderer>().material.color = color;
                notOverlappingSlice.GetComponent<Renderer>().material.color = color;

                StartCoroutine(Utilities.AnimationUtils.Move(overlappingSlice, originalOverappingPoint, intersectionOverlappingPoint, duration * .75f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                StartCoroutine(Utilities.AnimationUtils.Move(notOverlappingSlice, originalNotOverlappingPoint, intersectionNotOverlappingPoint1, duration * .75f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                if(fixSlice)
                    StartCoroutine(Utilities.AnimationUtils.Move(fixSlice, originalFixPoint, intersectionFixPoint, duration * .75f,
                        Ease.CubicOut, Ease.CubicOut, true));
                
                // Scaling and shaking start 20% in, overlapping the end of the moves.
                yield return new WaitForSeconds(duration * .20f);
                
                // With the default beforeExplosionScale of 0, the pieces are neither scaled nor
                // shaken.
                if (beforeExplosionScale > 0f)
                {
                    StartCoroutine(Utilities.AnimationUtils.Scale(overlappingSlice,
                        overlappingSlice.transform.localScale.x,
                        beforeExplosionScale, duration * .75f, Ease.Linear, Ease.Linear, Ease.Linear));
                    StartCoroutine(Utilities.AnimationUtils.Scale(notOverlappingSlice,
                        notOverlappingSlice.transform.localScale.x,
                        beforeExplosionScale, duration * .75f, Ease.Linear, Ease.Linear, Ease.Linear));
                    if(fixSlice)
                        StartCoroutine(Utilities.AnimationUtils.Scale(fixSlice,
                            fixSlice.transform.localScale.x,
                            beforeExplosionScale, duration * .75f, Ease.Linear, Ease.Linear, Ease.Linear));
                    StartCoroutine(Utilities.AnimationUtils.Shake(overlappingSlice, duration * .75f,
                        shakeMagnitude, false, true));
                    StartCoroutine(Utilities.AnimationUtils.Shake(notOverlappingSlice, duration * .75f,
                        shakeMagnitude, false, true));
                    if(fixSlice)
                        StartCoroutine(Utilities.AnimationUtils.Shake(fixSlice, duration * .75f,
                            shakeMagnitude, false, true));
                }
                
                // The 0.2 and 0.8 waits add up to the full duration before release.
                yield return new WaitForSeconds(duration * .80f);

                // Dynamic bodies hand the pieces over to physics before they are exploded.
                overlappingSlice.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                notOverlappingSlice.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                if(fixSlice)
                    fixSlice.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                this.overlappingSlice    = null;
                this.notOverlappingSlice = null;
                this.fixSlice            = null;
                
                SpriteSlicer2D.ExplodeSprite(overlappingSlice.gameObject, 3, explosionForce);
                SpriteSlicer2D.ExplodeSprite(notOverlappingSlice.gameObject, 3, explosionForce);
                if(fixSlice)
                    SpriteSlicer2D.ExplodeSprite(fixSlice.gameObject, 3, explosionForce);

                // Four seconds later every SlicedSprite child, inactive ones included, is
                // destroyed.
                yield return new WaitForSeconds(4);

                GetComponentsInChildren<SlicedSprite>(true)
                    .ToList()
                    .ForEach(s => Destroy(s.gameObject));
                
                overlappingSlice = null;
                notOverlappingSlice = null;
                fixSlice = null;
            }
            // Reached from both branches, so this object is destroyed whenever the coroutine runs
            // to its end.
            Destroy(gameObject);
        }

        /// <summary>
        /// Splits the sprite along the drawn cut and again along the target line, and marks the fix
        /// piece with the error material. It then pulls the pieces apart, shakes one, moves them
        /// back and removes them, leaving this object alive. In fractions of duration, the moves
        /// apart run 0–0.75, the shake 0.5–0.75 and the moves back 0.75–1.0.
        /// </summary>
        public IEnumerator AnimateBadSlice(Vector3 enterPosition, Vector3 exitPosition, float duration, Material rodErrorMaterial = null)
        {
            // Falls back to the serialized rodRedMaterial when no material is passed.
            rodErrorMaterial = rodErrorMaterial == null ? rodRedMaterial : rodErrorMaterial;
            var origSlices = new List<SpriteSlicer2DSliceInfo>();
            SpriteSlicer2D.SliceSprite(enterPosition, exitPosition, spriteRenderer.gameObject, false, ref origSlices );

            var direction = Vector3.Normalize(exitPosition - enterPosition);
            var projPoint = enterPosition + direction * 0.5f;
            
            if (origSlices.Count > 0 && origSlices[0].ChildObjects.Count == 2)
            {
                var slicePoint = GetSliceOrigin();
                var sliceDirection = Vector3.Normalize(GetSliceDirection());
                var targetSlice = slicePoint - sliceDirection * 1000;
                var sourceSlice = slicePoint + sliceDirection * 1000;
                var slice1 = origSlices[0].ChildObjects[0].transform;
                var slice2 = origSlices[0].ChildObjects[1].transform;

                var overlappingSlice = slice1.GetComponent<PolygonCollider2D>().OverlapPoint(slicePoint)
                    ? slice1
                    : slice2;
                var notOverlappingSlice = overlappingSlice == slice2 ? slice1 : slice2;

                origSlices.Clear();
                // Unlike the good-slice path, this second cut always runs, and the next lines
                // expect it to yield two pieces.
                SpriteSlicer2D.SliceSprite(targetSlice, sourceSlice, overlappingSlice.gameObject, true, ref origSlices);
                overlappingSlice = origSlices[0].ChildObjects[0].transform;
                var fixSlice      = origSlices[0].ChildObjects[1].transform;

                var projPoint2 = projPoint + Vector3.Normalize(slicePoint - projPoint) * 0.5f;
                //check which part of the second slice overlaps with the line
                if (!fixSlice.GetComponent<PolygonCollider2D>().OverlapPoint(projPoint2))
                {
                    var tmp = fixSlice;
                    fixSlice = overlappingSlice;
                    overlappingSlice = tmp;
                }
                var originalOverappingPoint          = overlappingSlice.position;
                var originalFixPoint                 = fixSlice.position;
                var originalNotOverlappingPoint      = notOverlappingSlice.position;
               
                var intersectionOverlappingPoint     = originalOverappingPoint     - direction * 0.5f;
                var intersectionFixPoint             = originalFixPoint            - direction * 0.5f;
                var intersectionNotOverlappingPoint1 = originalNotOverlappingPoint + direction * 0.5f;
                
                // After the fallback above, the else branch runs only when rodRedMaterial is also
                // unassigned.
                if (rodErrorMaterial != null)
                {
                    fixSlice.GetComponent<Renderer>().material = rodErrorMaterial;
                }
                else
                {
                    fixSlice.GetComponent<Renderer>().material.color = color;
                }
                overlappingSlice.GetComponent<Renderer>().material.color = color;
                notOverlappingSlice.GetComponent<Renderer>().material.color = color;
                
                this.overlappingSlice    = overlappingSlice;
                this.notOverlappingSlice = notOverlappingSlice;
                this.fixSlice            = fixSlice;

                StartCoroutine(Utilities.AnimationUtils.Move(overlappingSlice, originalOverappingPoint, intersectionOverlappingPoint, duration * .75f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                StartCoroutine(Utilities.AnimationUtils.Move(notOverlappingSlice, originalNotOverlappingPoint, intersectionNotOverlappingPoint1, duration * .75f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                StartCoroutine(Utilities.AnimationUtils.Move(fixSlice, originalFixPoint, intersectionFixPoint, duration * .75f,
                    Ease.CubicOut, Ease.CubicOut, true));

                // The shake runs during the final third of the outward move.
                yield return new WaitForSeconds(duration * .5f);
                
                StartCoroutine(Utilities.AnimationUtils.Shake(notOverlappingSlice, duration * .25f,
                    0.05f, false, true));
                
                yield return new WaitForSeconds(duration * .25f);

                // Each piece returns from its offset point to its start over the last quarter.
                StartCoroutine(Utilities.AnimationUtils.Move(overlappingSlice, intersectionOverlappingPoint, originalOverappingPoint , duration * .25f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                StartCoroutine(Utilities.AnimationUtils.Move(notOverlappingSlice, intersectionNotOverlappingPoint1, originalNotOverlappingPoint, duration * .25f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                StartCoroutine(Utilities.AnimationUtils.Move(fixSlice, intersectionFixPoint, originalFixPoint, duration * .25f,
                    Ease.CubicOut, Ease.CubicOut, true));
                
                yield return new WaitForSeconds(duration * .25f);
                
                // Cleared so the properties stop pointing at pieces that are about to be
                // destroyed.
                this.overlappingSlice    = null;
                this.notOverlappingSlice = null;
                this.fixSlice            = null;
                
                GetComponentsInChildren<SlicedSprite>(true)
                    .ToList()
                    .ForEach(s => Destroy(s.gameObject));
                
                overlappingSlice = null;
                notOverlappingSlice = null;
                fixSlice = null;
            }
            else
            {
                // When the drawn cut gives other than two pieces, only the child objects it
                // produced are destroyed.
                foreach (var sp in origSlices)
                {
                    foreach (var go in sp.ChildObjects)
                    {
                        Destroy(go);
                    }
                }
            }
            // Runs after either branch, so the original sprite object ends up active.
            spriteRenderer.gameObject.SetActive(true);
        }
        
        /// <summary>
        /// Debug drawing when debugSlice is set: red for the target line through the slice origin,
        /// blue for the two tolerance lines at ±slicePercentageEpsilon.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (debugSlice)
            {
                Gizmos.color = Color.red;
                var sliceDirection = (Vector2) GetSliceDirection();
                Vector2 perpendicularDirection = new Vector2(-sliceDirection.y, sliceDirection.x);
                var height =
                    spriteRenderer.sprite.bounds.extents.y * 2f * transform.localScale.x;
                // Width is scaled by localScale.y while height uses localScale.x; each line spans
                // twice the width, centred on its point.
                var width = 
                    spriteRenderer.sprite.bounds.extents.x * 2f * transform.localScale.y;
                var up = (Vector2) transform.up;
                var pos = (Vector2) transform.position;
                up.Normalize();
                var target = pos + up * height * (slicePercentage - 0.5f);
                var source = target - sliceDirection * width;
                var destination = target + sliceDirection * width;
                Gizmos.DrawLine(new Vector3(source.x, source.y, 0), new Vector3(destination.x, destination.y, 0));
                
                Gizmos.color = Color.blue;
                // The blue offsets run along the perpendicular of the slice direction, not along
                // up, so they share the red line's offset axis only when sliceAngle is 0.
                var target2 = (Vector2) transform.position + perpendicularDirection * height * (slicePercentage + slicePercentageEpsilon - 0.5f);
                source = target2 - sliceDirection * width;
                destination = target2 + sliceDirection * width;
                Gizmos.DrawLine(new Vector3(source.x, source.y, 0), new Vector3(destination.x, destination.y, 0));
                
                var target3 = (Vector2) transform.position + perpendicularDirection * height * (slicePercentage - slicePercentageEpsilon - 0.5f);
                source = target3 - sliceDirection * width;
                destination = target3 + sliceDirection * width;
                Gizmos.DrawLine(new Vector3(source.x, source.y, 0), new Vector3(destination.x, destination.y, 0));
            }
        }
    }
}
