/*
 * Cuts a dropped sushi into pieces of the current size. When the watched SushiSpot raises
 * m_OnCompute for a sushi that is on no spot and no cut is running, OnSushiCompute flies it to the
 * pipe-up anchor and starts SlashSushi. SlashSushi first turns a multi-rod sushi into a single
 * tall rod. Next the right pipe pops floor(multiplier / size) pieces, while ReduceCurrentSushi
 * shortens the source and updates the counters on each pop. Finally the remainder is lifted out,
 * or the source is destroyed. isWorking and the size controller's lock block resizing and new
 * input during a cut. Eject turns the counted cuts into one draggable sushi.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using TalreLin.School.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
	public class SushiSlasher : MonoBehaviour, ISushiCreator, ISushiDestructor
	{
		/// <summary>
		/// Used by RejectAll to move the current touch onto the ejected sushi.
		/// </summary>
		[Inject] MultiTouchMgr multiTouchMgr;
		[Inject] IInstantiator instantiator;

		[SerializeField]
		private SushiSlaherPipeRight pipeRight = default;
		[SerializeField]
		private SushiSlaherMainBlock mainBlock = default;
		[SerializeField]
		private SushiSlaherPipeUp pipeUp = default;
		[SerializeField]
		private SushiSlaherSizeController sushiSlashersizeController = default;
		[SerializeField]
		private SushiSpot sushiSpot = default;

		/// <summary>
		/// Sushi being cut; Reset can destroy it mid-cut, which is why the steps of SlashSushi
		/// re-check it.
		/// </summary>
		SushiMergeableBase currentSushi = null;

		/// <summary>
		/// Cut size: the integer part of the last accepted SetValue.
		/// </summary>
		[SerializeField]
		private int currentValue = 1;
        /// <summary>
        /// Upper bound for SetValue when positive; zero or negative means no cap.
        /// </summary>
        public int valueMax = -1;
		[SerializeField]
		private Sushi sushiPrefab = default;
		
		[SerializeField]
		private Text textIn = default;
		[SerializeField]
		private Text textMult = default;
		/// <summary>
		/// Taken from the last computed sushi and applied to the sushi built by Eject.
		/// </summary>
		SushiDisplayerType displayerType = default;

		[SerializeField]
		private bool quotitionMode = default;
		public bool QuotitionMode { get { return this.quotitionMode; } }
		
		public event Action<Sushi> OnSushiCreated;
		public event Action<Sushi> OnSushiDestroyed;
		public event Action<SushiSlasher> onWorkStart;
		public event Action<SushiSlasher> onWorkEnd;
		
		public bool IsWorking => isWorking;


		bool isWorking = false;

		int startValue = default;
		/// <summary>
		/// valueIn totals the units cut and nbrDiv counts the pops; both are shown in the texts and
		/// zeroed by Reset.
		/// </summary>
		int valueIn = default;
		int nbrDiv = default;
		/// <summary>
		/// Pushes the serialized mode into the main block and pipe before Start runs.
		/// </summary>
		void Awake()
		{
			SetQuotitionMode(this.quotitionMode);
		}

		public void SetQuotitionMode(bool _quotition)
		{
			this.quotitionMode = _quotition;
			mainBlock.SetQuotitionMode(this.quotitionMode);
			pipeRight.SetQuotitionMode(this.quotitionMode);
		}
		
		void Start()
		{
			valueIn = 0;
			textIn.text = "0";
			nbrDiv = 0;
			textMult.text = "0";
			// Paired with the unsubscribe in OnDestroy.
			sushiSpot.m_OnCompute += OnSushiCompute;
			SetValue(1);
		}

		/// <summary>
		/// The displayer type is recorded even when the slasher is busy. Travel time is half the
		/// distance, so a sushi 4 units away arrives in 2 seconds.
		/// </summary>
		private void OnSushiCompute(SushiMergeableBase _sushiMergeable)
		{
			var sushi = _sushiMergeable.GetComponent<Sushi>();
			if(sushi == null)
				return;
			displayerType = GetDisplayerType(_sushiMergeable);
			if (isWorking == false && _sushiMergeable.CurrentSpot == null)
			{
				isWorking = true;
				Vector2 pos = pipeUp.AnchorPoint.transform.position + Vector3.up * 0.5f;
				float tweeningTime = Vector2.Distance(_sushiMergeable.transform.position, pos);
				_sushiMergeable.transform.DOMove(pos, tweeningTime / 2).SetEase(Ease.OutQuart).OnComplete(() =>
				{
					StartCoroutine(SlashSushi(_sushiMergeable));
				});
			}
		}
		
		/// <summary>
		/// Listeners are told before Destroy, while the object still exists; currentSushi must be
		/// non-null.
		/// </summary>
		void DestroyCurrentSushi()
		{
			OnSushiDestroyed?.Invoke(currentSushi.GetComponent<Sushi>());
			Destroy(currentSushi.gameObject);
		}
		
		/// <summary>
		/// Fakes a rotation: while turning 90 degrees it moves Multiplicand - 0.5 right and 0.5 up,
		/// so multiplicand 3 moves 2.5 right. It then snaps back to its old position and identity
		/// rotation and switches to the vertical layout.
		/// </summary>
		IEnumerator RotateHorizontallSushi(Sushi sushi)
		{
			
			var positionBeforeRotation = sushi.transform.position;
			float rotationTime = 0.5f;
			sushi.transform.DOMove(new Vector3(positionBeforeRotation.x + sushi.Multiplicand - 0.5f, 
				positionBeforeRotation.y + 0.5f, 
				positionBeforeRotation.z),
				rotationTime).SetEase(Ease.InOutCubic);
			sushi.transform.DORotate(new Vector3(0, 0, 90), rotationTime).SetEase(Ease.InOutCubic);
			
			while(sushi != null && DOTween.IsTweening(sushi.transform))
				yield return new WaitForEndOfFrame();
			
			if(sushi == null)
				yield break;
			
			sushi.transform.localRotation = Quaternion.identity;
			sushi.transform.position = positionBeforeRotation;
			sushi.SetIsVertical(true);

		}
		
		/// <summary>
		/// Splits the sushi by multiplicand: the original keeps one rod, and a clone one unit to
		/// the right gets multiplicand - 1. Multiplicand 3, for example, leaves 1 and 2. Both
		/// animate together, and the coroutine waits on the original.
		/// </summary>
		IEnumerator AnimateConvertingToTallSingleRodSushi(SushiMergeableBase _sushiMergeable)
		{
			Sushi sushi = _sushiMergeable.GetComponent<Sushi>();
			if(!sushi.IsVertical)
				yield return RotateHorizontallSushi(sushi);
			
			if(sushi == null)
				yield break;

			var newSushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushi);
			OnSushiCreated?.Invoke(newSushi);
			var multiplicand = newSushi.Multiplicand;
			sushi.SetValues(_sushiMergeable.Multiplier, 1);
			newSushi.SetValues(newSushi.Multiplier, multiplicand - 1);
			newSushi.transform.position += Vector3.right;
			float animationTime = 0.5f;
			sushi.AnimateMulitiplier(newSushi.Multiplier, multiplicand, animationTime, false);
			newSushi.AnimateMultiplicand(0, animationTime, false);
			yield return new WaitWhile(() => sushi.IsAnimating);

		}
		
		
		
		/// <summary>
		/// The lock stops resizing from changing currentValue while the cut is computed and popped.
		/// </summary>
		IEnumerator SlashSushi(SushiMergeableBase _sushiMergeable)
		{
			isWorking = true;
			currentSushi = _sushiMergeable;
			onWorkStart?.Invoke(this);
			sushiSlashersizeController.locked = true;
			if(_sushiMergeable.Multiplicand != 1)
				yield return AnimateConvertingToTallSingleRodSushi(_sushiMergeable);
			if (currentSushi != null)
			{
				if (_sushiMergeable.Orientation == SushiMergeableOrientation.HORIZONTAL)
					_sushiMergeable.SetOrientation(SushiMergeableOrientation.VERTICAL);
				startValue = currentSushi.Multiplier;

				currentSushi.transform.SetParent(pipeUp.AnchorPoint.transform);
				currentSushi.transform.localPosition = Vector3.zero;
				// Example with size 3: multiplier 7 gives two pops and remainder 1, which is
				// lifted 1 unit; 6 gives two pops and the source is destroyed; 2 gives no pops and
				// is lifted.
				int modulo = currentSushi.Multiplier % currentValue;
				int div = (int)Mathf.Floor(currentSushi.Multiplier / currentValue);

				if (div > 0)
					yield return SlashSushi(currentValue, div);

				if (currentSushi != null)
				{
					if (modulo > 0)
					{
						Vector3 up = currentSushi.transform.position;
						up.y += 1;
						up.z = 0;
						SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.3f, false);
						yield return AnimationUtils.Move(currentSushi.transform, currentSushi.transform.position, up, 0.05f, VALROVIA.Core.Math.Ease.CubicOut);
					}
					else
					{
						DestroyCurrentSushi();
					}
				}

				// The remainder may have been hidden by ReduceCurrentSushi; it is shown again and
				// released from the anchor.
				if (currentSushi != null)
				{
					(currentSushi as SushiMergeable).Sushi.SetActive(true);
					currentSushi.transform.SetParent(null);
				}
			}

			// currentSushi is cleared before Reset, so the released remainder is not destroyed by
			// it.
			currentSushi = null;
			isWorking = false;
			onWorkEnd?.Invoke(this);
			Reset();
		}

		/// <summary>
		/// Defaults to ADD when the sushi has no displayer manager.
		/// </summary>
		SushiDisplayerType GetDisplayerType(SushiMergeableBase _sushi)
		{
			var displayerType = SushiDisplayerType.ADD;
			var displayerManager = _sushi.gameObject.GetComponentRecu<SushiDisplayerManager>();
			if(displayerManager != null)
				displayerType = displayerManager.CurrentDisplayer.DisplayerType;
			return displayerType;
		}

		/// <summary>
		/// The handlers are attached only for the length of the pop sequence.
		/// </summary>
		IEnumerator SlashSushi(int _cutSize, int _nbrDiv)
		{
			pipeRight.OnPop += ReduceCurrentSushi;
			pipeRight.OnPopSushi += OnPipeCreatedSushi;
			yield return pipeRight.PopSequence(currentSushi, _cutSize, _nbrDiv);
			pipeRight.OnPop -= ReduceCurrentSushi;
			pipeRight.OnPopSushi -= OnPipeCreatedSushi;
		}

		/// <summary>
		/// Detaches each piece from the pipe, restores scale 1 and z 0, and re-enables the
		/// colliders that quotition mode turned off. It then announces the piece; null entries are
		/// skipped.
		/// </summary>
		private void OnPipeCreatedSushi(SushiSlaherPipeRight _pipeRight, List<Sushi> _sushis)
		{
			for (int i = 0; i < _sushis.Count; i++)
			{
				if (_sushis[i] != null)
				{
					_sushis[i].transform.SetParent(null);
					_sushis[i].transform.localScale = Vector3.one;
					var tmpPos = _sushis[i].transform.position;
					tmpPos.z = 0;
					_sushis[i].transform.position = tmpPos;
					var col = _sushis[i].gameObject.GetComponentsRecu<BoxCollider>();
					col.ForEach(x => x.enabled = true);
				
					OnSushiCreated?.Invoke(_sushis[i]);
				}
			}
		}

		/// <summary>
		/// Runs on every pop. With multiplier 7 and size 3, the source drops to 4 and then 1. An
		/// exact final cut hides it instead of setting zero.
		/// </summary>
		void ReduceCurrentSushi()
		{
			if(currentSushi != null)
			{
				int valueRemain = currentSushi.Multiplier - currentValue;

				if (valueRemain > 0)
				{
					currentSushi.SetValues(valueRemain, currentSushi.Multiplicand);
				}
				else
				{
					currentSushi.gameObject.SetActive(false);
				}
				valueIn += currentValue;
				textIn.text = valueIn.ToString();
				nbrDiv++;
				textMult.text = nbrDiv.ToString();
			}
		}
		
		/// <summary>
		/// Ignored while working. The value is clamped to at least 1 and to valueMax when positive,
		/// so 0 becomes 1 and 8 with a cap of 5 becomes 5. The height keeps any fraction, while
		/// currentValue truncates it.
		/// </summary>
		public void SetValue(float _value)
		{
			if(!isWorking)
			{
                float newValue = Mathf.Max(1, _value);

                if (this.valueMax > 0)
                {
                    newValue = Mathf.Min(newValue, valueMax);
                }

                pipeRight.SetHeight(newValue);
				mainBlock.SetHeight(newValue);
				pipeUp.transform.localPosition = new Vector3(0, newValue - 1);
				currentValue = (int)newValue;
			}
		}

		public void Eject(Touchable _touchable)
		{
			StartCoroutine(RejectAll(_touchable));
		}

		/// <summary>
		/// Only acts when idle after at least one cut. Two pops of size 3 give one 3 by 2 sushi at
		/// the displayer. The touch is handed to that sushi, and Reset waits one frame.
		/// </summary>
		IEnumerator RejectAll(Touchable _touchable)
		{
			if (isWorking == false && nbrDiv > 0)
			{
				var newSushi = CreateSushi(currentValue, nbrDiv);
				OnSushiCreated?.Invoke(newSushi);
				newSushi.transform.position = pipeRight.SushiDisplayerHandler.transform.position;

				Vector3 up = newSushi.transform.position;
				up.x += 1;
				up.z = 0;
				SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.3f, false);

				multiTouchMgr.ReplaceTouchable(_touchable, newSushi.gameObject.GetComponentInChildren<Dragable>());

				yield return null;
				
				Reset();
			}
		}

		/// <summary>
		/// pipeRight.Reset also drops its OnPop subscribers. A held sushi is destroyed with
		/// OnSushiDestroyed raised. StopAllCoroutines runs last and ends any SlashSushi or
		/// RejectAll on this object.
		/// </summary>
		public void Reset()
		{
			valueIn = 0;
			textIn.text = "0";
			nbrDiv = 0;
			textMult.text = "0";
			sushiSlashersizeController.locked = false;
			pipeRight.Reset();
			pipeRight.SushiDisplayerHandler.Clear();
			isWorking = false;
			if (currentSushi != null && currentSushi.gameObject != null)
			{
                DestroyCurrentSushi();
            }
			currentSushi = null;
			StopAllCoroutines();
		}

		/// <summary>
		/// Applies the recorded displayer type before setting the values.
		/// </summary>
		Sushi CreateSushi(int multiplier, int multiplicand)
		{
			Sushi newSushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
			newSushi.gameObject.GetComponentRecu<SushiDisplayerManager>().SetDisplayer(displayerType);
			newSushi.transform.SetParent(null);
			newSushi.transform.localScale = Vector3.one;
			newSushi.SetValues(multiplier, multiplicand);
			return newSushi;
		}


		private void OnDestroy()
		{
			sushiSpot.m_OnCompute -= OnSushiCompute;
		}
	}
}
