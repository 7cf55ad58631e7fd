/*
 * Spawns Sushi objects from clicks or from a number typed into the control panel, which the pipe
 * registers with on Start. Each click raises a counter shown as a sprite and restarts a timer;
 * once timeThreshold seconds pass without another click, one sushi is built from the counter and
 * the counter is reset. In double mode the sushi takes multiplierValue and multiplicandValue, in
 * single mode the counter and 1. Each new sushi is announced through OnSushiCreated and, when
 * spawnPoint is set, flown from the creation point to the spawn point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalreLin.School.Core.Menus.ControlPanel;
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Pipes2D;
using TalreLin.School.Utilities;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Core.Tools.Pipes
{
	public class PipeSushi
		: MonoBehaviour
		, IPipe<Sushi>
		, ISushiCreator
	{
		[Inject]
		private ControlPanelInputPipeController inputPipeController;

		[Inject]
		private IInstantiator instantiator;

		[SerializeField]
		private List<Sprite> spritesNums = new List<Sprite>();

		[SerializeField]
		private Image imageMultiplier;

		[SerializeField]
		private Image imageMultiplicand;
		
		[SerializeField]
		private Image imageSimpleMult;

		[SerializeField]
		private float timeThreshold = 1f;
		
		[SerializeField]
		private Sushi sushiPrefab;
		
		[SerializeField]
		private GameObject particleEmptyPrefab;

		[SerializeField]
		private GameObject creationPoint;
		
		[SerializeField]
		private GameObject spawnPoint;

		[SerializeField]
		private GameObject doublePanel;

		[SerializeField]
		private GameObject simplePanel;

		private Coroutine spawnCoroutine;

		private int simpleMultValue;
		private int multiplierValue;
		private int multiplicandValue;
		private bool doubleEntry = true;

    	public event Action<IPipe> onClick;
		public event Action<Sushi> OnSushiCreated;
		
		public Vector3 CreationPoint
		{
			get
			{
				// z is forced to zero so spawned objects sit on the z = 0 plane whatever the depth
				// of the marker.
				Vector3 result = creationPoint.transform.position;
				result.z = 0f;
				return result;
			}
		}

    	public Type pipeType
		{
			get;
		}
		
		public bool UseNumericalInput => true;
		
		private void Start()
		{
			this.inputPipeController.Register(this);
			this.RefreshView();
		}

		public void OnClick()
		{
			this.onClick?.Invoke(this);
		}

		public void CreateNumByClick()
		{
			// The counter wraps by the sprite count; with ten sprites, nine plus one becomes zero.
			this.SetSimpleMultValue(this.simpleMultValue + 1);
			// Each click restarts the wait, so a quick burst of clicks yields a single sushi built
			// from the final counter.
			if (this.spawnCoroutine != null)
			{
				this.StopCoroutine(this.spawnCoroutine);
			}
			this.spawnCoroutine = this.StartCoroutine(this.SpawnCoroutine());
		}
		
		public void CreateNumsByInput(int val)
		{
			// Typed values bypass the modulo and the timer; in single mode a val of zero or less
			// produces only the empty effect.
			this.simpleMultValue = val;
			this.CreateSushi();
		}

		private IEnumerator SpawnCoroutine()
		{
			yield return new WaitForSeconds(this.timeThreshold);
			this.CreateSushi();
			this.simpleMultValue = 0;
			// Clearing the handle tells CreateNumByClick that no wait is pending.
			this.spawnCoroutine = null;
			yield break;
		}

		public void SetDoublePipeMode(bool _value)
		{
			// Switching mode clears all three values so nothing from the previous mode carries
			// over.
			this.multiplierValue = 0;
			this.multiplicandValue = 0;
			this.simpleMultValue = 0;
			this.doubleEntry = _value;
			this.RefreshView();
		}

		private void SetMultiplierValue(int _multiplier)
		{
			this.multiplierValue = _multiplier % this.spritesNums.Count;
			this.RefreshView();
		}

		private void SetMultiplicandValue(int _multiplicand)
		{
			this.multiplicandValue = _multiplicand % this.spritesNums.Count;
			this.RefreshView();
		}
		
		private void SetSimpleMultValue(int _mult)
		{
			this.simpleMultValue = _mult % this.spritesNums.Count;
			this.RefreshView();
		}

		private void RefreshFaceView( int _value, Image _image )
		{
			// Zero is drawn in black and any other value in white; _value must be below the sprite
			// count to index spritesNums.
			_image.color = _value > 0 ? Color.white : Color.black;
			_image.sprite = this.spritesNums[_value];
		}

		private void RefreshView()
		{
			this.doublePanel.SetActive(this.doubleEntry);
			this.simplePanel.SetActive(!this.doubleEntry);

			if (this.doubleEntry)
			{
				this.RefreshFaceView(this.multiplicandValue, this.imageMultiplicand);
			}
			else
			{
				this.RefreshFaceView(this.simpleMultValue, this.imageSimpleMult);
			}
		}

		private void CreateSushi()
		{
			// The sound plays on every attempt, including ones that only produce the empty effect.
			SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.4f, false);
			// A sushi needs both factors positive in double mode, or a positive counter in single
			// mode; anything else spawns the empty particle effect at the creation point.
			if ((doubleEntry && multiplicandValue > 0 && multiplierValue > 0) 
			    || (!doubleEntry && this.simpleMultValue > 0) )
			{
				// A positive counter wins even in double mode, giving counter times 1; a counter
				// of 4 yields values 4 and 1.
				if ( this.simpleMultValue > 0 )
				{
					CreateSushi(this.simpleMultValue, 1);
				}
				else
				{
					CreateSushi(multiplierValue, multiplicandValue);
				}
			}
			else
			{
				var effect = Instantiate(particleEmptyPrefab);
				effect.transform.position = CreationPoint;
			}	
			
			// The counter is cleared and the view refreshed after every attempt, whether or not a
			// sushi was made.
			SetSimpleMultValue(0);
		}

		private void CreateSushi(int _multiplier, int _multiplicand)
		{
			Sushi sushi = instantiator.InstantiatePrefabForComponent<Sushi>(this.sushiPrefab);
			sushi.transform.SetParent(null);
			sushi.transform.position = Vector3.zero;
			sushi.transform.localScale = Vector3.one;
			// A pipe turned 90 degrees about z gets SetIsVertical(false); any other angle keeps
			// the prefab's setting.
			if (Mathf.Approximately(this.transform.localEulerAngles.z, 90f))
			{
				sushi.SetIsVertical(false);
			}
			sushi.SetValues(_multiplier, _multiplicand);
			OnSushiCreated?.Invoke(sushi);
			
			if (this.spawnPoint != null)
			{
				StartCoroutine(this.SpawnSushi(sushi));
			}
		}

		private IEnumerator SpawnSushi(Sushi _sushi)
		{
			// originRoot is whatever parent the sushi has after the OnSushiCreated handlers ran;
			// the sushi is returned to it at the end.
			var originRoot = _sushi.transform.parent;
			var goSpawner = new GameObject("Spawner");
			goSpawner.transform.SetParent(originRoot);
			goSpawner.transform.position = this.creationPoint.transform.position;
			goSpawner.transform.localScale = Vector3.one;

			// The avoidance object is kept inactive while the spawner carries the sushi and is
			// re-enabled once it lands.
			var avoidance = _sushi.gameObject.GetComponentRecu<GoAvoidance>();
			if (avoidance != null)
			{
				avoidance.gameObject.SetActive(false);
			}
			
			_sushi.transform.SetParent(goSpawner.transform);
			// The sushi is shifted left of the spawner by half its multiplicand; a multiplicand of
			// 4 puts it at local x = -2.
			_sushi.transform.localPosition = new Vector3(-_sushi.Multiplicand*0.5f, 0f, 0f);

			Vector3 origin = CreationPoint;
			origin.z = 0;
			Vector3 target = this.spawnPoint.transform.position;
			// The move runs as a separate coroutine while this one waits only on the 0.75 s scale,
			// which outlasts the 0.7 s move.
			var moveRoutine = StartCoroutine(AnimationUtils.Move(goSpawner.transform, origin, target, 0.7f, Ease.SineOut, Ease.SineOut, true));
			var scaleRoutine = AnimationUtils.Scale(goSpawner.transform, 0f, 1f, 0.75f, Ease.BounceOut, Ease.QuintIn);
			yield return scaleRoutine;

			// The sushi is detached before the spawner is destroyed so Destroy(goSpawner) does not
			// take it along.
			_sushi.transform.SetParent(null);

			if (avoidance != null)
			{
				avoidance.gameObject.SetActive(true);
			}

			Destroy(goSpawner);
			_sushi.transform.SetParent(originRoot);
			yield return null;
		}
	}
}
