/*
 * Drives School tools built from scene objects in code. Components are added to inactive objects,
 * their fields are set through Serialized, and the objects are then activated so Awake finds the
 * fields filled. Time passes through Player frames. Block-code programs are parsed from expression
 * text and built into nodes with the builders from Library. Non-public members are reached by
 * reflection.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Tools.AlgoCode.Nodes;
using TalreLin.School.Core.Tools.DisplaceableTools.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;
using valrovia.Expressions;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class Tools015Tests : EngineTest
    {
        /// <summary>The block commands as the DrawBoard's library lists them (its Draw block aside).</summary>
        static AlgoNodeBuilderLibrary Library() => new AlgoNodeBuilderLibrary
        {
            new IfNodeBuilder(), new RepeatNodeBuilder(), new DelayNodeBuilder(), new SequenceNodeBuilder(), new DebugLogNodeBuilder()
        };

        [Fact]
        public void ErrorTintHoldsForItsLengthHoweverLongTheAppHasRun()
        {
            var item = new GameObject("ErrorNotifier");
            item.SetActive(false);
            var notifier = item.AddComponent<TalreLin.School.Core.Menus.ErrorFeedback.ErrorNotifier>();
            var tint = item.AddComponent<UnityEngine.UI.Image>();
            // Each Serialized call returns the component, so the four fields are set in a chain
            // before the object wakes.
            Serialized(Serialized(Serialized(Serialized(notifier, "root", item), "background", tint), "transitionLength", 0.2f), "waitLength", 1f);
            item.SetActive(true);
            // The 300 frames of prior running are the point of the test: the tint's timing must
            // not depend on how long the app has run.
            UnityEngine.StandIn.Player.RunFrames(300);

            TalreLin.School.Core.Menus.ErrorFeedback.ErrorNotifier.Notify();
            UnityEngine.StandIn.Player.RunFrames(48);
            Assert.Equal(1f, tint.color.a, 3);
            UnityEngine.StandIn.Player.RunFrames(60);
            Assert.Equal(0f, tint.color.a, 3);
        }

        [Fact]
        public void BlockCodeProgramIsParsedAndRun()
        {
            var context = new EvaluationContext();
            // Even comes from InvokeFunction. It is true when the first argument evaluates to an
            // even integer, and the If blocks test it.
            context.InvokeFunction += (name, arguments, c) => name == "Even" && Convert.ToInt64(arguments[0].Evaluate(c)) % 2 == 0;
            // The expected log is "a" once, "r" twice from Repeat(2), and "even" from Even(2).
            // Even(3) is false, so "odd" is never logged.
            var program = new Expression("Sequence(DebugLog('a'), Repeat(2, DebugLog('r')), If(Even(2), DebugLog('even')), If(Even(3), DebugLog('odd')))");
            var node = new AlgoInjectorBuilder(new DiContainer(), program, Library(), context).Build();

            var logged = new List<string>();
            // Keeps the text after "-> " in each logged message, which is where DebugLog's
            // argument appears.
            Application.LogCallback onLog = (message, _, _) => logged.Add(message.Substring(message.IndexOf("-> ") + 3));
            Application.logMessageReceived += onLog;
            node.Execute().GetAwaiter().GetResult();
            // The handler is removed right after the synchronous run, so only this program's logs
            // are collected.
            Application.logMessageReceived -= onLog;

            // The outer Sequence call is built as the root node.
            Assert.IsType<SequenceNode>(node);
            Assert.Equal(new[] { "a", "r", "r", "even" }, logged);
        }

        [Fact]
        public void AClickOnALinkerThatPropagatesReachesItsParentsHandler()
        {
            var parent = new GameObject("Area").AddComponent<InteractableClickableAreaEventLinker>();
            var child = new GameObject("Part").AddComponent<InteractableClickableAreaEventLinker>();
            child.transform.SetParent(parent.transform);
            // Only the child propagates, so one click on it fires its own OnClick and the
            // parent's, once each.
            child.propagateEvent = true;
            int parentClicks = 0, childClicks = 0;
            parent.OnClick += _ => parentClicks++;
            child.OnClick += _ => childClicks++;

            ((UnityEngine.EventSystems.IPointerClickHandler)child).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));

            Assert.Equal((1, 1), (childClicks, parentClicks));
        }

        [Fact]
        public void ScissorsOverASushiOneColumnWideOfferNoCut()
        {
            var sushi = new GameObject("Sushi").AddComponent<Sushi>();
            sushi.SetValues(3, 1);
            var item = new GameObject("Scissors");
            item.SetActive(false);
            var labels = new List<ArrayDimensionInfoBase>();
            // Six labels are given to arraysDimensions, each with its TextMeshPro set; only the
            // first two are checked.
            for (int i = 0; i < 6; i++)
                labels.Add(Serialized(new GameObject("Label").AddComponent<ArrayDimensionInfoTextMeshPro>(), "textMeshPro", new GameObject("Text").AddComponent<TMPro.TextMeshPro>()));
            var line = item.AddComponent<LineRenderer>();
            line.positionCount = 2;
            var scissors = Serialized(Serialized(item.AddComponent<SushiScissorDraggingTool>(), "arraysDimensions", labels), "lineFeedback", line);
            item.SetActive(true);

            scissors.SetSushi(sushi);
            // Above the sushi, over the left half of its only column: a cut there would leave a piece of no width.
            scissors.SetCursor(sushi.transform.position + new Vector3(-0.3f, 4f, 0f));

            // Both labels empty means no cut was offered.
            Assert.Equal(("", ""), (labels[0].GetText(), labels[1].GetText()));
        }

        [Fact]
        public void FenceCutAcrossItsShortLastColumnKeepsTheRestWhereTheFenceWas()
        {
            var fence = new GameObject("Fence").AddComponent<TalreLin.School.Core.Tools.Nums.NoomFence.NoomFence>();
            fence.SetValue(23);
            fence.transform.position = new Vector3(4, 2, 0);
            var slicer = Serialized(new GameObject("Slicer").AddComponent<TalreLin.School.Core.Tools.Nums.NoomFence.NoomFenceSlicer>(), "factory", new DiContainer());
            Vector3 rest = Vector3.zero;
            fence.OnSliced += (_, n1, _) => rest = n1.transform.position;

            // SplitRightmostRodAndSliceHorizontally is not public, so it is found and called by
            // reflection.
            typeof(TalreLin.School.Core.Tools.Nums.NoomFence.NoomFenceSlicer).GetMethod("SplitRightmostRodAndSliceHorizontally", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(slicer, new object[] { fence, 1, 3 });

            Assert.Equal(new Vector3(4, 2, 0), rest);
        }

        [Fact]
        public void UprightSushiDraggedFarIsHeldInByItsOwnWidthAndHeight()
        {
            var sushi = new GameObject("Sushi").AddComponent<Sushi>();
            sushi.SetValues(2, 6);
            var item = new GameObject("Drag");
            item.SetActive(false);
            var drag = Serialized(item.AddComponent<DraggableSushi>(), "m_MultBlock", sushi);
            item.SetActive(true);
            drag.m_Born = new Vector3(1, 1, 0);
            drag.m_BornMax = new Vector3(10, 10, 0);

            // Upright, the block is 6 wide (multiplicand) and 2 high (multiplier).
            Assert.Equal(new Vector3(7, 9, 0), drag.BornPos(new Vector3(100, 100, 0)));
        }

        /// <summary>
        /// Turns off beating on awake and gives each eye, root and lip field its own empty object
        /// while the PacPix is inactive, so its Awake finds every field set.
        /// </summary>
        static TalreLin.School.Core.Tools.SignGLE.PacPix PacPixNotBeatingOnAwake()
        {
            var item = new GameObject("PacPix");
            item.SetActive(false);
            var pix = item.AddComponent<TalreLin.School.Core.Tools.SignGLE.PacPix>();
            pix.m_BeatOnAwake = false;
            foreach (var part in new[] { "m_EyeL", "m_EyeR", "m_EyeDeadL", "m_EyeDeadR", "m_RootUp", "m_RootDown", "m_LipUp", "m_LipDown" })
                Serialized(pix, part, new GameObject(part));
            item.SetActive(true);
            return pix;
        }

        [Fact]
        public void PacPixThatDoesNotBeatOnAwakeIsNotBeating()
        {
            var pix = PacPixNotBeatingOnAwake();
            UnityEngine.StandIn.Player.RunFrames(2);

            Assert.False(pix.IsBeating);
        }

        [Fact]
        public void BlockWithWrongArgumentsIsRefused()
        {
            // 'twice' is not a count for Repeat, so building the program throws ArgumentException.
            var program = new Expression("Repeat('twice', DebugLog('r'))");
            Assert.Throws<ArgumentException>(() => new AlgoBuilder(program, Library()).Build());
        }

        [Fact]
        public void PacPixSayingANewLineDropsTheCutOffLinesCallback()
        {
            // Player is booted over the data path and the 016_valrovia Resources folder, and a
            // MainCamera is added before the PacPix is made.
            UnityEngine.StandIn.Player.Boot(DataPath, RepoPath("016_valrovia/Resources"));
            new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
            var pix = PacPixNotBeatingOnAwake();
            // The AudioClip is made through its non-public constructor, and its length is set to
            // one second by reflection.
            var clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
            typeof(AudioClip).GetProperty("length").SetValue(clip, 1f);
            var said = new List<string>();

            // The second Say starts 30 frames into the first one-second clip. Its start must drop
            // the first callback, so after 120 more frames only "second" has been called.
            pix.Say(clip, () => said.Add("first"));
            UnityEngine.StandIn.Player.RunFrames(30);
            pix.Say(clip, () => said.Add("second"));
            UnityEngine.StandIn.Player.RunFrames(120);

            Assert.Equal(new[] { "second" }, said);
        }

        [Fact]
        public void PacPixHitWithItsMouthOpenReopensFromClosedWithoutAJump()
        {
            var pix = PacPixNotBeatingOnAwake();
            // Sixty frames pass before both jaw roots are opened to ±0.75.
            UnityEngine.StandIn.Player.RunFrames(60);
            pix.m_RootUp.transform.localPosition = new Vector3(0, 0.75f, 0);
            pix.m_RootDown.transform.localPosition = new Vector3(0, -0.75f, 0);

            // After Hited, the upper root must settle back at 0.75 within 30 frames, never moving
            // more than 0.4 in a single frame.
            pix.Hited();
            var jump = 0f;
            for (int i = 0; i < 30; i++)
            {
                var y = pix.m_RootUp.transform.localPosition.y;
                UnityEngine.StandIn.Player.Frame();
                jump = Mathf.Max(jump, Mathf.Abs(pix.m_RootUp.transform.localPosition.y - y));
            }

            Assert.Equal(0.75f, pix.m_RootUp.transform.localPosition.y, 3);
            Assert.True(jump < 0.4f, $"jaw jumped {jump}");
        }

        [Fact]
        public void PedestalThatRejectsASushiWhileLinkingItNoLongerHearsItsValueChanges()
        {
            var item = new GameObject("Pedestal");
            item.SetActive(false);
            var spot = item.AddComponent<SushiSpot>();
            var pedestal = Serialized(Serialized(item.AddComponent<TalreLin.School.Core.Tools.SushiMultiPedestal.Pedestal>(), "spot", spot), "anchorPoint", new GameObject("Anchor"));
            item.SetActive(true);
            var sushi = new GameObject("Sushi").AddComponent<Sushi>();
            sushi.SetValues(3, 1);
            var spotted = 0;
            // The handler rejects the sushi while it is being spotted. A later change from 3 to 4
            // must not spot it again, and the pedestal must hold no sushi.
            pedestal.OnSushiSpoted += p => { spotted++; p.Reject(); };

            // The sushi reaches the pedestal by calling the spot's m_OnCompute with its
            // SushiMergeable.
            spot.m_OnCompute(sushi.gameObject.AddComponent<TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger.SushiMergeable>());
            sushi.SetValues(4, 1);

            Assert.Equal((1, null), (spotted, pedestal.CurrentSushi));
        }

        [Fact]
        public void SmallMachineGivenFewerSizesWhileALaterOneIsChosenPaysTheFirstNewSize()
        {
            var machine = new GameObject("Machine");
            machine.SetActive(false);
            var small = Serialized(machine.AddComponent<TalreLin.School.Core.Tools.MoneyMachine.SmallMachine>(), "m_RndYeux", machine.AddComponent<MeshRenderer>());
            var item = new GameObject("Switch");
            item.SetActive(false);
            var tap = item.AddComponent<Touchable>();
            var output = item.AddComponent<TalreLin.School.Core.Tools.MoneyMachine.OutputSwitch>();
            // Every field OutputSwitch uses is set before activation, including a plain
            // DiContainer as its instantiator.
            foreach (var (field, value) in new (string, object)[] { ("instantiator", new DiContainer()), ("m_Machine", small), ("m_Tch", tap), ("m_Text", item.AddComponent<TextMesh>()), ("m_BoxCl", item.AddComponent<BoxCollider>()) })
                Serialized(output, field, value);
            output.m_VlbPrefab = new GameObject("Coin").AddComponent<TalreLin.School.Core.Valuables.Scripts.ValuableBase>();
            Serialized(small, "m_OS", output);
            // The first list of sizes is 1, 2 and 5. The two taps below move the choice to a later
            // size.
            small.SetLOutput(new List<float> { 1, 2, 5 });
            item.SetActive(true);
            UnityEngine.StandIn.Player.Frame();
            tap.m_TouchUp();
            tap.m_TouchUp();

            // The new list has a single size, 10, which must become the machine's output.
            small.SetLOutput(new List<float> { 10 });

            // m_Output is a private field of MoneyMachineBase, so it is read by reflection.
            Assert.Equal(10f, (float)typeof(TalreLin.School.Core.Tools.MoneyMachine.MoneyMachineBase).GetField("m_Output", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(small));
        }
    }
}
