/*
 * Keeps a valuable and its fence in step: setting the value pushes its integer to the fence, and
 * fence changes are written back, always with a maximum of 1000.
 */
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.Nums.NoomFence
{
    public class ValuableNoomFence : ValuableBase
    {
        [UnityEngine.SerializeField]
        private NoomFence noomFence;

        private void Awake()
        {
            noomFence.OnValueChange += HandleNoomValueChanged;
        }

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            // The passed maximum is not used; 1000 is always sent to the base.
            base.SetValue(_value, 1000);
            noomFence.SetValue(IntValue);
            // The child list is reset so that it holds only the fence's root view.
            m_LChild.Clear();
            m_LChild.Add(noomFence.RootView);
        }

        private void HandleNoomValueChanged(NoomFence noomFence)
        {
            // Writes through the base method, so the fence is not set again from its own change.
            base.SetValue(noomFence.Value, 1000);
        }
        void Destroy()
        {
            noomFence.OnValueChange -= HandleNoomValueChanged;

        }
    }
}
