using System;
using System.IO;
using Google.Protobuf;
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

        public InputTests()
        {
            var installer = new GameObject("installer").AddComponent<NumericalInputInstaller>();
            container.Inject(installer);
            installer.InstallBindings();
            multiplexer = container.Resolve<INumericalInputMultiplexer>();
        }

        static T Child<T>(Transform parent, string name = null) where T : Component
        {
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
            keypad.MaxValue = 999;
            Wake(go);

            var request = multiplexer.RequestInput<int>();
            Assert.True(keypad.Visible);
            foreach (var digit in new[] { 0, 4, 2 }) keys.NumberKeyDown(digit);
            Assert.Equal("42", keypad.ScreenText.text);
            keys.EnterKeyDown();
            Player.RunFrames(2);
            Assert.Equal((false, 42), request.GetAwaiter().GetResult());
            Assert.False(keypad.Visible);

            var cancelled = multiplexer.RequestInput<int>();
            keypad.Visible = false;
            Player.RunFrames(2);
            Assert.Equal((true, 0), cancelled.GetAwaiter().GetResult());
        }

        [Fact]
        public void WrongValueForTheTargetKeepsTheKeypadOpenAndCleared()
        {
            var go = Inactive("keypad");
            var keys = go.AddComponent<NumericalInputKeyController>();
            var keypad = go.AddComponent<NumericalTextInputUInt>();
            Serialized(keypad, "KeyController", keys);
            Serialized(keypad, "screenText", Child<Text>(go.transform));
            keypad.MaxValue = 50u;
            Wake(go);

            var request = multiplexer.RequestInput(7u);
            keys.NumberKeyDown(9);
            keys.NumberKeyDown(9);
            keys.EnterKeyDown();
            Player.RunFrames(2);
            // 99 is held to the maximum; the wrong answer comes back and the keypad waits for another.
            Assert.Equal((false, 50u), request.GetAwaiter().GetResult());
            Assert.True(keypad.Visible);
            Assert.Equal("0", keypad.ScreenText.text);
        }

        [Fact]
        public void HandwrittenDigitInTheTensBoxGivesTheNumber()
        {
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.orthographicSize = Screen.height / 2f; // one world unit per screen pixel, origin at the centre

            var model = ScriptableObject.CreateInstance<NNModel>();
            model.modelData = VerticalStrokeIsOne();

            var go = Inactive("write input");
            var keys = go.AddComponent<NumericalInputKeyController>();
            var panel = Child<RectTransform>(go.transform, "panel");
            var content = Child<NumericalWriteInputContent>(panel, "content");
            var boxes = new NumberRecognitionBox[2];
            for (var i = 0; i < boxes.Length; i++)
            {
                var box = boxes[i] = Child<NumberRecognitionBox>(Child<RectTransform>(content.transform, "slot"), "box");
                box.transform.localPosition = new Vector3(-150 * i, 0, 0); // box 0 holds the units, on the right
                ((RectTransform)box.transform).sizeDelta = new Vector2(100, 100);
                var recognizer = box.gameObject.AddComponent<NumberRecognizerBarracuda>();
                Serialized(recognizer, "nnModel", model);
                Serialized(box, "numberRecoginzer", recognizer);
                Serialized(box, "screenShoter", box.gameObject.AddComponent<CanvasScreenShoter>());
                Serialized(box, "colorBackground", box.gameObject.AddComponent<Image>());
                Serialized(box, "fxShowNumber", box.gameObject.AddComponent<ParticleSystem>());
                Serialized(box, "textNumber", Child<Text>(box.transform));
                Serialized(box, "screenShotHideObjects", new GameObject[0]);
                Serialized(box.gameObject.AddComponent<NumberRecognitionBoxDebugger>(), "recognitionBox", box);
                var slate = Child<Slate>(box.transform);
                ((RectTransform)slate.transform).sizeDelta = new Vector2(100, 100);
                Serialized(slate, "linePrefab", new GameObject("line").AddComponent<LineRenderer>());
                Serialized(slate, "brushRoot", slate.transform);
                slate.SetBrushWidth(8);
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
            input.MaxValue = 99u;

            var request = multiplexer.RequestInput<uint>();
            Player.RunFrames(60);
            Assert.True(boxes[1].gameObject.activeInHierarchy);

            // A vertical stroke in the tens box (screen x 960 - 150).
            var tens = boxes[1].GetComponentInChildren<Slate>();
            var pointer = new PointerEventData(null) { position = new Vector2(810, 505) };
            tens.OnPointerDown(pointer);
            for (var y = 510; y <= 575; y += 5) { pointer.position = new Vector2(810, y); tens.OnDrag(pointer); }
            tens.OnPointerUp(pointer);
            Player.RunFrames(60);

            Assert.Equal(1, boxes[1].CurrentNumber);
            Assert.Equal(10u, input.Value);
            keys.EnterKeyDown();
            Player.RunFrames(2);
            Assert.Equal((false, 10u), request.GetAwaiter().GetResult());
        }

        /// <summary>
        /// An ONNX model over the 28x28 input: the score of 1 counts the lit pixels of the middle
        /// columns, the others stay at zero, then softmax.
        /// </summary>
        static byte[] VerticalStrokeIsOne()
        {
            var weights = new float[784 * 10];
            for (var row = 0; row < 28; row++)
                for (var col = 12; col <= 15; col++) weights[(row * 28 + col) * 10 + 1] = 1f;
            var raw = new byte[weights.Length * 4];
            Buffer.BlockCopy(weights, 0, raw, 0, raw.Length);

            byte[] Shape(long n) => M(1, M(1, 1L, 2, M(1, M(1, 1L), 1, M(1, n))));
            var graph = M(
                1, M(1, "x", 1, "W", 1, "B", 2, "scores", 4, "Gemm"),
                1, M(1, "scores", 2, "y", 4, "Softmax"),
                2, "mnist",
                5, M(1, 784L, 1, 10L, 2, 1L, 8, "W", 9, raw),
                5, M(1, 10L, 2, 1L, 8, "B", 9, new byte[40]),
                11, M(1, "x", 2, Shape(784)),
                12, M(1, "y", 2, Shape(10)));
            return M(1, 7L, 8, M(2, 13L), 7, graph);
        }

        /// <summary>Protobuf message from (field number, value) pairs: strings, varints, or bytes/sub-messages.</summary>
        static byte[] M(params object[] fields)
        {
            var stream = new MemoryStream();
            var output = new CodedOutputStream(stream);
            for (var i = 0; i < fields.Length; i += 2)
            {
                var number = (int)fields[i];
                switch (fields[i + 1])
                {
                    case long varint: output.WriteTag(number, WireFormat.WireType.Varint); output.WriteInt64(varint); break;
                    case string text: output.WriteTag(number, WireFormat.WireType.LengthDelimited); output.WriteString(text); break;
                    case byte[] bytes: output.WriteTag(number, WireFormat.WireType.LengthDelimited); output.WriteBytes(ByteString.CopyFrom(bytes)); break;
                }
            }
            output.Flush();
            return stream.ToArray();
        }
    }
}
