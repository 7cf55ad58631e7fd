/*
 * Builds a BkBasket with ten models and a replacement BasketOpen sound in Awake. It exposes itself
 * through the static Inst and opens the basket for the addition or subtraction of two numbers on
 * request.
 */
namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript {
    using UnityEngine;
    using VALROVIA.Basket;
    public class ScBasketTest : MonoBehaviour {
        public static ScBasketTest Inst;
        private BkBasket m_Basket;
        private void Awake() {
            // Inst is overwritten on each Awake, so the last instance to wake is the one reached
            // through it.
            Inst = this;
            m_Basket = new BkBasket();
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
            m_Basket.ChangeSound("BasketOpen", "BkSound/RecoUnknown");
        }
        // Update is called once per frame
        private void Update() {
            // NbrSoundMgr is pumped once per frame from here.
            NbrSoundMgr.Update();
        }
        public void OpenBasket(int number1, int number2, bool IsAddition, BkOption _Option) {
            // A false IsAddition opens subtraction with the same numbers and options.
            if(IsAddition == true) {
                m_Basket.OpenAddition(number1, number2, _Option);
            }
            else {
                m_Basket.OpenSubtraction(number1, number2, _Option);
            }
        }
    }
}
