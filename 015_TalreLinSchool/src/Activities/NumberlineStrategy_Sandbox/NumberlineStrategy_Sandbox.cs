/*
 * Sandbox controller that pushes a NumberlineStrategySandboxConfig into the injected number line.
 * ComputeConfig runs the base processing first. It then copies the sign flag to both display
 * components and writes the bounds and start values into the controller's born parameters. It
 * resets the number line manager last, after every parameter is written.
 */
using TalreLin.School.Core.Activities.Sandbox;
using UnityEngine;
using Zenject;
using VALROVIA.NumberLine;
using VALROVIA.NumberLine.Strategy.Snap;
using System;

namespace TalreLin.School.Activities.NumberlineStrategy_Sandbox
{
  public class NumberlineStrategy_Sandbox : ActivitySandboxController<NumberlineStrategySandboxConfig>
  {
    [Inject] private INumberLineController numberLineController;
    [Inject] private NumberLineManager numberLineManager;

    [SerializeField] private ShowSignModifier showSignModifier;
    [SerializeField] private NumberLineSplineManager numberLineSplineManager;
    [SerializeField] private SplineManagerParametersApplier splineManagerParametersApplier;

    public override void ComputeConfig(NumberlineStrategySandboxConfig config)
    {
      base.ComputeConfig(config);

      showSignModifier.displaySplineValueSign = config.ShowSigns;
      splineManagerParametersApplier.displayValueSign = config.ShowSigns;

      INumberLineBornParameters numberLineBornParameters = numberLineController.NumberLineBornParameters;
      numberLineBornParameters.BornMinMaxTenPower = config.UseTenPowerMinMax;
      numberLineBornParameters.BornMinMaxValue = config.UseValueMinMax;
      // Bounds are written only when enabled; if disabled, the born parameters keep the bounds
      // they already held. The start ten power and start position are always written.
      if (config.UseTenPowerMinMax)
      {
        numberLineBornParameters.MinimumTenPower = config.TenPowerMin;
        numberLineBornParameters.MaximumTenPower = config.TenPowerMax;
      }
      numberLineBornParameters.StartTenPower = config.StartTenPower;

      if (config.UseValueMinMax)
      {
        numberLineBornParameters.MinimumOriginPosition = config.ValueMin;
        numberLineBornParameters.MaximumOriginPosition = config.ValueMax;
      }

      numberLineBornParameters.StartPosition = config.StartPosition;

      numberLineManager.Reset();
    }

    private double GetStartPosition(double _lineValue)
    {
      // Example: a value of 5, a zoomed step of 2 and a ten power of 1 give -5 * 2 / 10 = -1.
      return (-_lineValue) * numberLineController.GraduationStepZoomed / Math.Pow(10, numberLineController.GradutationTenPower);
    }
  }
}
