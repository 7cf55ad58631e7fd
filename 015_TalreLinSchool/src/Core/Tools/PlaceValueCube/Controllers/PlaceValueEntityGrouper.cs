/*
 * Builds groups of same-place cubes while one cube is dragged. The dragged cube becomes the
 * group's first member, and on each drag step nearby free cubes of its place join it and are
 * animated into a layout around it until the group's fixed capacity is reached. OnBeginDrag
 * creates the group and adds it to dragging, OnDrag finds it by its first member to gather
 * candidates, and OnEndDrag releases every member and drops the group. Listeners under this object
 * that implement the nested group interfaces are told when a group drag starts, moves, fills up
 * and ends. Membership is recorded both in the group's array and in each cube's group field, which
 * ContainsEntity checks.
 */
using TalreLin.School.Core.Tools.EntitySystem;
using TalreLin.School.Core.Tools.EntitySystem.Spawner;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
    /// <summary>
    /// Only the first count slots of members are filled, and members[0] is the cube that drives the
    /// group. While dragging is true, OnDrag's candidate filter keeps the group's members from
    /// joining another group.
    /// </summary>
    [Serializable]
    public class PlaceValueEntityGroup
    {
        internal bool dragging;
        internal int place;
        internal int count;
        internal Entity.PlaceValueCube[] members;
        internal int max = int.MaxValue;

        /// <summary>
        /// Yields only the filled slots and ignores the empty tail of the fixed-size array.
        /// </summary>
        public IEnumerable<Entity.PlaceValueCube> Members()
        {
            for (int i = 0; i < count; i++)
            {
                yield return members[i];
            }
        }

        /// <summary>
        /// Creates an empty group with room for size cubes. The caller fills slot 0 and raises
        /// count.
        /// </summary>
        public PlaceValueEntityGroup(int size, int place)
        {
            this.members = new Entity.PlaceValueCube[size];
            this.place = place;
        }

        /// <summary>
        /// place is taken from each cube in turn, so it ends as the last cube's place. An empty
        /// sequence leaves place at 0 and the array at length zero. The sequence is enumerated
        /// twice, once by Count and once by the loop, so it must yield the same cubes both times.
        /// </summary>
        public PlaceValueEntityGroup(IEnumerable<Entity.PlaceValueCube> entities)
        {
            int idx = 0;
            count = entities.Count();
            this.members = new Entity.PlaceValueCube[count];
            foreach (Entity.PlaceValueCube cube in entities)
            {
                this.place = cube.Place;
                this.members[idx] = cube;
                cube.group = this;
                idx++;
            }
        }

        /// <summary>
        /// place stays at 0 here, whatever the cube's own place is.
        /// </summary>
        public PlaceValueEntityGroup(Entity.PlaceValueCube entity)
        {
            count = 1;
            this.members = new Entity.PlaceValueCube[count];
            this.members[0] = entity;
            entity.group = this;
        }

        /// <summary>
        /// Reads the cube's back-reference instead of scanning members, so the result becomes false
        /// once that field is cleared, as OnEndDrag and OnEntityRemoved do.
        /// </summary>
        public bool ContainsEntity(Entity.PlaceValueCube entity)
        {
            return entity.group == this;
        }
    }

    public class PlaceValueEntityGrouper : MonoBehaviour,
        PlaceValueEntityEventSystem.IBeginDragHandler,
        PlaceValueEntityEventSystem.IDragHandler,
        PlaceValueEntityEventSystem.IEndDragHandler,
        IEntityHandler<Entity.PlaceValueCube>, IEntityRemovalHandler<Entity.PlaceValueCube>, IEntityAdditionHandler<Entity.PlaceValueCube>,
        IInteractionController
    {
        [SerializeField] private int placeIncrement = 1;
        [SerializeField] private int placeMax = 3;
        [SerializeField] private int hitDistanceMultiplier = 3;
        [SerializeField] private float smoothTime = 0.02f;
        [SerializeField] private List<PlaceValueEntityGroup> dragging = new List<PlaceValueEntityGroup>();
        [SerializeField] private List<PlaceValueEntityGroup> debug = new List<PlaceValueEntityGroup>();

        [Inject] private PlaceValueEntityManager.Settings cubeSettings;
        [SerializeField] private PlaceValueEntityManager entityManager;
        [SerializeField] private PlaceValueEntitySpawner spawner;
        [SerializeField] private bool bringCubeToFrontOnDragStart;
        private readonly Stack<PlaceValueEntityGroup> stack = new Stack<PlaceValueEntityGroup>();

        public interface IGroupHandler { }
        public interface IBeginGroupDragHandler : IGroupHandler{ void OnBeginDragHandler(PlaceValueEntityGroup group, PointerEventData data); }
        public interface IDragGroupHandler : IGroupHandler { void OnDragGroupHandler(PlaceValueEntityGroup group, PointerEventData data); }
        public interface IEndGroupDragHandler : IGroupHandler { void OnEndGroupDragHandler(PlaceValueEntityGroup group, PointerEventData data); }
        public interface IGroupCompleteHandler : IGroupHandler { void OnGroupCompleteHandler(PlaceValueEntityGroup group); }

        private IEnumerable<IBeginGroupDragHandler> beginGroupDragHandlers;
        private IEnumerable<IDragGroupHandler> groupDragHandlers;
        private IEnumerable<IEndGroupDragHandler> endGroupDragHandlers;
        private IEnumerable<IGroupCompleteHandler> groupCompleteHandlers;

        public event InteractionEvent OnInteractionStart;
        public event InteractionEvent OnInteractionEnd;

        public int PlaceIncrement { get { return placeIncrement; } set { placeIncrement = value; } }
        public int PlaceMax { get { return placeMax; } set { placeMax = value; } }
        public IEnumerable<PlaceValueEntityGroup> DraggingGroups { get { return dragging; } }

        /// <summary>
        /// The sequences are lazy OfType filters over one array fetched here, so the set of
        /// listeners is fixed after Start. A drag callback arriving before Start would iterate null
        /// sequences and throw.
        /// </summary>
        private void Start()
        {
            var srcs = GetComponentsInChildren<IGroupHandler>();
            beginGroupDragHandlers = srcs.OfType<IBeginGroupDragHandler>();
            groupDragHandlers = srcs.OfType<IDragGroupHandler>();
            endGroupDragHandlers = srcs.OfType<IEndGroupDragHandler>();
            groupCompleteHandlers = srcs.OfType<IGroupCompleteHandler>();
        }

        public void OnBeginDrag(Entity.PlaceValueCube entity, PointerEventData data)
        {
            // Raised before the checks below, so it fires even when the grouper is disabled or the
            // cube already belongs to a dragging group.
            OnInteractionStart?.Invoke(this);

            if (!enabled || entity.group?.dragging == true) { return; }
            entity.animation.StopTarget();
            // Capacity is PlaceValueUtility.GetPow10(placeIncrement). The dragged cube takes slot
            // 0 as the master, and any earlier group reference on it is overwritten.
            var group = new PlaceValueEntityGroup(PlaceValueUtility.GetPow10(placeIncrement), entity.Place);
            group.members[0] = entity;
            group.count++;
            group.dragging = true;
            entity.group = group;

            // Reposition on Z axis!
            if (bringCubeToFrontOnDragStart)
            {
                // Moves the cube by its distance to the spawner's current depth. RefreshSpawnZ
                // then steps that depth by the cube's size, so the next cube brought forward or
                // spawned gets a different Z.
                Vector3 position = entity.transform.position;
                entity.TransformPerspective.TranslateZ(spawner.Z - position.z);
                spawner.RefreshSpawnZ(entity);
            }

            // Add to collection
            dragging.Add(group);
            stack.Push(group);

            foreach (IBeginGroupDragHandler handler in beginGroupDragHandlers) { handler.OnBeginDragHandler(group, data); }
        }

        public void OnDrag(Entity.PlaceValueCube entity, PointerEventData data)
        {
            foreach (var group in dragging)
            {
                // Only the group whose master is this cube is grown. Drag events from any other
                // cube change nothing here.
                if (group.members[0] == entity)
                {
                    if (group.count < group.members.Length)
                    {
                        // With hitDistance 2 and the setting's hitDistanceMultiplier 3,
                        // placeIncrement 1 gives radii 0.5, 2 and 2, so the third pass is skipped.
                        // placeIncrement 2 gives 0.5, 2 and 2 + 2*3*1 = 8. The multiplier comes
                        // from the place's settings, not from this component's serialized field.
                        PlaceValueEntityManager.Settings.Cube setting = cubeSettings.GetSetting(group.place);
                        float hitDistance = setting.hitDistance;
                        float hitDistanceSmall = hitDistance * 0.25f;
                        float hitDistanceLarge = hitDistance + hitDistance * setting.hitDistanceMultiplier * Mathf
                                                     .Max(0, placeIncrement - 1);

                        // The query is lazy and runs again in each pass. Cubes picked in an
                        // earlier pass now belong to this dragging group, so later passes leave
                        // them out, along with members of any other dragging group.
                        var filterByGroupNotDragging = entityManager.GetEntities(entity.Place)
                            .Where(e => e.group == null || e.group.dragging == false);

                        // Sequence of change in hit distance
                        ProcessGroupCandidates(group, filterByGroupNotDragging, hitDistanceSmall);
                        // Growing the radius fills the earliest layout slots with the nearest
                        // cubes first. A cube inside several radii joins in the first pass that
                        // reaches it.
                        ProcessGroupCandidates(group, filterByGroupNotDragging, hitDistance);

                        if (hitDistanceLarge != hitDistance)
                        {
                            ProcessGroupCandidates(group, filterByGroupNotDragging, hitDistanceLarge);
                        }

                        // Once the group is full, the block above is skipped, so completion
                        // listeners fire only in the drag step that fills the last slot.
                        if (group.count == group.members.Length)
                        {
                            foreach (IGroupCompleteHandler handler in groupCompleteHandlers) { handler.OnGroupCompleteHandler(group); }
                        }
                    }

                    // Drag listeners run on every drag step of the master, whether or not the
                    // group grew.
                    foreach (IDragGroupHandler handler in groupDragHandlers) { handler.OnDragGroupHandler(group, data); }
                }
            }
        }

        /// <summary>
        /// Distance uses x and y only, since converting to Vector2 drops z. It is compared squared
        /// against the squared radius, so a cube exactly on the radius stays out. Candidates are
        /// taken in the order the manager returns them, and the loop returns as soon as the array
        /// is full.
        /// </summary>
        private void ProcessGroupCandidates(PlaceValueEntityGroup group, IEnumerable<Entity.PlaceValueCube> candidates, float hitDistance)
        {
            PlaceValueEntityManager.Settings.Cube s = cubeSettings.GetSetting(group.place);
            Entity.PlaceValueCube master = group.members[0];
            Vector3 masterPosition = master.TransformPerspective.Position;
            float hit = hitDistance * hitDistance;
            foreach (var entity in candidates)
            {
                if (group.count == group.members.Length) { return; }

                Vector3 worldPoint = entity.TransformPerspective.Position;

                Vector2 a = worldPoint;
                Vector2 b = masterPosition;
                if (Vector2.SqrMagnitude(a - b) < hit)
                {
                    entity.group = group;
                    group.members[group.count] = entity;
                    group.count++;

                    // The new member's slot comes from the layout for its 1-based position count
                    // and is set relative to the master's transform. Travel time grows with the
                    // log of the coordinate sum: with smoothTime 0.02, a sum of 1 gives 0.02 and a
                    // sum of 3 gives 0.02 * (1 + ln 3) ≈ 0.042.
                    Vector3 coordinates = PlaceValueLayoutUtility.GetCoordinates(group.count, group.place);
                    entity.animation.StartTarget(
                        PlaceValueLayoutUtility.GetPosition(coordinates, s.scale, s.spacing),
                        master.transform,0, smoothTime + smoothTime * Mathf.Log(coordinates.x + coordinates.y + coordinates.z), false);
                }
            }
        }

        public void OnEndDrag(Entity.PlaceValueCube entity, PointerEventData data)
        {
            // debug is a serialized list, so after this call the Inspector shows only the groups
            // released by it.
            debug.Clear();

            foreach (var group in dragging)
            {
                if (group.members[0] == entity)
                {
                    // Each cube's group is cleared before the end listeners run. When they receive
                    // the group, ContainsEntity is already false for every member, though members
                    // and count are kept.
                    for (int i = 0, c = group.count; i < c; ++i)
                    {
                        Entity.PlaceValueCube cube = group.members[i];
                        cube.animation.StopColor();
                        cube.animation.targetAutoStop = true; // Auto stop.
                        cube.group = null;
                    }

                    debug.Add(group);
                    group.dragging = false;
                    foreach (IEndGroupDragHandler handler in endGroupDragHandlers) { handler.OnEndGroupDragHandler(group, data); }
                }
            }

            // Removal happens after the loop because a List cannot be changed while foreach
            // enumerates it.
            dragging.RemoveAll(g => g.members[0] == entity);

            // Raised even when no group had this cube as master.
            OnInteractionEnd?.Invoke(this);
        }

        public void OnEntityAdded(Entity.PlaceValueCube entity)
        {

        }

        /// <summary>
        /// Clears only the back-reference; the cube stays in the members array of any group that
        /// holds it.
        /// </summary>
        public void OnEntityRemoved(Entity.PlaceValueCube entity)
        {
            // Make sure.
            entity.group = null;
        }

        /// <summary>
        /// Scene-view drawing of OnDrag's three radii around each dragging group's master. Every
        /// cube of the group's place that is not in that group is drawn as a cube coloured by the
        /// smallest radius it lies in, with three lines toward the master whose lengths are the
        /// radii. Unlike OnDrag's filter, this also shows cubes that belong to other dragging
        /// groups.
        /// </summary>
        private void OnDrawGizmos()
        {
            foreach (var group in dragging)
            {

                var entity = group.members[0];
                PlaceValueEntityManager.Settings.Cube setting = cubeSettings.GetSetting(group.place);
                float hitDist = setting.hitDistance;
                float hitDistSmall = hitDist * 0.25f;
                float hitDistLarge = hitDist + hitDist * setting.hitDistanceMultiplier * Mathf.Max(0, placeIncrement - 1);
                var buffer = entityManager.GetEntities(group.place).Where(e => e.group != group);
                Vector3 worldPoint = entity.TransformPerspective.Position;
                worldPoint.z = 0;
                foreach (var e in buffer)
                {
                    Vector3 pos = e.TransformPerspective.Position;
                    pos.z = 0;
                    Vector2 a = pos;
                    float magnitude = (a.x - worldPoint.x) * (a.x - worldPoint.x) + (a.y - worldPoint.y) * (a.y - worldPoint.y);
                    Vector3 dir = pos - worldPoint;
                    dir.Normalize();
                    Gizmos.color = Color.white;
                    // The checks run from largest to smallest radius, so the tightest matching
                    // radius sets the final colour: blue, then yellow, then red, otherwise white.
                    if (magnitude < hitDistLarge * hitDistLarge) { Gizmos.color = Color.red; }
                    if (magnitude < hitDist * hitDist) { Gizmos.color = Color.yellow; }
                    if (magnitude < hitDistSmall * hitDistSmall) { Gizmos.color = Color.blue; }
                    Gizmos.DrawCube(pos, e.size);

                    // hitDistLarge
                    Gizmos.color = Color.red;
                    Gizmos.DrawLine(pos, pos - dir * hitDistLarge);

                    // hitDist
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(pos, pos - dir * hitDist);

                    // hitDistSmall
                    Gizmos.color = Color.blue;
                    Gizmos.DrawLine(pos, pos - dir * hitDistSmall);
                }
            }
        }
    }
}
