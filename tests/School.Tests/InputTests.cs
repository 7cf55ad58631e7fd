/*
 * Drives the numerical input components through the multiplexer that NumericalInputInstaller
 * binds. A test builds a keypad or a handwriting panel inactive, fills its serialized fields, then
 * injects and wakes it. It then requests a value from the multiplexer and presses keys or draws
 * strokes. Each request gives a tuple whose first item is true when the request was cancelled and
 * whose second item is the value; the test reads it with GetAwaiter().GetResult() after a few
 * frames. The cases cover typing, holding to MaxValue, cancelling by hiding, and reading three
 * handwritten digits with the shipped model.
 */
using System;
using TalreLin.NumberRecognitionBox;
using TalreLin.NumberRecognitionBox.NumberRecognizer;
using TalreLin.NumericalInput;
using TalreLin.NumericalInput.Inputs;
using TalreLin.NumericalInput.Installer;
using TalreLin.NumericalInput.Interfaces;
using TalreLin.NumericalInput.Write;
using TalreLin.ScreenShoter;
using TalreLin.Slate;
using Unity.Barracuda;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class InputTests : EngineTest
    {
        readonly DiContainer container = new DiContainer();
        readonly INumericalInputMultiplexer multiplexer;

        public InputTests() : base(RepoPath("023_TalreLinNumberRecognitionBox/Resources"))
        {
            // The installer is a component, injected before it installs its bindings. The
            // multiplexer that every test requests from is resolved once here.
            var installer = new GameObject("installer").AddComponent<NumericalInputInstaller>();
            container.Inject(installer);
            installer.InstallBindings();
            multiplexer = container.Resolve<INumericalInputMultiplexer>();
        }

        static T Child<T>(Transform parent, string name = null) where T : Component
        {
            // Creating the object with a RectTransform means asking for RectTransform or Transform
            // returns the existing component instead of adding one. The name defaults to the
            // type's name.
            var go = new GameObject(name ?? typeof(T).Name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>Scene objects are built inactive, their serialized fields set, then injected and woken.</summary>
        GameObject Inactive(string name)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(false);
            return go;
        }

        void Wake(GameObject go)
        {
            // Injection comes before activation, so the components wake with their injected fields
            // set. The frame lets Start run.
            container.InjectGameObject(go);
            go.SetActive(true);
            Player.Frame();
        }

        [Fact]
        public void KeypadRequestGivesTheTypedNumberAndCancelsWhenHidden()
        {
            var go = Inactive("keypad");
            var keys = go.AddComponent<NumericalInputKeyController>();
            var keypad = go.AddComponent<NumericalTextInputInt>();
            Serialized(keypad, "KeyController", keys);
            Serialized(keypad, "screenText", Child<Text>(go.transform));
            Serialized(keypad, "buttonInvertSign", Child<Button>(go.transform));
            // MaxValue 999 keeps any three-digit entry in range.
            keypad.MaxValue = 999;
            Wake(go);

            var request = multiplexer.RequestInput<int>();
            Assert.True(keypad.Visible);
            // Typing 0, 4, 2 shows 42, with the leading zero dropped. After Enter and two frames,
            // the request completes as not cancelled with 42 and the pad is hidden.
            foreach (var digit in new[] { 0, 4, 2 }) keys.NumberKeyDown(digit);
            Assert.Equal("42", keypad.ScreenText.text);
            keys.EnterKeyDown();
            Player.RunFrames(2);
            Assert.Equal((false, 42), request.GetAwaiter().GetResult());
            Assert.False(keypad.Visible);

            var cancelled = multiplexer.RequestInput<int>();
            // Hiding the pad while a request is pending cancels it, and the value comes back as 0.
            keypad.Visible = false;
            Player.RunFrames(2);
            Assert.Equal((true, 0), cancelled.GetAwaiter().GetResult());
        }

        [Fact]
        public void ASecondRequestOnThePadIsStillCancelledWhenHidden()
        {
            var go = Inactive("keypad");
            var keypad = go.AddComponent<NumericalTextInputInt>();
            Serialized(keypad, "KeyController", go.AddComponent<NumericalInputKeyController>());
            Serialized(keypad, "screenText", Child<Text>(go.transform));
            Serialized(keypad, "buttonInvertSign", Child<Button>(go.transform));
            Wake(go);

            var first = multiplexer.RequestInput<int>();
            // A second request replaces the first, which completes as cancelled. The second stays
            // pending until the pad is hidden.
            var second = multiplexer.RequestInput<int>();
            Player.RunFrames(2);
            Assert.Equal((true, 0), first.GetAwaiter().GetResult());
            keypad.Visible = false;
            Player.RunFrames(2);
            Assert.Equal((true, 0), second.GetAwaiter().GetResult());
        }

        [Fact]
        public void AValueOffTheTargetIsReportedAsTypedForTheCallerToJudge()
        {
            var go = Inactive("keypad");
            var keys = go.AddComponent<NumericalInputKeyController>();
            var keypad = go.AddComponent<NumericalTextInputUInt>();
            Serialized(keypad, "KeyController", keys);
            Serialized(keypad, "screenText", Child<Text>(go.transform));
            // This unsigned keypad has no sign button, and any value above 50 is held to 50.
            keypad.MaxValue = 50u;
            Wake(go);

            var typed = new System.Collections.Generic.List<uint>();
            // Every value change is collected, so the test can check the last value the keypad
            // reported.
            keypad.onValueChanged += typed.Add;
            // A target of 7 is passed, yet the result is not judged against it: 9 then 9 gives 99,
            // held to 50 and returned as not cancelled.
            var request = multiplexer.RequestInput(7u);
            keys.NumberKeyDown(9);
            keys.NumberKeyDown(9);
            keys.EnterKeyDown();
            Player.RunFrames(2);
            // 99 is held to the maximum; the value is neither cleared nor changed after it is reported.
            Assert.Equal((false, 50u), request.GetAwaiter().GetResult());
            Assert.Equal(50u, typed[typed.Count - 1]);
            Assert.Equal("50", keypad.ScreenText.text);
        }

        [Fact]
        public void HandwrittenDigitsInTheBoxesGiveTheNumber()
        {
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.orthographicSize = Screen.height / 2f; // one world unit per screen pixel, origin at the centre

            var go = Inactive("write input");
            var keys = go.AddComponent<NumericalInputKeyController>();
            var panel = Child<RectTransform>(go.transform, "panel");
            var content = Child<NumericalWriteInputContent>(panel, "content");
            var boxes = new NumberRecognitionBox[3];
            for (var i = 0; i < boxes.Length; i++)
            {
                var box = boxes[i] = Child<NumberRecognitionBox>(Child<RectTransform>(content.transform, "slot"), "box");
                // Boxes are 190 wide and 210 apart, at x 210, 0 and -210, which leaves a gap of 20
                // between them. Box 2, at -210, holds the hundreds.
                box.transform.localPosition = new Vector3(210 - 210 * i, 0, 0); // box 0 holds the units, on the right
                ((RectTransform)box.transform).sizeDelta = new Vector2(190, 190);
                var recognizer = box.gameObject.AddComponent<NumberRecognizerBarracuda>();
                // The shipped model, as the prefab's serialized reference loads it.
                Serialized(recognizer, "nnModel", Resources.Load<NNModel>("NumberRecognitionBox/DigitModel"));
                Serialized(box, "numberRecoginzer", recognizer);
                Serialized(box, "screenShoter", box.gameObject.AddComponent<CanvasScreenShoter>());
                Serialized(box, "colorBackground", box.gameObject.AddComponent<Image>());
                Serialized(box, "fxShowNumber", box.gameObject.AddComponent<ParticleSystem>());
                Serialized(box, "textNumber", Child<Text>(box.transform));
                Serialized(box, "screenShotHideObjects", new GameObject[0]);
                Serialized(box.gameObject.AddComponent<NumberRecognitionBoxDebugger>(), "recognitionBox", box);
                // Each box has its own slate, the same size as the box, drawing lines of width 12
                // under itself.
                var slate = Child<Slate>(box.transform);
                ((RectTransform)slate.transform).sizeDelta = new Vector2(190, 190);
                Serialized(slate, "linePrefab", new GameObject("line").AddComponent<LineRenderer>());
                Serialized(slate, "brushRoot", slate.transform);
                slate.SetBrushWidth(12);
                Serialized(box, "slate", slate);
            }
            Serialized(content, "boxes", boxes);
            Serialized(content, "targetCamera", camera);
            var animator = go.AddComponent<NumericalInputWriteOpenAnimator>();
            Serialized(animator, "root", panel.transform);
            Serialized(animator, "content", content);
            var input = go.AddComponent<NumericalWriteInputUInt>();
            Serialized(input, "content", content);
            Serialized(input, "KeyController", keys);
            Wake(go);
            input.MaxValue = 999u;

            // Sixty frames pass after the request before the test checks that the third box is
            // active in the hierarchy.
            var request = multiplexer.RequestInput<uint>();
            Player.RunFrames(60);
            Assert.True(boxes[2].gameObject.activeInHierarchy);

            // A touch with no stroke leaves nothing to read.
            Draw(boxes[0], (0, 0));
            // -1 means nothing was read, and the box's text stays empty.
            Assert.Equal(-1, boxes[0].CurrentNumber);
            Assert.Equal("", boxes[0].GetComponentInChildren<Text>().text);

            Draw(boxes[2], (0, -60), (0, 60));
            var ellipse = new (float, float)[25];
            // The 25 points at angles i·π/12 go once round, 40 across and 60 up, and end where
            // they began.
            for (var i = 0; i < ellipse.Length; i++) ellipse[i] = (40 * Mathf.Sin(i * Mathf.PI / 12), 60 * Mathf.Cos(i * Mathf.PI / 12));
            Draw(boxes[1], ellipse);
            Draw(boxes[0], (-40, 60), (40, 60), (-10, -60));

            // The boxes read 7, 0 and 1 from the units up, so the value is 1×100 + 0×10 + 7 = 107.
            Assert.Equal(new[] { 7, 0, 1 }, Array.ConvertAll(boxes, b => b.CurrentNumber));
            Assert.Equal(107u, input.Value);
            keys.EnterKeyDown();
            Player.RunFrames(2);
            Assert.Equal((false, 107u), request.GetAwaiter().GetResult());
        }

        /// <summary>One stroke through the points (pixels from the box's centre), then the box's pause to read it.</summary>
        static void Draw(NumberRecognitionBox box, params (float x, float y)[] points)
        {
            var slate = box.GetComponentInChildren<Slate>();
            // 960, 540 is taken as the screen centre, which the camera places at the world origin.
            // The box's local x is added as a pixel offset.
            var centre = new Vector2(960 + box.transform.localPosition.x, 540);
            var pointer = new PointerEventData(null) { position = centre + new Vector2(points[0].x, points[0].y) };
            slate.OnPointerDown(pointer);
            // Each segment is drawn in five drags, at t = 0.2 up to 1.0. The 1.01 bound lets the
            // float steps still reach 1, so every segment ends on its point. With a single point,
            // only down and up happen.
            for (var i = 1; i < points.Length; i++)
                for (var t = 0.2f; t <= 1.01f; t += 0.2f)
                {
                    pointer.position = centre + Vector2.Lerp(new Vector2(points[i - 1].x, points[i - 1].y), new Vector2(points[i].x, points[i].y), t);
                    slate.OnDrag(pointer);
                }
            slate.OnPointerUp(pointer);
            Player.RunFrames(60);
        }
    }
}
