using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.MultWario.Pancake
{
	/// <summary>
	/// The Pancake game: customers ask for a multiple of the table, the player stacks pancakes that
	/// each carry the table number and feeds the stack to the customer (normal and challenge mode),
	/// or feeds the one pancake that shows the product (quiz mode).
	/// </summary>
	public class Pancake : MonoBehaviour
	{
		[Inject]
		DiContainer injector; // used to instantiate gameobject through zenject

		Pancake_UI pancakeUI;
		Pancake_Tuto tutoScript;

		#region serializable
		[SerializeField] GameObject p_Pancake;
		[SerializeField] Transform pancakeParent;
		[SerializeField] Vector2 pancakeSpawnPosition;
		[SerializeField] GameObject p_Customer;
		[SerializeField] GameObject p_Boss;
		[SerializeField] Transform customerParent;
		[SerializeField] GameObject p_Gold;
		[SerializeField] Transform goldTarget;
		[SerializeField] GameObject p_Vomit;
		[SerializeField] Transform vomitParent;
		[SerializeField] Transform kitchenBalanceGroup;
		[SerializeField] Transform counterBalanceGroup;
		#endregion

		[HideInInspector]
		public bool gameStart;
		public bool isCustomerEating { get; private set; }
		public PancakeGameModes GameMode { get; private set; }

		public event System.Action onSequenceFinishedAction;

		readonly List<Pancake_Pancake> pancakes = new List<Pancake_Pancake>();
		Pancake_Customer currentCustomer;
		int tableNumber;
		int customerGoldCount;
		int score;
		int refillNumber; // number written on the pancakes the kitchen makes again (0: none)
		float challengeTimeLeft;

		void Awake()
		{
			pancakeUI = FindObjectOfType<Pancake_UI>();
			tutoScript = FindObjectOfType<Pancake_Tuto>();
		}

		/// <summary>
		/// Reset the game: subscribers, running sequences, pancakes, customers and UI.
		/// </summary>
		public void Init()
		{
			onSequenceFinishedAction = null;
			StopAllCoroutines();
			if (tutoScript != null) tutoScript.StopTuto();
			ClearPancakes();
			if (currentCustomer != null) Destroy(currentCustomer.gameObject);
			currentCustomer = null;
			gameStart = isCustomerEating = false;
			score = 0;
			pancakeUI.Init();
		}

		public void SetupCustomerGoldCount(int count)
		{
			customerGoldCount = count;
		}

		void Update()
		{
			if (!gameStart) return;
			pancakeUI.SetKitchenBalanceValue(kitchenBalanceGroup.GetComponentsInChildren<Pancake_Pancake>().Length);
			pancakeUI.SetCounterBalanceValue(counterBalanceGroup.GetComponentsInChildren<Pancake_Pancake>().Length);
		}

		#region modes

		/// <summary>
		/// One customer asks for table x multiplier; the kitchen makes pancakeCount pancakes of the
		/// table (0: as many as the multiplier). The customer stops at queue slot queueCount.
		/// </summary>
		public void LaunchNormalMode(int _tableNum, int _multiplier, int queueCount, int pancakeCount, bool _showTuto)
		{
			StartTurn(PancakeGameModes.Normal, _tableNum);
			refillNumber = tableNumber;
			int count = pancakeCount > 0 ? pancakeCount : _multiplier;
			StartCoroutine(CreatePancakesCorou(Enumerable.Repeat(tableNumber, count).ToList(), false));
			CreateCustomer(p_Customer, queueCount, _multiplier, false, _showTuto);
		}

		/// <summary>
		/// Customers ask for a random multiple between multiplier and maxMultiplier until the
		/// time runs out; the boss shows how many pancakes he wants.
		/// </summary>
		public void LaunchChallengeMode(int _tableNum, int _multiplier, int _maxMultiplier, float time, int queueCount)
		{
			StartTurn(PancakeGameModes.Challenge, _tableNum);
			refillNumber = tableNumber;
			StartCoroutine(ChallengeCorou(_multiplier, _maxMultiplier, time, queueCount));
		}

		/// <summary>
		/// The customer asks table x multiplier; choiceCount pancakes show the product and other
		/// multiples of the table, and one pancake is fed.
		/// </summary>
		public void LaunchQuizMode(int _tableNum, int _multiplier, int choiceCount, bool _showTuto)
		{
			StartTurn(PancakeGameModes.Quiz, _tableNum);
			refillNumber = 0;
			var others = Enumerable.Range(1, MultWario_Manager.MaxMultiplier).Where(m => m != _multiplier)
				.OrderBy(m => Random.value).Take(choiceCount - 1).Select(m => m * tableNumber);
			var numbers = others.Append(_multiplier * tableNumber).OrderBy(n => Random.value).ToList();
			StartCoroutine(CreatePancakesCorou(numbers, true));
			var customer = CreateCustomer(p_Customer, 0, _multiplier, false, _showTuto);
			customer.SetSpeechText(tableNumber + " x " + _multiplier);
		}

		void StartTurn(PancakeGameModes mode, int _tableNum)
		{
			gameStart = true;
			GameMode = mode;
			ClearPancakes();
			if (tableNumber != _tableNum)
			{
				tableNumber = _tableNum;
				pancakeUI.SetTablePhoto(tableNumber);
			}
		}

		IEnumerator ChallengeCorou(int _multiplier, int _maxMultiplier, float time, int queueCount)
		{
			challengeTimeLeft = time;
			StartCoroutine(ChallengeClockCorou(time));
			while (challengeTimeLeft > 0)
			{
				if (currentCustomer == null)
				{
					// The kitchen is topped up for each customer: enough pancakes for the largest order, and two more.
					int missing = _maxMultiplier + 2 - pancakes.Count;
					if (missing > 0) StartCoroutine(CreatePancakesCorou(Enumerable.Repeat(tableNumber, missing).ToList(), false));
					CreateCustomer(p_Boss != null ? p_Boss : p_Customer, queueCount, Random.Range(_multiplier, _maxMultiplier + 1), true, false);
				}
				yield return null;
			}
			// Time is up: the customer at the counter leaves unserved.
			if (currentCustomer != null && !isCustomerEating)
			{
				currentCustomer.WalkOut();
				currentCustomer = null;
			}
			yield return new WaitForSeconds(1f);
			FinishSequence();
		}

		IEnumerator ChallengeClockCorou(float time)
		{
			while (challengeTimeLeft > 0)
			{
				challengeTimeLeft -= Time.deltaTime;
				pancakeUI.SetClockValue(Mathf.Clamp01(1 - challengeTimeLeft / time));
				yield return null;
			}
		}

		#endregion

		#region pancakes and customers

		IEnumerator CreatePancakesCorou(List<int> numbers, bool randomTextColor)
		{
			foreach (var n in numbers)
			{
				CreatePancake(n, randomTextColor);
				// Each pancake drops onto the previous one.
				yield return new WaitForSeconds(0.15f);
			}
		}

		Pancake_Pancake CreatePancake(int number, bool randomTextColor)
		{
			var p = injector.InstantiatePrefab(p_Pancake).GetComponent<Pancake_Pancake>();
			p.Init(pancakeParent, pancakeSpawnPosition, number, randomTextColor);
			pancakes.Add(p);
			return p;
		}

		/// <summary>
		/// Takes a pancake out of the game; a pancake lost (not eaten) is made again in the kitchen
		/// when createNew is set and the mode makes pancakes of the table.
		/// </summary>
		public void RemovePancake(Pancake_Pancake pancake, bool playDisappearFx, bool createNew)
		{
			if (!pancakes.Remove(pancake)) return;
			pancake.Kill(playDisappearFx);
			if (createNew && gameStart && refillNumber > 0)
			{
				CreatePancake(refillNumber, false);
			}
		}

		void ClearPancakes()
		{
			foreach (var p in pancakes.ToArray())
			{
				if (p != null) p.Kill(false);
			}
			pancakes.Clear();
		}

		Pancake_Customer CreateCustomer(GameObject prefab, int queueCount, int multiplier, bool showRemind, bool showTuto)
		{
			var customer = injector.InstantiatePrefab(prefab).GetComponent<Pancake_Customer>();
			customer.transform.SetParent(customerParent, false);
			currentCustomer = customer;
			int answer = tableNumber * multiplier;
			customer.SetNumber(answer, tableNumber, multiplier);
			customer.Init(queueCount, customerGoldCount, () =>
			{
				customer.EnableEatZoneCol(true);
				// A quiz is answered with one pancake.
				customer.OpenCloseMouth(GameMode == PancakeGameModes.Quiz ? 1 : multiplier, false, true, showRemind);
				if (showTuto && tutoScript != null && pancakes.Count > 0)
				{
					tutoScript.StartTuto(pancakes[0].transform, customer.eatPoint);
				}
			});
			return customer;
		}

		/// <summary>
		/// The player let a pancake (with the pancakes stacked on it) fall in the customer's mouth:
		/// the customer eats, then gives gold for the right amount or vomits.
		/// </summary>
		public void PlayerAnswer(GameObject pancake)
		{
			if (currentCustomer == null || isCustomerEating) return;
			if (tutoScript != null) tutoScript.StopTuto();

			int value = GameMode == PancakeGameModes.Quiz
				? pancake.GetComponent<Pancake_Pancake>().GetNumber()
				: pancake.GetComponentsInChildren<Pancake_Pancake>().Sum(p => p.GetNumber());
			bool correct = value == currentCustomer.answerNumber;

			var customer = currentCustomer;
			isCustomerEating = true;
			customer.EnableEatZoneCol(false);
			customer.OpenCloseMouth(0, false, true, false, () => StartCoroutine(AnswerCorou(customer, correct)));
		}

		IEnumerator AnswerCorou(Pancake_Customer customer, bool correct)
		{
			if (correct)
			{
				MultWario_SoundManager.PlayASound(MultWario_SoundManager.Categories.SFX, MultWario_SoundManager.Sources.Au_Correct);
				customer.GoodAnswer();
			}
			else
			{
				MultWario_SoundManager.PlayASound(MultWario_SoundManager.Categories.SFX, MultWario_SoundManager.Sources.Au_Vomit);
				customer.BadAnswer();
			}
			yield return new WaitForSeconds(1.5f);
			customer.WalkOut();
			currentCustomer = null;
			isCustomerEating = false;

			// A challenge goes on with the next customer until its time runs out.
			if (GameMode != PancakeGameModes.Challenge)
			{
				yield return new WaitForSeconds(0.5f);
				FinishSequence();
			}
		}

		void FinishSequence()
		{
			onSequenceFinishedAction?.Invoke();
		}

		/// <summary>
		/// A coin flies from the customer to the score, which fills the rating bars.
		/// </summary>
		public void CreateAGold(Transform from)
		{
			var gold = Instantiate(p_Gold, goldTarget.parent);
			gold.transform.position = from.position;
			gold.GetComponent<Pancake_Gold>().Init(goldTarget, () => pancakeUI.SetRatingBar(++score));
		}

		public void CreateAVomit(Vector2 position, Vector2 direction)
		{
			var vomit = Instantiate(p_Vomit, vomitParent);
			vomit.transform.position = position;
			vomit.GetComponent<Rigidbody2D>().AddForce(direction);
		}

		#endregion

		/// <summary>
		/// Game is finished, all sequences are done
		/// </summary>
		public void GameComplete()
		{
			MultWario_SoundManager.PlayASound(MultWario_SoundManager.Categories.SFX, MultWario_SoundManager.Sources.Au_Complete);
			pancakeUI.GameCompete();
			gameStart = false;
		}
	}
}
