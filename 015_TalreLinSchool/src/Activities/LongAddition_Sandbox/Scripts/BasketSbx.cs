/*
 * Runs the basket sandbox activity. Awake creates the basket. On start, the controller adds ten
 * models to the basket and subscribes OpenBasket to the open events of both launchers. After that,
 * either launcher can open the basket as an addition or a subtraction. Each frame the number sound
 * manager updates before the base update. StartInternal relies on m_Basket already existing,
 * because the models are added to the instance built in Awake.
 */
using UnityEngine;
using VALROVIA.Basket;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript;
using VALROVIA.Core;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts
{
    public class BasketSbx : ActivitySandboxController<LongAdditionSandboxConfig>
    {
        private BkBasket m_Basket;
        
        [SerializeField] BasketLauncher m_BkLauncher;
        [SerializeField] BasketFastLauncher m_BkFastLauncher;

        private void Awake() {
            m_Basket = new BkBasket();
        }

        protected override void StartInternal() {
            base.StartInternal();
            m_Basket.AddModel(new NoomModel());
            m_Basket.AddModel(new FishModel());
            m_Basket.AddModel(new StModelStone());
            m_Basket.AddModel(new GoldModel());
            m_Basket.AddModel(new BeeModel());
            m_Basket.AddModel(new FoodAModel());
            m_Basket.AddModel(new FoodBModel());
            m_Basket.AddModel(new FoodCModel());
            m_Basket.AddModel(new CandyModel());
            m_Basket.AddModel(new PlaceValueModel());
            // Both launchers go to the same handler, so the slow and fast launchers open the same
            // basket object.
            m_BkLauncher.m_OnOpen += OpenBasket;
            m_BkFastLauncher.m_OnOpen += OpenBasket;
        }

        public override void ComputeConfig(LongAdditionSandboxConfig config) {
            base.ComputeConfig(config);
        }

        protected override void UpdateInternal() {
            // Updates the sound manager before the base controller's update on every frame.
            NbrSoundMgr.Update();
            base.UpdateInternal();
        }


        /// <summary>
        /// Routes by IsAddition: true calls OpenAddition and false calls OpenSubtraction. Both
        /// numbers are passed in their given order and _Option is passed unchanged.
        /// </summary>
        public void OpenBasket(int number1, int number2, bool IsAddition, BkOption _Option)
        {
            if (IsAddition)
            {
                m_Basket.OpenAddition(number1, number2, _Option);
            }
            else
            {
                m_Basket.OpenSubtraction(number1, number2, _Option);
            }
        }

    }
}
