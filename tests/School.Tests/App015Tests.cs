// Tests of 015's app-level jobs (demo mode, products, save files, stickers, books, expressions): one per job, through
// the classes as their installers bind them.
using TalreLin.Analytics;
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
    public class App015Tests : EngineTest
    {
        public App015Tests() : base(RepoPath("027_TalreLinAnalytics/Resources")) { }

        static Product NewProduct(string name, ProductEnvironmentSettings env = null)
        {
            var product = Serialized(ScriptableObject.CreateInstance<Product>(), "productName", name);
            return env == null ? product : Serialized(product, "environmentSettings", env);
        }

        [Fact]
        public void DemoMode_FromTheMenuSettings_EndsWhenTheAccountReceivedTheEndTreatment()
        {
            var container = new DiContainer();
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
            bool completed = true;
            DemoManager.HasCompletedDemoQuery(treatments).Subscribe(c => completed = c);
            Assert.False(completed);
            treatments.ReportTreatment($"DBSchool.Demo{AppInfoUtility.GetVersionMajor()}.End");
            DemoManager.HasCompletedDemoQuery(treatments).Subscribe(c => demo.UserHasCompletedDemo = c);
            Assert.False(demo.IsDemoMode);

            treatments.SetAccountID("teacher-2");
            DemoManager.HasCompletedDemoQuery(treatments).Subscribe(c => completed = c);
            Assert.False(completed);
        }
    
        [Fact]
        public void ExpressionHumanizer_WritesNumbersAsWordsAndParenthesisesOnlyWherePrecedenceNeedsIt()
        {
            var expression = new Expression("(3+4)*x");
            Assert.Equal("(3+4)*x", expression.Humanize());
            Assert.Equal("(three + four) * ?", expression.Humanize(DisplayTypeEnum.Words, new CultureInfo("en"), ExpressionDisplayTypeOptions.ReplaceVariablesByQuestionMarks));
            Assert.Equal("3+4*5", new Expression("3+4*5").Humanize());
        }
    }
}
