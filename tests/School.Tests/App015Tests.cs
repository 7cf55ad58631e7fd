// Tests of 015's app-level jobs (demo mode, product configs, session codes, expressions): one per job, through
// the classes as their installers bind them.
using System;
using TalreLin.Analytics;
using TalreLin.School.Activities.Customer_Quiz;
using TalreLin.School.Core.Configs;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Demo;
using TalreLin.School.Products;
using TalreLin.School.Utilities;
using TalreLin.Treatments;
using System.Globalization;
using Humanizer;
using UniRx;
using UnityEngine;
using valrovia.Expressions;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// Each test wires the app services by hand into a fresh Zenject container, so no scene is
    /// needed.
    /// </summary>
    public class App015Tests : EngineTest
    {
        /// <summary>
        /// Hands the analytics package's resources folder to the engine test base for these tests.
        /// </summary>
        public App015Tests() : base(RepoPath("027_TalreLinAnalytics/Resources")) { }

        /// <summary>
        /// Builds a Product asset in memory and writes its serialized productName.
        /// environmentSettings is written only when settings are passed; otherwise the asset keeps
        /// its default.
        /// </summary>
        static Product NewProduct(string name, ProductEnvironmentSettings env = null)
        {
            var product = Serialized(ScriptableObject.CreateInstance<Product>(), "productName", name);
            return env == null ? product : Serialized(product, "environmentSettings", env);
        }

        [Fact]
        public void DemoMode_FromTheMenuSettings_EndsWhenTheAccountReceivedTheEndTreatment()
        {
            var container = new DiContainer();
            // hasDemo on the product and isDemoMode in the installer settings are both set, and
            // the test then expects demo mode to be on.
            var product = NewProduct("School", new ProductEnvironmentSettings { hasDemo = true });
            container.Bind<IProductInfo>().FromInstance(product);
            container.Bind<ProductEnvironmentSettings>().FromInstance(product.EnvironmentSettings);
            container.Bind<DemoManager>().AsSingle();
            container.BindInstance(new DemoManagerInstaller.Settings { isDemoMode = true });
            DemoManagerInstaller.Install(container);

            var demo = container.Resolve<DemoManager>();
            Assert.True(demo.IsDemoMode);

            var treatments = container.Resolve<TreatmentsManager>();
            treatments.SetAccountID("teacher-1");
            // completed starts as true, so the later False check proves the query really emitted
            // false, and emitted it synchronously on Subscribe.
            bool completed = true;
            DemoManager.HasCompletedDemoQuery(treatments).Subscribe(c => completed = c);
            Assert.False(completed);
            // The end treatment's name carries the app's major version, so only the current major
            // version's end counts.
            treatments.ReportTreatment($"DBSchool.Demo{AppInfoUtility.GetVersionMajor()}.End");
            // Feeding the query result into UserHasCompletedDemo is what turns IsDemoMode off.
            DemoManager.HasCompletedDemoQuery(treatments).Subscribe(c => demo.UserHasCompletedDemo = c);
            Assert.False(demo.IsDemoMode);

            // A second account has no end treatment, so the query reports false again: completion
            // is tracked per account.
            treatments.SetAccountID("teacher-2");
            DemoManager.HasCompletedDemoQuery(treatments).Subscribe(c => completed = c);
            Assert.False(completed);
        }
    
        [Fact]
        public void ExpressionHumanizer_WritesNumbersAsWordsAndParenthesisesOnlyWherePrecedenceNeedsIt()
        {
            var expression = new Expression("(3+4)*x");
            // Humanize with no arguments keeps the digits and the parentheses the expression
            // needs.
            Assert.Equal("(3+4)*x", expression.Humanize());
            // Words mode spells the numbers in English, puts spaces around the operators, and
            // shows the variable as "?".
            Assert.Equal("(three + four) * ?", expression.Humanize(DisplayTypeEnum.Words, new CultureInfo("en"), ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks));
            // Multiplication binds tighter than addition, so 3+4*5 is written with no parentheses.
            Assert.Equal("3+4*5", new Expression("3+4*5").Humanize());
        }
    }

    /// <summary>The product the app runs as, bound by ProductInstaller from the shipped School product.</summary>
    public class App015ProductTests : EngineTest
    {
        /// <summary>
        /// Loads the resource folders of the account services, analytics, school and localization
        /// packages, so that the shipped product and what it refers to can be loaded.
        /// </summary>
        public App015ProductTests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("027_TalreLinAnalytics/Resources"), RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources")) { }

        /// <summary>
        /// Loads the shipped School product asset and lets ProductInstaller bind the product
        /// services around it. Each test then adds the manager it checks.
        /// </summary>
        static DiContainer ProductContainer()
        {
            var container = new DiContainer();
            container.BindInstance(UnityEngine.Resources.Load<Product>("School/Product"));
            ProductInstaller.Install(container);
            return container;
        }

        [Fact]
        public void ActivityConfigs_AreReadFromTheProductBeforeTheCommonResources()
        {
            var container = ProductContainer();
            container.BindInterfacesAndSelfTo<ConfigManager>().AsSingle();
            var configs = container.Resolve<ConfigManager>();
            // Initialize must run before IsPresent and LoadConfig are used.
            configs.Initialize();

            Assert.True(configs.IsPresent("Customer_Quiz_1") && configs.IsPresent("CountingJump_MiniGame_1"));
            // The raw CSV is cleaned and parsed into CustomerQuizConfig rows. The shipped file's
            // first row has a MaxPrice of 9.
            Assert.Equal(9f, AppUtils.CSVToConfig<CustomerQuizConfig>(AppUtils.CleanCSVFile(configs.LoadConfig("Customer_Quiz_1")))[0].MaxPrice);
            // LoadConfig returns the raw text, whose header row separates its columns with
            // semicolons.
            Assert.StartsWith("ValueMax;NbPlatform", configs.LoadConfig("CountingJump_MiniGame_1"));
            // An unknown config name throws InvalidOperationException from the config manager. An
            // unknown product resource throws ProductResourceNotFoundException from the loader.
            Assert.Throws<InvalidOperationException>(() => configs.LoadConfig("Missing_Quiz_1"));
            Assert.Throws<ProductResourceNotFoundException>(() => container.Resolve<IProductResourceLoader>().LoadProduct<TextAsset>("Missing"));
        }

        [Fact]
        public void SessionCodes_NameTheCurriculumsSessionsAndFindThemBack()
        {
            var container = ProductContainer();
            container.BindInterfacesAndSelfTo<SessionCodeManager>().AsSingle();
            var codes = container.Resolve<SessionCodeManager>();

            // Code 121 is read digit by digit to find the session "Adding", and its code is
            // written back as "1.2.1".
            var session = codes.GetSessionFromCode(121);
            Assert.Equal("Adding", session.Name);
            Assert.Equal("1.2.1", codes.GetCodeFromSessionInfo(session));
            // A code with no matching session returns null rather than throwing.
            Assert.Null(codes.GetSessionFromCode(123));
        }
    }
}
