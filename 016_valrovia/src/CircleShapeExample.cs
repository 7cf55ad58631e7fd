using UnityEngine;
using VALROVIA.FractionTool;
using VALROVIA.FractionTool.Circle;

public class CircleShapeExample : MonoBehaviour
{
    [SerializeField] private FractionController fractionController;
    [SerializeField] private CircleFractionable circle;

    // Start is called before the first frame update
    void Start()
    {
        // Both fields must be set in the inspector. The circle is handed over once.
        fractionController.SetFractionable(circle);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
