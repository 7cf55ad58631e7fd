/*
 * Tests parts of four activities by building their GameObjects by hand. Serialized fills private
 * fields, and private methods and fields are reached by reflection. The tests cover dropping a
 * shape on a trash area, equality and ordering of long addition answers, splitting a PacPix stroke
 * into segments, and recognizing a MultGrid stroke as a rectangle.
 */
using System.Collections.Generic;
using System.Reflection;
using TalreLin.School.Activities.FractionShape_Sandbox.InputTools;
using TalreLin.School.Activities.FractionShape_Sandbox.Trashable;
using TalreLin.School.Activities.GreaterThan_Quiz.Scripts;
using TalreLin.School.Activities.LongAddition_Sandbox.Scripts;
using TalreLin.School.Activities.MultGrid_Sandbox.Script;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using VALROVIA.InputEventSystem;
using Xunit;

namespace School.Tests
{
    /// <summary>015 Activities D to M: the parts of the activities that run without their scenes.</summary>
    public class ActivitiesBTests : EngineTest
    {
        [Fact]
        public void MovingAShapeOntoTheTrashAreaTrashesIt()
        {
            var system = new InputEventHandlerManager();
            // The move controller is selected as the input handler before the trash area and the
            // shape register with the system.
            system.SelectInputHandler(new GameObject("move").AddComponent<InputEventControllerMove>());
            var area = new GameObject("trash", typeof(RectTransform));
            ((RectTransform)area.transform).sizeDelta = new Vector2(100, 100);
            area.AddComponent<TrashableRectTransformDropArea>().Register(system);
            var shape = new GameObject("shape", typeof(RectTransform));
            Serialized(shape.AddComponent<Trashable>(), "root", shape);
            var trigger = Serialized(shape.AddComponent<InputEventTriggerHandlerMono>(), "root", shape);
            trigger.Register(system);

            // Ending a drag outside the area is expected to leave the shape alive.
            trigger.OnEndDrag(new PointerEventData(null) { position = new Vector2(200, 0) });
            Player.Frame();
            Assert.False(shape == null);
            trigger.OnEndDrag(new PointerEventData(null) { position = new Vector2(10, 10) });
            Player.Frame();
            // Unity's == reports a destroyed object as null, so this checks that the drop inside
            // the area destroyed the shape.
            Assert.True(shape == null);
        }

        [Fact]
        public void LongAdditionGoodAnswersMatchInEitherOrderAndCompareByResult()
        {
            var target = new LongAdditionState { value1 = 3, value2 = 5, isGoodAnswer = true };
            // Equals is not symmetric here: the good answer 3 + 5 accepts 5 + 3, but a plain 3 + 5
            // does not equal the good answer.
            Assert.True(target.Equals(new LongAdditionState { value1 = 5, value2 = 3 }));
            Assert.False(new LongAdditionState { value1 = 3, value2 = 5 }.Equals(target));
            Assert.False(target.Equals(new LongAdditionState { value1 = 3, value2 = 5, isAddition = false }));
            // CompareTo goes by result: 3 + 5 and 2 + 6 both give 8, so they compare as 0.
            Assert.Equal(0, target.CompareTo(new LongAdditionState { value1 = 2, value2 = 6 }));
            Assert.True(target.CompareTo(new LongAdditionState { value1 = 9, value2 = 3, isAddition = false }) > 0);
        }

        [Fact]
        public void PacPixStrokeThatBendsAtItsEndIsOneSegmentNotAnEqualsSign()
        {
            var pacPix = new GameObject("pacpix").AddComponent<PacPixMgr>();
            // Straight along x, then turning up on its last points.
            var stroke = new List<Vector3>();
            for (int i = 0; i < 8; i++)
                stroke.Add(new Vector3(i, 0, 0));
            stroke.AddRange(new[] { new Vector3(7, 5, 0), new Vector3(7, 6, 0) });

            typeof(PacPixMgr).GetMethod("ComputeLine", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pacPix, new object[] { stroke });
            // m_LLine holds one list per segment found. A single entry means the bend was not
            // split off as a second stroke.
            Assert.Single((List<List<Vector3>>)typeof(PacPixMgr).GetField("m_LLine", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pacPix));
        }

        [Fact]
        public void MultGridStrokeCountsAsARectangleOnlyWhenItTracesTheOutline()
        {
            var stroke = new MSBP2Mgr();
            stroke.Init(0, 0);
            // This traces the outline of a 3 by 2 block of cells from (0, 0). The repeated (1, 1)
            // must not break the rectangle.
            foreach (var (i, j) in new[] { (1, 0), (2, 0), (2, 1), (1, 1), (1, 1), (0, 1) })
                stroke.Add(i, j);
            Assert.True(stroke.ComputeIsARect());
            Assert.Equal((3, 2), (stroke.GetWidth(), stroke.GetHeight()));

            // Init is relied on to start a new stroke. This one turns up along x 2 to (2, 2),
            // which is no closed outline.
            stroke.Init(0, 0);
            foreach (var (i, j) in new[] { (1, 0), (2, 0), (2, 1), (2, 2) })
                stroke.Add(i, j);
            Assert.False(stroke.ComputeIsARect());
        }
    }
}
