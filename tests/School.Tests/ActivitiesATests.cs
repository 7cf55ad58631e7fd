using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalreLin.School.Activities.AlgoDraw_Quiz;
using TalreLin.School.Activities.BigNoomsBlitz_Quiz;
using TalreLin.School.Activities.Calligraphy_Quiz.Scripts;
using TalreLin.School.Activities.CardLine.Card.Bundles;
using TalreLin.School.Activities.CardLine.Card.Model;
using TalreLin.School.Activities.CardLine.Card.View;
using TalreLin.School.Activities.CardLine.Card.View.Deck;
using TalreLin.School.Activities.CardLine.Quiz;
using TalreLin.School.Activities.CountingShape2_Quiz;
using TalreLin.School.Activities.CountingShape_Quiz;
using TalreLin.School.Activities.Equation_Quiz;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using VALROVIA.Glocalization;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>015 Activities A to Cu: the parts of the activities that run without their scenes.</summary>
    public class ActivitiesATests : EngineTest
    {
        /// <summary>
        /// Gives the engine test the glocalization resources folder, which is where the card-line
        /// test later loads its scriptable installer from.
        /// </summary>
        public ActivitiesATests() : base(RepoPath("024_VALROVIAGlocalization/Resources")) { }

        /// <summary>Parses a config table the way ActivityController.ConfigFromString does.</summary>
        static List<C> Configs<C>(string csv) where C : IConfig, new() => AppUtils.CSVToConfig<C>(AppUtils.CleanCSVFile(csv));

        [Fact]
        public void ActivityConfigsAreReadFromTheirCsvRows()
        {
            // The header row names the columns and semicolons separate the fields. The quoted
            // "0,5" must come back as 0.5, so a decimal comma inside quotes survives the split.
            // "true"/"false" fill the bool, and enum names such as OnSuccess map to their values.
            var cardLine = Configs<CardLineQuizConfig>("CardType;CardCount;MinValue;MaxValue;Timer;Round;VerificationModeOverride\nnumber;5;\"0,5\";20;30;true;OnSuccess\nmoney;3;1;9;0;false;AsIs");
            Assert.Equal(2, cardLine.Count);
            Assert.Equal(0.5f, cardLine[0].MinValue);
            Assert.Equal(CardVerificationModeOverride.OnSuccess, cardLine[0].VerificationModeOverride);
            Assert.True(cardLine[0].Round && !cardLine[1].Round);
            // The equation quiz reads its input kind without regard to case.
            Assert.Equal(EquationQuizConfig.InputType.Pipe, Configs<EquationQuizConfig>("Input\npipe")[0].CurrentInputType);
            // The header has two columns but the row has one field ("3"). The parser is expected
            // to throw FormatException rather than leave Layout at its default.
            Assert.Throws<FormatException>(() => Configs<CalligraphyQuizConfig>("Number;Layout\n3"));
            // The drawing quiz's target board must be a shipped asset.
            var algoDraw = Configs<AlgoDrawQuizConfig>("DrawBoard;Code\nBoards/Missing;Sequence()")[0];
            // Parsing accepts this row. The missing board only shows up when Initialize resolves
            // the DrawBoard path, which must throw ArgumentException.
            Assert.Throws<ArgumentException>(() => algoDraw.Initialize());
        }

        [Fact]
        public void CardLineDealsANumberDeckAndChecksTheLineOrder()
        {
            // The installer asset is read from the resources folder given to the base constructor.
            var glocalization = (GlocalizationScriptableInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            // Installers are added as components, so the scene context can run them as
            // MonoInstallers.
            var installers = new MonoInstaller[] { new GameObject("cards").AddComponent<CardManagerInstaller>(), new GameObject("bundles").AddComponent<CustomCardBundlesInstaller>() };
            // Creating the context on the active scene installs the glocalization, card and bundle
            // bindings before Resolve, as a scene would.
            var cards = SceneContext.Create(SceneManager.GetActiveScene(), c => { c.ScriptableObjectInstallers = new[] { glocalization }; c.Installers = installers; })
                .Container.Resolve<CardManager>();

            // No bundle has been set yet, so dealing must throw InvalidOperationException instead
            // of returning an empty deck.
            Assert.Throws<InvalidOperationException>(() => cards.GetRandomDeck(3));
            cards.SetCardBundle(cards.LoadCardBundle("number_1_20"));
            var deck = cards.GetRandomDeck(5);
            // Five distinct values drawn from the 1 to 20 bundle show that a random deck draws
            // without repeats.
            Assert.Equal(5, deck.Select(c => c.value).Distinct().Count());
            Assert.All(deck, c => Assert.InRange(c.value, 1f, 20f));
            // Ascending order passes and descending order fails, so the line is checked smallest
            // first.
            Assert.True(cards.IsDeckOrdered(deck.OrderBy(c => c.value).ToList()));
            Assert.False(cards.IsDeckOrdered(deck.OrderByDescending(c => c.value).ToList()));

            // Times tables 2 to 3: eleven cards each, whether shown as product or result.
            Assert.Equal(22, cards.LoadCardBundle("multiplication_2_3").Cards.Count);
            // A word-number bundle holds no cards of its own and still makes any card of its range.
            Assert.Equal(3f, cards.LoadCardBundle("numberword_1_5").GetCard(3f).value);
            // An unknown bundle name throws ArgumentException; it does not return null.
            Assert.Throws<ArgumentException>(() => cards.LoadCardBundle("planets"));
        }

        [Fact]
        public void CardsInDifferentUnitsAreOrderedOnOneScale()
        {
            // Two units are written into the private field: cm with factor 1 and m with factor
            // 100.
            var units = ScriptableObject.CreateInstance<TalreLin.UnitSystem.UnitSystem>();
            Serialized(units, "units", new List<TalreLin.UnitSystem.UnitSystem.Unit> { new() { name = "cm", factor = 1 }, new() { name = "m", factor = 100 } });
            // The bundle gets this unit system through its private field, so IsDeckOrdered can
            // compare cards across units.
            var bundle = Serialized(ScriptableObject.CreateInstance<CardBundle>(), "unitSystem", units);
            var metre = new Card { value = 1, unit = "m" };
            // On one scale these read 90, 100 and 120, so the mixed-unit line is ascending.
            Assert.True(bundle.IsDeckOrdered(new[] { new Card { value = 90, unit = "cm" }, metre, new Card { value = 120, unit = "cm" } }));
            // 120 cm followed by 1 m reads 120 then 100, which is out of order.
            Assert.False(bundle.IsDeckOrdered(new[] { new Card { value = 120, unit = "cm" }, metre }));
        }

        [Fact]
        public void BigNoomsBlitzTakesTheUnitsOfAWholeTensSubtractionOffItsLastTenRod()
        {
            // 40 - 7 on the rods: 33 stays shown.
            var container = new DiContainer();
            // The left box holds four Nums rods of 10 each, for 40 in total.
            var left = new GameObject("left").AddComponent<ValuableRod>();
            for (int i = 0; i < 4; i++)
            {
                var rod = new GameObject("rod").AddComponent<Nums>();
                // Each rod needs its instantiator, root, material and ten 1×1 textures before
                // SetValue can build its display.
                Serialized(Serialized(Serialized(Serialized(rod, "instantiator", container), "m_Root", new GameObject("root")),
                    "m_NumMat", new Material(Shader.Find("rod"))), "m_LTex", Enumerable.Range(0, 10).Select(_ => new Texture2D(1, 1)).ToList());
                rod.SetValue(10);
                rod.transform.SetParent(left.transform);
                // The rod is both parented under the box and listed in LNums, so the subtraction
                // can find it either way.
                left.LNums.Add(rod);
            }
            var right = new GameObject("right").AddComponent<ValuableRod>();
            var quizObject = new GameObject("quiz");
            // The object is deactivated before AddComponent so the quiz's Awake does not run
            // before its private fields are written.
            quizObject.SetActive(false);
            var quiz = quizObject.AddComponent<BigNumsEclair>();
            // The left box's value is 40 and the right box's value is 7, written straight into
            // m_Value.
            Serialized(Serialized(Serialized(quiz, "instantiator", container), "m_BoxLeft", Serialized(left, "m_Value", 40f)), "m_BoxRight", Serialized(right, "m_Value", 7f));
            var actions = new ActionMgr();
            // The private method returns the subtraction animation as an ActionBase, which is
            // queued on a fresh ActionMgr.
            actions.Add((ActionBase)typeof(BigNumsEclair).GetMethod("AnimVerifSoustractionNums", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(quiz, null));
            // At most 600 frames are run, stopping as soon as the queue is empty. A stuck
            // animation then fails the assertion instead of looping forever.
            for (int frames = 0; frames < 600 && actions.GetNbAction() > 0; frames++)
            {
                Player.Frame();
                actions.Update();
            }
            // Each rod's IntValue is summed after the animation; 40 - 7 must leave 33.
            Assert.Equal(33, left.GetComponentsInChildren<Nums>().Sum(rod => rod.IntValue));
        }

        [Fact]
        public void CountingShape2ExplainsAFractionQuestionWithACardOfTheRightAnswer()
        {
            // A fraction question hid the number to count, which still shows an earlier question's 5.
            var number = new GameObject("number").AddComponent<CountingShapeShowNum>();
            // A TextMesh child gives the number display somewhere to write its 5.
            new GameObject("text").AddComponent<TextMesh>().transform.SetParent(number.transform);
            number.SetNumber(5);
            number.gameObject.SetActive(false);
            var game = new GameObject("game").AddComponent<CountingShape2Game>();
            game.m_NumberToCount = number;
            game.instantiator = new DiContainer();
            // An object named Resolution with five NumBoxSgl children is what Init receives.
            var resolution = new GameObject("Resolution");
            for (int i = 0; i < 5; i++)
                new GameObject("NumBoxSgl" + i).transform.SetParent(resolution.transform);
            var error = new CountingShape2ShowError();
            error.Init(game, resolution);
            // The good answer is set to 8 and then the private state method runs. The card held in
            // m_TheCard must be active and read "8", not the hidden display's 5.
            typeof(CountingShape2ShowError).GetMethod("StartStateShowGoodAnswer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Serialized(error, "m_GoodAnswer", 8), null);
            var card = (GameObject)typeof(CountingShape2ShowError).GetField("m_TheCard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(error);
            Assert.True(card.activeSelf);
            Assert.Equal("8", card.GetComponentInChildren<TextMesh>().text);
        }

        [Fact]
        public void CalligraphyLevelCardsAreLaidOutInsideTheAreaWithoutOverlap()
        {
            // Two line types are split by '|' but only one Size is given. InfoLevel receives '|'
            // as its separator.
            var config = Configs<CalligraphyQuizConfig>("Number;Layout;Tips;LineType;Size\n7;1;x;Full|Dot;Medium")[0];
            var level = new InfoLevel(config, new[] { '|' });
            // The missing size is Medium, and of two equal sizes the first is raised so that the cards differ.
            Assert.Equal(new[] { SizeType.Big, SizeType.Medium }, level.m_LCardSize);

            // Placements are rectangles in unit space. Each must lie within 0..1 on both axes, and
            // no pair may overlap.
            var layout = new LayoutMgr();
            layout.SetLayout(level);
            var cards = layout.GetPlacement();
            Assert.Equal(2, cards.Count);
            Assert.All(cards, r => Assert.True(r.xMin >= 0 && r.yMin >= 0 && r.xMax <= 1 && r.yMax <= 1, r.ToString()));
            for (int i = 0; i < cards.Count; i++)
                for (int j = i + 1; j < cards.Count; j++)
                    Assert.False(cards[i].Overlaps(cards[j]));

            // A drawing is centred on the origin with its larger side scaled to the given size before recognition.
            var strokes = new List<List<Vector2>> { new() { new Vector2(10, 10), new Vector2(10, 30) }, new() { new Vector2(20, 20) } };
            // The strokes span 20 in y (10 to 30) and 10 in x. The larger side is scaled to 2, so
            // the vertical stroke becomes 2 long, and the three points must sum to the origin.
            PointCloudOp.ResizeAndCenter(ref strokes, 2f);
            Assert.Equal(2f, strokes[0][1].y - strokes[0][0].y, 3);
            Assert.Equal(0f, strokes.SelectMany(s => s).Aggregate(Vector2.zero, (a, p) => a + p).magnitude, 3);
        }

        [Fact]
        public void CardLineCardDroppedOverTwoTargetDecksIsOfferedToTheFirstOnly()
        {
            // The child keeps its local layout, because worldPositionStays is false.
            Transform Part(string name, Transform parent) { var part = new GameObject(name, typeof(RectTransform)).transform; part.SetParent(parent, false); return part; }
            // Deck builds a horizontal CardDeck with Cards and Slots containers, 100×100 elements
            // and two slots, and places the given card in its Cards container.
            CardDeck Deck(string name, Transform card)
            {
                var deck = new GameObject(name, typeof(RectTransform)).AddComponent<CardDeck>();
                var (cards, slots) = (Part("Cards", deck.transform), Part("Slots", deck.transform));
                Serialized(Serialized(Serialized(deck, "cardContainer", cards), "slotContainer", slots), "layoutMode", CardDeck.LayoutMode.Horizontal);
                Serialized(Serialized(Serialized(deck, "elementSize", new Vector2(100, 100)), "cardSlot1", Part("Slot1", slots).gameObject.AddComponent<CardSlot>()), "cardSlot2", Part("Slot2", slots).gameObject.AddComponent<CardSlot>());
                card.SetParent(cards, false);
                return deck;
            }
            CardView Card() => new GameObject("Card", typeof(RectTransform)).AddComponent<CardView>();
            var dragged = Card();
            var source = Deck("Hand", dragged.transform);
            // The source deck sits at x = 500, while both target decks stay at the origin.
            source.transform.position = new Vector3(500, 0, 0);
            // Two target decks in the same place, each with one card: their left slots open under the same spot.
            var (line, house) = (Deck("Line", Card().transform), Deck("House", Card().transform));
            var manager = new GameObject("Decks").AddComponent<CardDeckManager>();
            // All three decks are registered, with transitions from the source added to line first
            // and then to house. Candidate operations are collected in a list.
            foreach (var deck in new[] { source, line, house }) manager.AddDeck(deck);
            manager.AddTransition(source, line);
            manager.AddTransition(source, house);
            var operations = new List<CardDeckOperation>();
            manager.onCandidateOperation += operations.Add;

            // Invokes the source deck's private drag handler of the given name, passing the
            // dragged card.
            void Raise(string drag) => typeof(CardDeck).GetMethod(drag, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, new object[] { dragged });
            Raise("OnCardBeginDrag");
            // At x = -100 the card lies over the left slot of both target decks at once.
            dragged.transform.position = new Vector3(-100, 0, 0);
            Raise("OnCardDrag");
            Raise("OnCardEndDrag");
            // Exactly one candidate is expected, and its target is line, the deck whose transition
            // was added first.
            Assert.Same(line, Assert.Single(operations).transition.target);
        }
    }
}
