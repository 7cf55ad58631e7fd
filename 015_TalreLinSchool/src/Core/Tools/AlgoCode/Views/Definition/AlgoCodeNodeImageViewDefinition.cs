/*
 * Definition component that styles image operands. When a definition's initializers run on a new
 * view, it copies its sprite and colour onto the view if that view is an AlgoCodeOperandImage, and
 * leaves other views unchanged. The colour defaults to white.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.AlgoCode.Views.Definition
{
    public class AlgoCodeNodeImageViewDefinition : AlgoCodeNodeViewDefinitionComponent, IAlgoCodeNodeViewInitializer<AlgoCodeOperandImage>
    {
        [SerializeField]
        public Sprite image;

        [SerializeField]
        public Color color = Color.white;

        public Sprite Image => image;

        public Color Color => color;

        public void Initialize(IAlgoCodeNodeView nodeView)
        {
            if (nodeView is AlgoCodeOperandImage opImage)
                Initialize(opImage);
        }

        public void Initialize(AlgoCodeOperandImage node)
        {
            node.Image = image;
            node.Color = color;
        }
    }

}
