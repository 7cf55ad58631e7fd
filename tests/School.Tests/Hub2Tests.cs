// Tests of 015's hub digipad: codes typed on the skin's keys, checked by the DigicodeManager as the hub scene holds it.
using System.Collections.Generic;
using TalreLin.AccountServices.Localization;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.Analytics;
using TalreLin.School.App.Installers;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Hub;
using TalreLin.School.Hub.Digipad;
using TalreLin.School.Hub.Navigation;
using TalreLin.School.Hub.StateMachineBehaviour;
using TalreLin.School.Products;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VALROVIA.Glocalization;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class Hub2Tests : EngineTest
    {
        public Hub2Tests() : base(RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources")) { }

        static T Child<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        [Fact]
        public void Digipad_TurnsTeacherModeOnOnlyForTheAskedCodeAndRefusesAnUnknownSessionCode()
        {
            var hub = new DiContainer();
            hub.BindInstance(Resources.Load<Product>("School/Product"));
            ProductInstaller.Install(hub);
            hub.BindInterfacesAndSelfTo<SessionCodeManager>().AsSingle();
            var teacher = new TeacherMode(null, new TeacherMode.Settings { codes = new[] { 4711 } });
            hub.BindInstance(teacher);
            MemoryDataStorageInstaller.Install(hub);
            hub.BindInterfacesAndSelfTo<StatusManager>().AsSingle();
            hub.Bind<IAnalytics>().To<DebugLogAnalytics>().AsSingle();
            var glocalization = (GlocalizationScriptableInstaller)Resources.Load("Glocalization/GlocalizationScriptableInstaller");
            hub.Inject(glocalization);
            glocalization.InstallBindings();
            LegacyLocalizationManagerInstaller.Install(hub);
            hub.Resolve<LegacyLocalizationManager>();
            hub.Instantiate<InitializableManager>().Initialize();
            // The hub scene's HubConfigAssetBundleMonoInstaller loads the product's art bundle.
            HubConfigAssetBundleInstaller.Install(hub, hub.Resolve<HubConfig>(), hub.Resolve<IProductResourceLoader>());

            // The digipad's animator (shown by the navigator), its state behaviour, and the scene's fields.
            var animator = Child<Animator>("Animator");
            var enter = ScriptableObject.CreateInstance<StateMachineEventTrigger>();
            enter.StateEnter = new UnityEvent();
            Serialized(animator, "m_Behaviours", new List<UnityEngine.StateMachineBehaviour> { enter });
            var navigator = Child<NavigationManager>("Navigation");
            navigator.gameObject.SetActive(false);
            Serialized(navigator, "m_digipadShower", animator);
            hub.Inject(navigator);
            var digicode = Child<DigicodeManager>("Digicode");
            var container = Child<RectTransform>("Container");
            var code = Child<RectTransform>("Code");
            var magnifier = Child<EventTrigger>("Magnifier");
            var fields = new Dictionary<string, object> { ["navigator"] = navigator, ["digipadAnimator"] = animator, ["digipadAnim"] = animator,
                ["nbDigitSession"] = 3u, ["nbDigitProf"] = 4u, ["autoVerifySession"] = true, ["autoVerifyProf"] = true, ["codeDisplayer"] = code,
                ["digipadContainer"] = container, ["magnifierMainScreenTrigger"] = magnifier, ["explanation"] = Child<Text>("Explanation"),
                ["validateContour"] = Child<Image>("Contour"), ["validate"] = Child<Image>("Validate") };
            foreach (var field in fields)
                Serialized(digicode, field.Key, field.Value);
            hub.Inject(digicode);
            Player.Frame();
            digicode.Init(null);
            var errors = 0;
            digicode.CallbackOnError += () => errors++;
            var keys = container.Find("DigiPad");
            void Type(params int[] digits)
            {
                foreach (var digit in digits)
                    keys.GetChild(digit).GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(null));
            }

            magnifier.OnPointerClick(new PointerEventData(null));
            Assert.True(digicode.DigipadVisible);
            digicode.SetProfCode(true);
            Type(4, 7, 1, 2, 5);
            Assert.Equal(1, errors);
            Assert.False(teacher.Active);
            Assert.Equal(4, code.childCount);
            digicode.DeleteLastAdded();
            Type(1);
            Assert.True(teacher.Active);
            Assert.False(digicode.DigipadVisible);
            Player.Frame();
            Assert.Equal(0, code.childCount);

            // Back on session codes: no session has chapter 9.
            Type(9, 1, 1);
            Assert.Equal(2, errors);
        }
    }
}
