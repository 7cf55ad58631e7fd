/*
 * Quiz controller that turns a slice-numbers config into a wave of rods and scores answers from
 * wave events. ComputeConfig clears the wave container, builds rod data from the config,
 * instantiates the rod wave prefab and gives it the layout system. It then makes that prefab
 * instance the current wave. A wrong slice counts as a wrong answer, and the end of a wave sets
 * m_NextStep to 1 and counts as a right answer. Handlers are attached in StartInternal and
 * detached in OnDestroy.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Activities.SliceNumbers_Quiz.Layout;
using TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem;
using TalreLin.School.Activities.SliceNumbers_Quiz.WaveSystem;
using TalreLin.School.Core.Activities.Quiz;
using UnityEngine;
using Zenject;
using System.Linq;
using TalreLin.School.Utilities;
using TalreLin.UnitSystem;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.Quiz
{
	public class SliceGameAppQuiz : ActivityQuizController<SliceNumbersQuizConfig>
	{
		[Header("Dependencies")]
		[Inject] private IWaveSystem waveSystem;

		[SerializeField] private LayoutSystem layoutSystem;
		[SerializeField] private RodWave rodWavePrefab;
		[SerializeField] private SliceGameLevelData levelData;
		[SerializeField] private Transform waveContainer;
		[SerializeField] private RodSliceSystem rodSliceSystem;
		[SerializeField] private UnitSystem.UnitSystem[] unitSystems;

		protected override void StartInternal()
		{
			base.StartInternal();

			waveSystem.WaveEnd += OnWaveEnd;
			rodSliceSystem.onWrongSlice += OnWrongSlice;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			waveSystem.WaveEnd -= OnWaveEnd;
			rodSliceSystem.onWrongSlice -= OnWrongSlice;
		}

		private void OnWrongSlice()
		{
			WrongAnswer();
		}

		private void OnWaveEnd(Wave wave)
		{
			m_NextStep = 1;
			RightAnswer();
		}

		public override void ComputeConfig(SliceNumbersQuizConfig config)
		{
			waveContainer.DestroyChildren();
			waveSystem.SetCurrentWave(Parse(config));
		}

		private Wave Parse(SliceNumbersQuizConfig sliceConfig)
		{
			var rodWaveData = new RodWaveData();
			rodWaveData.rods = new List<RodData>();
			// Later steps index rods up to RodCount - 1, so exactly RodCount entries are created.
			for (int i = 0; i < sliceConfig.RodCount; i++)
			{
				rodWaveData.rods.Add(new RodData());
			}

			SetRodWaveDataValues(sliceConfig, rodWaveData);

			RodWave rodWave = instantiator.InstantiatePrefabForComponent<RodWave>(rodWavePrefab);
			rodWave.SetRodWaveData(rodWaveData);
			rodWave.SetLayoutSystem(layoutSystem);
			rodWave.transform.SetParent(waveContainer);

			return rodWave;
		}

		/// <summary>
		/// Fills the rods in three passes: size (prefab, min, max, layout), then target value, then
		/// gradation and units. It also rewrites fields of config itself, such as gradationUnit,
		/// the layout names and the bounds.
		/// </summary>
		private void SetRodWaveDataValues(SliceNumbersQuizConfig config, RodWaveData rodWaveData)
		{
			// this calls get from expression to verify correct input
			float valueFromExpression = -1f;
			bool hasValueFromExpression = false;
			bool hasFractionValueFromExpression = false;

			// set unit data
			UnitSystem.UnitSystem unitSystem = null;
			// The first unit system listing targetUnit is used. If none lists it, the rods get no
			// unit data.
			if (!string.IsNullOrEmpty(config.targetUnit))
			{
				var targetUnit = config.targetUnit;
				
				for (int i = 0; i < unitSystems.Length; i++)
				{
					if (!unitSystems[i].GetUnits().Contains(targetUnit)) continue;
					unitSystem = unitSystems[i];
					break;
				}

				if (unitSystem != null)
				{
					if (string.IsNullOrEmpty(config.gradationUnit) || !unitSystem.GetUnits().Contains(config.gradationUnit))
					{
						config.gradationUnit = config.targetUnit;
					}
				}
			}
			
			// An expression forces Uniform size and target layouts. Its value must lie within
			// MinTarget..MaxTarget, or an ArgumentException is thrown.
			if (!string.IsNullOrEmpty(config.ValueExpression))
			{
				hasValueFromExpression = true;
				valueFromExpression = config.GetValueFromExpression();
				config.TargetLayout = "Uniform";
				config.SizeLayout = "Uniform";

				// check for fractions
				if (config.ValueExpression.Contains("/") && valueFromExpression < 1)
				{
					// A fraction resets all bounds to 0..1, so an expression worth 0.75 passes the
					// range check.
					hasFractionValueFromExpression = true;
					
					config.MinTarget = 0;
					config.MaxTarget = 1;
					config.MinGradation = 0;
					config.MaxGradation = 1;
				}

				if (Mathf.Clamp(valueFromExpression, config.MinTarget, config.MaxTarget) != valueFromExpression)
				{
					throw new ArgumentException("Config expression has invalid parameters: " 
					    + config.MinTarget + " < " + config.ValueExpression + " < " + config.MaxTarget);
				}
			}

			// set rod size
			switch (config.SizeLayout)
			{
				case "Uniform":
					// With Traits on, the prefab number is MaxGradation, or 4 for fractions. With
					// Traits off, it is 4.
					var prefab = config.Traits ? 
						config.GetPrefabName(hasFractionValueFromExpression ? 4 : config.MaxGradation) 
						: config.GetPrefabName(4);
					rodWaveData.rods.ForEach(rod => rod.prefab = prefab);
					rodWaveData.rods.ForEach(rod => rod.min = config.MinGradation);
					rodWaveData.rods.ForEach(rod => rod.max = config.MaxGradation);
					rodWaveData.layout = UnityEngine.Random.Range(0f, 1f) < 0.5f ? RodWaveData.Layout.HorizontalCentered : RodWaveData.Layout.VerticalCentered;
					break;
				case "Stair":
					// Rod i gets prefab number i+1 and a max of MaxGradation*(i+1): with
					// MaxGradation 10 and three rods, the maxes are 10, 20 and 30.
					int scale = config.MaxGradation;
					int prefabNumber = 1;
					for (int i = 0; i < config.RodCount; i++)
					{
						var rod = rodWaveData.rods[i];
						rod.prefab = config.GetPrefabName(prefabNumber);
						rod.min = config.MinGradation;
						rod.max = config.MaxGradation + i * scale;

						prefabNumber++;
					}

					rodWaveData.layout = UnityEngine.Random.Range(0f, 1f) < 0.5f ? RodWaveData.Layout.HorizontalBottomAligned : RodWaveData.Layout.VerticalLeftAligned;
					if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
					{
						// Reversing happens before targets are assigned, so the stair just runs
						// the other way.
						rodWaveData.rods.Reverse();
					}
					break;
				case "Random":
					var availableScale = new List<int> {1, 2, 3, 4, 5};
					for (int i = 0; i < config.RodCount; i++)
					{
						// scalePercentage lies in [0, 1] and selects one of the five scales. For
						// example, 0.5 gives index 2, scale 3, prefab 3 and a max of 3 ×
						// MaxGradation.
						float scalePercentage = UnityEngine.Random.Range(0f, config.MaxGradation - config.MinGradation) /
						                        (config.MaxGradation - config.MinGradation);
						int scaleIndexValue = (int)Mathf.Clamp(availableScale.Count * scalePercentage, 0, availableScale.Count - 1);

						var rod = rodWaveData.rods[i];
						rod.prefab = config.GetPrefabName(availableScale[scaleIndexValue]);
						rod.min = config.MinGradation;
						rod.max = config.MaxGradation * availableScale[scaleIndexValue];
					}

					rodWaveData.layout = UnityEngine.Random.Range(0f, 1f) < 0.5f ? RodWaveData.Layout.HorizontalScattered : RodWaveData.Layout.VerticalScattered;
					break;
			}

			// set rod targets
			switch (config.TargetLayout)
			{
				case "Uniform":
					float value = 0;
					if (hasValueFromExpression)
					{
						value = valueFromExpression;
					}
					else
					{
						// Int Random.Range excludes the upper bound, so the +1 makes MaxTarget
						// reachable.
						value = UnityEngine.Random.Range(config.MinTarget, config.MaxTarget + 1);
					}
					
					foreach (var rod in rodWaveData.rods)
					{
						rod.value = value;

						if (hasValueFromExpression)
						{
							rod.valueExpression = config.ValueExpression;
						}
						else
						{
							// Without an expression, the shared value stays strictly inside the
							// rod: with a gradation of 0..10, a value of 10 becomes 9.
							rod.value = Mathf.Clamp(rod.value, config.MinGradation + 1, config.MaxGradation - 1);
						}
					}
					break;
				case "Stair":
					var offset = rodWaveData.rods[0].min;
					foreach (var rod in rodWaveData.rods)
					{
						// For a rod of 0..20 with MaxTarget 15, the draw spans 1..19, is clamped
						// to 1..14 and is then rounded to a whole number.
						rod.value = UnityEngine.Random.Range(offset + 1f, rod.max - 1);
						rod.value = Mathf.Clamp(rod.value, config.MinGradation + 1, config.MaxTarget - 1);
						rod.value = Mathf.Round(rod.value);
					}
					break;
				case "Random":
					foreach (var rod in rodWaveData.rods)
					{
						rod.value = UnityEngine.Random.Range(rod.min + 1, rod.max - 1);
						rod.value = Mathf.Clamp(rod.value, config.MinTarget, config.MaxTarget);
					}
					break;
			}

			// set gradation
			if (config.GradationType != "Extremes" &&
			    config.GradationType != "Half")
			{
				rodWaveData.layout = RodWaveData.Layout.HorizontalCentered;
			}
			foreach (var rod in rodWaveData.rods)
			{
				// Ticks come from each rod's own min and max, so they scale with Stair and Random
				// rod lengths.
				rod.gradation = config.GetGradation(rod.min, rod.max);
				
				if (unitSystem != null)
				{
					rod.unitSystem = unitSystem;
					rod.targetUnit = config.targetUnit;
					rod.gradationUnit = config.gradationUnit;
				}
			}
		}
	}
}
