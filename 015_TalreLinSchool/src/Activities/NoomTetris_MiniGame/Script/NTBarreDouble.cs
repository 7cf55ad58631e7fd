/*
 * Builds a two-row piece: the base constructor lays nb blocks in row i with the given colour, then
 * nb more are added directly below in row i+1, coloured by NTColor.GetColorNoom(nb) instead.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script
{
    public class NTBarreDouble : NTBarreBase
    {
        public NTBarreDouble(int i, int j, int nb, GameObject _Model, NTGrid _Grid, Color _col, IInstantiator instantiator) : base(i, j, nb, _Model, _Grid, _col, instantiator)
        {
            for (int k = 0; k < nb; k++)
            {
                var Block = new NTBlock(i+1, j + k, _Model, NTColor.GetColorNoom(nb), _Grid, instantiator);
                m_LBlock.Add(Block);
            }
        }
    }
}
