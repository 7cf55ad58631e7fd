/*
 * A Nums variant that also serves as a model block, reporting its integer value as the model value
 * along with an inspector-set snap orientation and x flag. It shrinks its collider by 0.2 along
 * the length and sets it to 0.8 across.
 */
using TalreLin.School.Core.Tools.Model;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class ModelNums : Nums, IModelBlock
    {
        [SerializeField] private SnapOrientation snapOrientation = SnapOrientation.MIDDLE;
        [SerializeField] private bool isX;
        public SnapOrientation SnapOrientation => snapOrientation;
        public bool IsX => isX;

        int IModelBlock.ModelValue => IntValue;
        
        /// <summary>
        /// A null collider is skipped. Example: horizontal, size 5: size (4.8, 0.8, 1) centred at
        /// (2.5, 0, 0).
        /// </summary>
        public override void ComputeCollide_LL(BoxCollider _col, float _size)
        {
            if (_col != null)
            {
                Vector3 v3Size = Vector3.zero;

                if (m_IsVertival)
                {
                    v3Size = new Vector3(0.8f, _size - 0.2f, 1f);
                    _col.size = v3Size;
                    _col.center = new Vector3(0, _size * 0.5f, 0);
                }
                else
                {
                    v3Size = new Vector3(_size - 0.2f, 0.8f, 1f);
                    _col.size = v3Size;
                    _col.center = new Vector3(_size * 0.5f, 0, 0);
                }
            }
        }
    }
}
