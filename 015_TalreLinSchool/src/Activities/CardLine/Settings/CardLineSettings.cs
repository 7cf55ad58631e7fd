/*
 * Groups the settings objects of the card line components in one asset, and an installer binds
 * each of them into the Zenject container so components receive them by type.
 */
using TalreLin.School.Activities.CardLine.CardLine;
using TalreLin.School.Activities.CardLine.Card.View;
using TalreLin.School.Activities.CardLine.Card.View.Deck;
using TalreLin.School.Activities.CardLine.Game;
using TalreLin.School.Activities.CardLine.Game.Level.View;
using TalreLin.School.Activities.CardLine.Quiz;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Settings {
    [CreateAssetMenu(fileName = "CardLineSettings", menuName = "We Want To Create/CardLine/Settings")]
    public class CardLineSettings : ScriptableObject {
        public CardLineGame.Settings cardLineGameSettings;
        public CardLineViewManager.Settings cardLineViewSettings;
        public CardLineQuiz.Settings cardLineQuizSettings;
        public CardViewManager.Settings cardViewManagerSettings;
        public CardView.Settings cardViewSettings;
        public LevelViewSystem.Settings levelViewSystemSettings;
        public CardDeck.Settings cardDeckSettings;

        /// <summary>
        /// Yields the seven settings objects; the installer binds each by its runtime type, so no
        /// two may share a type.
        /// </summary>
        public IEnumerable<object> GetSettings() {
            yield return cardLineGameSettings;
            yield return cardLineQuizSettings;
            yield return cardLineViewSettings;
            yield return cardViewSettings;
            yield return cardDeckSettings;
            yield return cardViewManagerSettings;
            yield return levelViewSystemSettings;
        }
    }

    public class CardLineSettingsInstaller : MonoInstaller {
        [SerializeField] private CardLineSettings settings;

        public override void InstallBindings() {
            foreach (object setting in settings.GetSettings()) {
                // Each setting is bound as a single instance of its own type, which
                // [InjectOptional] Settings fields such as CardLineGame.settings then receive in
                // place of their serialized value.
                Container.Bind(setting.GetType()).FromInstance(setting).AsSingle();
            }
        }
    }
}
