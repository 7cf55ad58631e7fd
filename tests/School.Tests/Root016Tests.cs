/*
 * Exercises root-namespace helpers one frame at a time. Actions held by ActionMgr advance by
 * calling Player.Frame and then mgr.Update until no action is left. CSV text is turned into typed
 * configs, and those configs are matched on chosen properties. The file also checks a Touchable's
 * hold, feeds pen strokes built by Stroke to the digit recogniser, and tests a power blur on a
 * single dot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using VALROVIA.Core.Math;
using Xunit;

namespace School.Tests
{
    /// <summary>The root (global namespace) classes of 016: action framework and app utilities.</summary>
    public class Root016Tests : EngineTest
    {
        /// <summary>
        /// The serie runs a start callback, then a 0.5 s wait, then a parallel of a one-second
        /// linear interpolation from 10 to 4 and a 0.5 s wait, then an end callback. The frame
        /// counts assume 60 frames a second.
        /// </summary>
        [Fact]
        public void SequencedActionsAdvanceWithTheFrames()
        {
            var log = new List<string>();
            var interp = new ActionInterpolate(Ease.Linear, 10f, 4f, 1f);
            var parallel = new ActionParallel();
            parallel.AddAction(interp);
            parallel.AddAction(new ActionWait(0.5f));
            var serie = new ActionSerie();
            serie.AddAction(() => log.Add("start"));
            serie.AddAction(new ActionWait(0.5f));
            serie.AddAction(parallel);
            serie.AddAction(() => log.Add("end"));
            var mgr = new ActionMgr();
            mgr.Add(serie);

            int frames = 0;
            float midValue = float.NaN;
            // The 600-frame cap makes a serie that never ends fail the asserts instead of hanging
            // the test.
            while (mgr.GetNbAction() > 0 && frames < 600)
            {
                Player.Frame();
                mgr.Update();
                frames++;
                // Frame 60 is 30 frames of the first wait plus 30 of the interpolation. Halfway
                // from 10 to 4 is 10 + (4 − 10) × 0.5 = 7, so the range is 6.5 to 7.5.
                if (frames == 30 + 30) midValue = interp.GetValue();
            }

            Assert.Equal(new[] { "start", "end" }, log);
            // Half a second of waiting, then the one-second interpolation (the parallel wait is shorter).
            Assert.InRange(frames, 88, 96);
            Assert.InRange(midValue, 6.5f, 7.5f);
            // Once finished, the interpolation holds its end value of 4.
            Assert.Equal(4f, interp.GetValue());
        }

        [Fact]
        public void ASoundThatCannotPlayEndsItsActionAndTheSerieGoesOn()
        {
            var log = new List<string>();
            var serie = new ActionSerie();
            serie.AddAction(new ActionPlaySound("Sounds/none", 1f, 0f));
            serie.AddAction(() => log.Add("end"));
            var mgr = new ActionMgr();
            mgr.Add(serie);
            for (int frames = 0; frames < 60 && mgr.GetNbAction() > 0; frames++)
            {
                Player.Frame();
                mgr.Update();
            }
            Assert.Equal(new[] { "end" }, log);
        }

        /// <summary>
        /// CSV columns map to these properties by header name, not by position, as the reordered
        /// header "MaxValue;Name" shows.
        /// </summary>
        public class PipeConfig : IConfig
        {
            public string Name { get; set; }
            public int MaxValue { get; set; } = -1;
            public bool UseContainer { get; set; }
            public float ForceValue { get; set; }
        }

        [Fact]
        public void CsvBecomesConfigs()
        {
            // The header and every row end with ';', yet exactly two configs come out, so the
            // trailing separator adds neither a column nor a row.
            var configs = AppUtils.CSVToConfig<PipeConfig>("Name;MaxValue;UseContainer;ForceValue;\nsmall;5;true;0.5;\nbig;100;false;2;\n");

            Assert.Equal(2, configs.Count);
            Assert.Equal(("small", 5, true, 0.5f), (configs[0].Name, configs[0].MaxValue, configs[0].UseContainer, configs[0].ForceValue));
            Assert.Equal(("big", 100, false, 2f), (configs[1].Name, configs[1].MaxValue, configs[1].UseContainer, configs[1].ForceValue));

            var matcher = new ConfigMatcher();
            // Only MaxValue and UseContainer are compared. A config named "other" with 5 and true
            // matches small, while big's 100 and false do not.
            matcher.AddMatchingRule(typeof(PipeConfig), typeof(PipeConfig), "MaxValue", "UseContainer");
            Assert.True(matcher.Match(configs[0], new PipeConfig { Name = "other", MaxValue = 5, UseContainer = true }));
            Assert.False(matcher.Match(configs[0], configs[1]));
        }

        [Fact]
        public void CsvLineEndingInAnEmptyValueIsRead()
        {
            // The row "5;" ends in an empty cell, and Name is read as "".
            var configs = AppUtils.CSVToConfig<PipeConfig>("MaxValue;Name\n5;\n");
            Assert.Equal((5, ""), (configs[0].MaxValue, configs[0].Name));
        }

        [Fact]
        public void CsvLineWithWrongValuesNamesTheLine()
        {
            var e = Assert.Throws<System.FormatException>(() => AppUtils.CSVToConfig<PipeConfig>("Name;MaxValue\na;1\nb;many\n"));
            Assert.StartsWith("Line 2:", e.Message);
        }

        [Fact]
        public void StopEndsTheHoldOfATouchThatIsStillDown()
        {
            var touchable = new GameObject("touchable").AddComponent<Touchable>();
            // Null event data is enough to start the hold, which shows after one frame.
            touchable.OnPointerDown(null);
            Player.Frame();
            Assert.True(touchable.IsHold);
            // A popup stops the interaction while the finger stays on the screen.
            touchable.Stop();
            Player.Frame();
            Assert.False(touchable.IsHold);
        }

        /// <summary>A pen stroke through the given corners (screen pixels), one point every 5 pixels, as a finger gives them.</summary>
        static List<Vector2> Stroke(params float[] xy)
        {
            var points = new List<Vector2> { new Vector2(xy[0], xy[1]) };
            for (int i = 2; i < xy.Length; i += 2)
            {
                Vector2 from = new Vector2(xy[i - 2], xy[i - 1]), to = new Vector2(xy[i], xy[i + 1]);
                // Each segment gets ceil(length / 5) steps. For example, the 300 px bar from
                // (200,400) to (200,100) adds 60 points. Only the first segment's start is added,
                // because each segment adds its end point but not its start.
                int steps = Mathf.CeilToInt(Vector2.Distance(from, to) / 5f);
                for (int k = 1; k <= steps; k++) points.Add(Vector2.Lerp(from, to, k / (float)steps));
            }
            return points;
        }

        [Fact]
        public void HandwrittenDigitsAreRecognised()
        {
            var reco = new GameObject("reco").AddComponent<OCR_NbrReco>();
            reco.m_SaveOnline = false;

            // A 1 with its flag, in one stroke: up the flag, then down the bar.
            int one = reco.Recognition(new List<List<Vector2>> { Stroke(170, 340, 200, 400, 200, 100) }, out _);
            // A 7 as the model draws it: the top bar left to right, then the diagonal down to the bottom left.
            int seven = reco.Recognition(new List<List<Vector2>> { Stroke(140, 400, 260, 400, 140, 100) }, out var model7);
            // A scribble: six times to and fro, more than ten times the box's size in ink.
            int none = reco.Recognition(new List<List<Vector2>> { Stroke(100, 200, 300, 200, 100, 200, 300, 200, 100, 200, 300, 200, 100, 200, 300, 200, 100, 200, 300, 200, 100, 200, 300, 210) }, out _);

            // Recognition returns -1 when no digit is accepted, as for the scribble.
            Assert.Equal((1, 7, -1), (one, seven, none));
            // The out value names the matched model, and the 7 drawn as its model gives "7".
            Assert.Equal("7", model7.Model.m_Name);
        }

        [Fact]
        public void AThreeWrittenMirroredIsRecognised()
        {
            var reco = new GameObject("reco").AddComponent<OCR_NbrReco>();
            reco.m_SaveOnline = false;
            // One stroke of two arcs round the left: from the top right to the middle, then on to the bottom right.
            var corners = new List<float>();
            // The arcs have radius 70 around x = 200, with one corner every 15°. The upper arc is
            // centred at y = 330 and runs from 45° to 270°, starting at (249.5, 379.5). The lower
            // arc is centred at y = 190 and runs from 90° to 315°.
            foreach (var (y, from, to) in new[] { (330f, 45f, 270f), (190f, 90f, 315f) })
                for (float a = from; a <= to; a += 15)
                    corners.AddRange(new[] { 200 + 70 * Mathf.Cos(a * Mathf.Deg2Rad), y + 70 * Mathf.Sin(a * Mathf.Deg2Rad) });

            int three = reco.Recognition(new List<List<Vector2>> { Stroke(corners.ToArray()) }, out var model);
            // The mirrored stroke still reads as 3, through the model named "3Inv".
            Assert.Equal((3, "3Inv"), (three, model.Model.m_Name));
        }

        [Fact]
        public void APowerBlurredDotStaysBrightestAtItsCentre()
        {
            // A 15 by 15 signal holds a single 1 at its centre, (7,7).
            var dot = new SgSignal<float>(15, 15);
            dot.Set(7, 7, 1f);
            // Passed in as null by ref, so PowerFuzz has to assign the result before Get is called
            // on it.
            SgSignal<float> blurred = null;
            SgConvolve.PowerFuzz(ref blurred, dot, 0.5f);
            // The cell three to the right of the centre must come out dimmer than the centre.
            Assert.True(blurred.Get(7, 7) > blurred.Get(10, 7));
        }
    }
}
