using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System.Linq;
using VALROVIA.MultWario.Tools;

namespace VALROVIA.MultWario.SuperPolice
{

	public class SuperPolice : MonoBehaviour
	{
		[Inject]
		DiContainer injector; // used to instantiate gameobject through zenject

        SuperPolice_UI superPoliceUI;    

        #region serializable
        [SerializeField]
		GameObject p_Tile; // prefab de la tuile
        [SerializeField]
		GameObject p_tile_inCar; // prefab de la tuile
        [SerializeField]
        Transform tileParent; // parent of the tiles

		[SerializeField]
		GameObject p_Bomb; // prefab de la bombe
        [SerializeField]
        Transform bombParent; // parent of the bombs

        [SerializeField]
		AudioClip au_policeSiren;
        [SerializeField]
        GameObject p_policeCar; // prefab de la voiture de police
        [SerializeField]
        Transform policeCarParent; // parent of police cars

        [SerializeField]
		AudioClip au_GetReward;
		[SerializeField]
		GameObject p_Medal; // prefab de la medal
        [SerializeField]
        Transform medalGroup; // parent of medals
        #endregion

        List<int> correctAnswers; // list of correct answers during the game

        float createTileTimer = 0; // timer user to create a new tiles every X seconds
        float createBombTimer = 0;
        float createTileSpeed = 0; // speed of the tiles to create
        float CreateTileTime = 1.1f; // time to create tiles
		bool isCreateBomb; // is the teacher throwing bombs

        #region turn setup private variables
        int previousCreatedNumber; // place that is used to get biggest distance between two created numbers
        int tableNumber;
        int multiplier;
        int startMultiplier;
        int maxMultiplier;
        bool isWait = true;
        #endregion

        bool startCreateTiles; // current asweq start to create tiles
        bool stopCreateTiles; // stop creating tiles
        SuperPolice_PlayerController superPolice_Player;
        [HideInInspector]
		public bool gameStart;
        IEnumerator finishOneTurnCoroutine; // coroutine running the "'finish turn' sequence"
        SuperPolice_Tuto tutoScript;

        private void Awake()
        {
            tutoScript = FindObjectOfType<SuperPolice_Tuto>();
			superPoliceUI = FindObjectOfType<SuperPolice_UI>();
            superPolice_Player = FindObjectOfType<SuperPolice_PlayerController>();
        }

        /// <summary>
        /// Reset the game
        /// </summary>
        public void Init()
        {
            // Clear subscribers before anything else so callbacks from the previous session cannot
            // fire into the new one; StopAllCoroutines also halts any running finish-turn
            // sequence.
            onValidateAction = null;
            onSequenceFinishedAction = null;
            StopAllCoroutines();
            finishOneTurnCoroutine = null;

            // remove every tile
            foreach (GameObject g in GameObject.FindGameObjectsWithTag("superpolice_tile"))
            {
                Destroy(g);
            }

            // isWait is cleared here, but every turn start sets it back to true until tiles begin
            // spawning.
            gameStart = isWait = startCreateTiles = false;
            showTuto = false;
            superPoliceUI.InitUI();
        }

        #region classic turn

        public event System.Action onSequenceFinishedAction;
        public event System.Action<bool> onValidateAction;

		/// <summary>
		/// View of the given number tables, and after creating tiles until the is the max number of multiplier
		/// </summary>
		/// <param name="_tableNum">Table number.</param>
		/// <param name="_multipier">Multipier.</param>
		/// <param name="_maxMutiplier">Max mutiplier.</param>
		/// <param name="_showTuto">= true -> show the tutorial</param>
		public void StartLearningTurn(int _tableNum, int _multipier, int _maxMutiplier, bool _showTuto = true)
        {
            // start the game
            if (!gameStart)
            {
                gameStart = true;
            }
            
            isWait = true;

            // setup multipliers count's
            startMultiplier = multiplier = _multipier;
            maxMultiplier = _maxMutiplier;
            correctAnswers = new List<int>();

            superPoliceUI.ShowHideUI(false);

            // setup table if new number is choose
            if (tableNumber != _tableNum)
            {
                tableNumber = _tableNum;
                superPoliceUI.SetTableNumber(tableNumber);
                superPoliceUI.CreateNumberLineNumbers(tableNumber);
            }

            StartCoroutine(StartLearningTurnCorou(_showTuto));
        }

        /// <summary>
        /// Start the game.
        /// </summary>
        IEnumerator StartLearningTurnCorou(bool _showTuto)
        {
            yield return new WaitForSeconds(0.5f);

            // create police car
            GameObject car = CreateAPoliceCar();
            car.GetComponent<SuperPolice_PoliceCar>().Init(tableNumber, new Vector2(-530, 0));
            car.GetComponent<SuperPolice_PoliceCar>().ChangeSpeed(500);

            // play sound and wait it ends
            MultWario_SoundManager.PlayASound(MultWario_SoundManager.Categories.SFX, au_policeSiren);
            // Splits the siren wait around the number of tiles to be shown. Example: multipliers
            // 1..5 give (2.4 - 0.3*5)/2 = 0.45 s. From eight tiles on the result is zero or
            // negative.
            float waitTime = (2.4f - 0.3f * (maxMultiplier - startMultiplier + 1)) / 2;
            yield return new WaitForSeconds(waitTime);

            // create tiles
            for (int i = startMultiplier; i <= maxMultiplier; i++)
            {
                GameObject t = CreateATile(SuperPolice_Tile.MoveModes.Idle);
                SuperPolice_Tile s = t.GetComponent<SuperPolice_Tile>();
                s.Init(tableNumber * i, 150, SuperPolice_Tile.MoveModes.Idle, false, false, false, false);
                s.onClickTileEvent += delegate {
                    OnAnswer_Learn(t);
                };
                // Keeps only the car's x, so each tile appears at y = 0 behind the car.
                t.transform.position = car.transform.position * new Vector2(1, 0);
                yield return new WaitForSeconds(0.3f);
            }

            // show tuto
            showTuto = _showTuto;

            // play remind animation
            superPoliceUI.PlayRemindAnimation("remember");
        }

        /// <summary>
        /// View orders given by the police, after pressing the go button
        /// </summary>
        /// <param name="_tableNum">Table number.</param>
        /// <param name="_multipier">Multipier.</param>
        /// <param name="_maxMutiplier">Max mutiplier.</param>
        /// <param name="_createTileSpeed">Create tile speed.</param>
        /// <param name="_createBombs">= true -> create the bombs also</param>
        /// <param name="_hideNumberText">= true -> number will not be shown on the number line</param>
        /// <param name="_playEscapeAnime">= true -> play animation "prisoner escape" before running the sequence</param>
        /// <param name="_stopCreateTiles">= true -> stop to create tiles, when it is the max number of tile's multiplier</param>
        public void StartNormalTurn(int _tableNum, int _multipier, int _maxMutiplier, float _createTileSpeed, bool _createBombs = false, bool _hideNumberText = false, bool _showNumInCenter = false, bool _playEscapeAnime = false, bool _stopCreateTiles = false)
        {
            // start the game
            if (!gameStart)
            {
                gameStart = true;
            }

            isWait = true;

            // setup multipliers count's
            startMultiplier = multiplier = _multipier;
            maxMultiplier = _maxMutiplier;
            correctAnswers = new List<int>();

            // setup tiles creations
            createTileTimer = createBombTimer = 0;
            createTileSpeed = _createTileSpeed;
            isCreateBomb = _createBombs;
            previousCreatedNumber = 0;
            stopCreateTiles = _stopCreateTiles;

            superPoliceUI.ShowHideUI(false);

            // setup table if new number is choose
            if (tableNumber != _tableNum)
            {
                tableNumber = _tableNum;
                superPoliceUI.SetTableNumber(tableNumber);
                superPoliceUI.CreateNumberLineNumbers(tableNumber);
            }

            StartCoroutine(StartNormalTurnCoroutine(_hideNumberText, _showNumInCenter, _playEscapeAnime));
        }

        /// <summary>
        /// Start the game.
        /// </summary>
        IEnumerator StartNormalTurnCoroutine(bool _hideNumberText, bool _showTextInCenter, bool _playEscape)
        {
            yield return new WaitForSeconds(0.5f);

            // play prisoner escape
            if (_playEscape)
            {
                yield return StartCoroutine(PrisonerEscapeCorou());
            }

            // setup number line
            superPoliceUI.SetupNumberLine(multiplier, maxMultiplier, _hideNumberText, _showTextInCenter);
            superPoliceUI.ShowHideUI(true);

            // if show text in center, show text for some seconds
            if (_showTextInCenter)
            {
                yield return new WaitForSeconds(5f);
            }

            // show car left count ui
            superPoliceUI.SetCarCount(maxMultiplier - multiplier + 3);

            // after showing the content, start to create tiles
            StartCreateTile();
        }

        /// <summary>
        /// Prisoners escape animation corou.
        /// </summary>
        IEnumerator PrisonerEscapeCorou()
        {
            superPoliceUI.PlayRemindAnimation("alert");
            yield return new WaitForSeconds(1f);

            // One escaping tile per multiple in the turn, shown in order and not clickable because
            // the collider is off.
            int count = maxMultiplier - multiplier + 1;
            for (int i =0; i < count; i++)
            {
                GameObject t = CreateATile(SuperPolice_Tile.MoveModes.run);
                t.GetComponent<Collider2D>().enabled = false;
                t.GetComponent<SuperPolice_Tile>().Init(tableNumber * (multiplier + i), 500, SuperPolice_Tile.MoveModes.run, true, true, false, false);
                float r = Random.Range(0.1f, 0.2f);
                yield return new WaitForSeconds(r);
            }

            yield return new WaitForSeconds(0.8f);

            GameObject car = CreateAPoliceCar();
            car.GetComponent<SuperPolice_PoliceCar>().Init(tableNumber, new Vector2(530, 0), true);
            car.GetComponent<SuperPolice_PoliceCar>().ChangeSpeed(700);

            yield return new WaitForSeconds(1.5f);
            superPoliceUI.PlayRemindAnimation("idle");
            yield return new WaitForSeconds(1f);
        }

        void PrisonerEscape2(int number, GameObject o)
        {
			GameObject t = CreateATile(SuperPolice_Tile.MoveModes.inCar);
			t.GetComponent<SuperPolice_Tile>().Init(number, 950, null, true, false, false, false);
			t.transform.position = o.transform.position;
        }

        #endregion

        /// <summary>
        /// Create tiles
        /// </summary>
        void StartCreateTile()
        {
            isWait = false;
            startCreateTiles = true;
        }
        bool showTuto;

        int emptyTileCount;
		int maxEmptyTileCount;
        int lastMultTileCount;

		private void Update()
        {
            ShowTutoController();

			if (!gameStart || !startCreateTiles)
				return;

            // The timer scales with createTileSpeed, so a higher speed shortens the spawn
            // interval. Example: at speed 2 a tile appears about every 1.1 / 2 = 0.55 s of real
            // time.
            createTileTimer += Time.deltaTime * createTileSpeed;
            if (createTileTimer > CreateTileTime)
            {
                CreateNewTile();
                createTileTimer = 0;
            }

            // create bombs
            createBombTimer += Time.deltaTime * createTileSpeed * 0.3f;
            if (createBombTimer > CreateTileTime)
            {
                CreateNewBomb();
                createBombTimer = 0;
            }
        }

        void ShowTutoController()
        {
            if (!showTuto)
                return;

            // start the tuto on a tile when it is not running
            if (!tutoScript.IsTutoRunning() && FindObjectOfType<SuperPolice_Tile>() != null)
            {
                Transform t = FindObjectOfType<SuperPolice_Tile>().transform;
                tutoScript.StartTuto(t);
            }
        }

		/// <summary>
		/// Create a new tile.
		/// </summary>
		void CreateNewTile()
		{
			GameObject tile = CreateATile(SuperPolice_Tile.MoveModes.walk);
			// Walking speed grows with the spawn rate. Example: createTileSpeed 2 gives 150 + 1 *
			// 90 = 240, then jittered by -20 to 19.
			float newSpeed = 150 + createTileSpeed / 2 * 90;
            newSpeed += Random.Range(-20, 20);
			bool isChangeColor = Random.Range (0, 7) < 1;
			bool isChangeSpeed = Random.Range (0, 6) < 1;
            // After each number tile the count is reset to zero, so a fresh run of 2 or 3 empty
            // tiles is drawn before the next number appears.
            if (maxEmptyTileCount <= 0)
                maxEmptyTileCount = Random.Range(2, 4);

			// create empty tiles
			if (isWait || emptyTileCount < maxEmptyTileCount)
			{
				tile.GetComponent<SuperPolice_Tile>().InitEmpty(newSpeed, null, false, false, isChangeColor, isChangeSpeed);
                emptyTileCount++;
			}
			// create number tiles
			else
			{
                emptyTileCount = maxEmptyTileCount = 0;
				SuperPolice_Tile t = tile.GetComponent<SuperPolice_Tile>();
                int newNumber = tableNumber * multiplier;
                // Past the last multiplier the target is one less than the next multiple, so the
                // closing tile is never a correct answer.
                if (multiplier > maxMultiplier)
                    newNumber = tableNumber * multiplier - 1;

				// calcul the new number
				if (multiplier == startMultiplier) // player has to mesure the first distance
				{
					previousCreatedNumber = newNumber;
				}
				else //calcul the rest
				{
                    int randomD = newNumber - previousCreatedNumber;
                    if (randomD < 2)
                        previousCreatedNumber = newNumber;
                    else
                    {
                        // Random.Range with ints excludes the upper bound, so the spawned number
                        // always lies strictly between the previous one and the target. Example:
                        // previous 6 and target 9 give 7 or 8.
                        int randomR = Random.Range(1, randomD);
                        previousCreatedNumber = newNumber - randomR;
                    }
				}

                // Copied into a local so each click handler keeps its own value rather than the
                // field's later value.
                int thisNumber = previousCreatedNumber;
				t.onClickTileEvent += () => { OnAnswer_Normal(tile, thisNumber); } ;
				// Only a real multiple gets the escape handler; a decoy leaving the screen has no
				// consequence.
				if (thisNumber == newNumber && multiplier <= maxMultiplier)
				{
                    if (multiplier == startMultiplier)
                        t.ActiveViseur();

                    t.onMoveOutEvent += () => {
                        superPoliceUI.PlayMissNumberFeedback(thisNumber);
                        PrisonerEscape2(thisNumber, tile);
                    };
				}
                t.Init(thisNumber, newSpeed, null, false, false, isChangeColor, isChangeSpeed);


				// The multiplier advances only when its exact multiple has been spawned, so decoys
				// keep being generated until it appears.
				if (multiplier <= maxMultiplier)
                {
                    if (thisNumber == newNumber)
                        multiplier++;
                }
                // last case, number with the last current multiplier speed pass
				else
				{
                    lastMultTileCount++;
                    // lastMultTileCount is incremented just before this test, so the test always
                    // passes and the first tile past the last multiplier ends the turn.
                    if (lastMultTileCount > 0 || thisNumber == newNumber)
                    {
                        finishOneTurnCoroutine = FinishTurnCorou();
                        StartCoroutine(finishOneTurnCoroutine);
                        lastMultTileCount = 0;
                        // Because this is above maxMultiplier, no further tile is a target until
                        // the next turn resets the multiplier.
                        multiplier = 1;
                    }
				}
			}
		}

        GameObject CreateATile(SuperPolice_Tile.MoveModes mode)
        {
            GameObject t = null;
            if (mode == SuperPolice_Tile.MoveModes.inCar)
            {
				t = injector.InstantiatePrefab(p_tile_inCar); 
            }
            else            
            {
                t = injector.InstantiatePrefab(p_Tile); 
            }
			t.transform.SetParent(tileParent, false);
            return t;
        }

        int lastYCase = int.MaxValue;
        public void SetTileLastYCase(int num)
        {
            lastYCase = num;
        }
        public int GetTileLastYCase()
        {
            return lastYCase;
        }

        /// <summary>
        /// Create a bomb
        /// </summary>
        void CreateNewBomb()
        {
            if (!isCreateBomb)
                return;

            if (isWait)
                return;

			int c = Random.Range(0, 2); // create x bombs
            int prevX = int.MaxValue;
            for (int i = 0; i < c; i++)
            {
				GameObject bomb =  Instantiate<GameObject>(p_Bomb);
				bomb.GetComponent<SuperPolice_Bomb>().InitTile(createTileSpeed);
                bomb.transform.SetParent(bombParent, false);

				int n = Random.Range(0, 11);
                // Keeps bombs in the same wave at least two slots apart. Only one is made per
                // wave, because Random.Range(0, 2) returns 0 or 1.
                while (Mathf.Abs(prevX - n) < 2)
                {
                    n = Random.Range(0, 11);
                }
                prevX = n;

                // Slots 0..10 spaced 64 apart, giving x from -320 to 320, spawned at the top (y =
                // 310).
                int x = -320 + 64 * n;
                int y = 310;
                
				bomb.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
            }
        }

        GameObject CreateAPoliceCar()
        {
			GameObject p = injector.InstantiatePrefab(p_policeCar); 
            p.transform.SetParent(policeCarParent, false);
            return p;
        }
            
        #region Learn mode

        void OnAnswer_Learn(GameObject target)
        {
            if (showTuto)
            {
                showTuto = false;
                tutoScript.StopTuto();
            }
            
            target.GetComponent<SuperPolice_Tile>().PlayTransformPrisonerFeedback();
            // Only the count matters for IsAllClear in learning mode, so a placeholder value is
            // stored.
            correctAnswers.Add(0);

            // all ok, validate the turn
            if (IsAllClear())
            {
                superPoliceUI.PlayRemindAnimation("idle");
                finishOneTurnCoroutine = FinishLearningTurnCorou();
                StartCoroutine(finishOneTurnCoroutine);
            }
        }

        #endregion

        #region Normal mode

        /// <summary>
        /// Catch or not the criminal
        /// </summary>
        /// <param name="target">Target.</param>
        /// <param name="num">Number</param>
        void OnAnswer_Normal(GameObject target, int num)
        {
            // When no car is left, the click is ignored entirely.
            if (!superPoliceUI.ReducePoliceCarCount())
                return;

            SuperPolice_Tile tileS = target.GetComponent<SuperPolice_Tile>();
            tileS.StopMove(true);
            GameObject car = CreateAPoliceCar();
            SuperPolice_PoliceCar carScript = car.GetComponent<SuperPolice_PoliceCar>();
            carScript.Init(tableNumber, target);

            if (CheckAnswer(num)) // correct answer
            {
                tileS.PlayTransformPrisonerFeedback();
                // The tile is destroyed only when the car reaches it, and the answer is counted
                // only once the car leaves, so the result shows after the animation.
                carScript.onTouchTargetAction += () => { Destroy(target); };
                int number = num;
                // Copied into a local so the handler uses this click's number.
                carScript.onMoveOutAction += () => AnswerResult(number);
            }
			else // wrong answer
            {
                carScript.onTouchTargetAction += () => {
                    carScript.KickOut(); };
            }
        }

        void AnswerResult(int num)
        {
            superPoliceUI.PlayCorrectNumberFeedback(num);
            correctAnswers.Add(num);
        }
            
        #endregion

        #region finish turn sequence

        /// <summary>
        /// Finishs the turn corou. (Learning)
        /// </summary>
        /// <returns>The learning turn corou.</returns>
        IEnumerator FinishLearningTurnCorou()
        {
            yield return new WaitForSeconds(0.5f);

            // start moving all tiles
            List<GameObject> tiles = GameObject.FindGameObjectsWithTag("superpolice_tile").Where(p => p.GetComponent<SuperPolice_Tile>() != null).ToList();
            foreach (GameObject g in tiles)
            {
                g.GetComponent<SuperPolice_Tile>().ChangeMoveMode(SuperPolice_Tile.MoveModes.walk);
                yield return new WaitForSeconds(0.05f);
            }

            // wait every move done
            while (gameStart)
            {
                yield return new WaitForSeconds(0.1f);
                GameObject[] g = GameObject.FindGameObjectsWithTag("superpolice_tile");
                if (g == null || g.Length < 1)
                {
                    StartCoroutine(FinishTurnCallbackCorou());
                    finishOneTurnCoroutine = null;
                    break;
                }
            }
        }

        /// <summary>
        /// "finish turn" sequence corou
        /// </summary>
        IEnumerator FinishTurnCorou()
        {
            isWait = true;

            // stop instantiate tiles
            if (stopCreateTiles)
            {
                startCreateTiles = false;
            }

            // wait until all tiles leaves the screen
            while (gameStart)
            {
                yield return new WaitForSeconds(0.1f);

                // stop wait Tiles, only matching tiles are not deleted. Other are deleted, the turn end
                object[] g = null;
                // On the last turn every tagged tile must leave. Otherwise spawning continues, so
                // the wait covers only tiles whose collider is still enabled.
                if (stopCreateTiles)
                {
                    g = GameObject.FindGameObjectsWithTag("superpolice_tile");
                }
                else
                {
                    g = FindObjectsOfType<SuperPolice_Tile>().Where(t => t.GetComponent<BoxCollider2D>().enabled).ToArray();
                }

                if (g == null || g.Length < 1)
                {
                    yield return new WaitForSeconds(0.5f);

                    // validate: spawn a medal
                    if (IsAllClear())
                    {
						GetMedal();
                        yield return new WaitForSeconds(0.7f);
                    }

					yield return new WaitForSeconds(0.5f);
                    StartCoroutine(FinishTurnCallbackCorou());
                    finishOneTurnCoroutine = null;
                    break;
                }
            }
        }

		/// <summary>
		/// Create a medal.
		/// </summary>
		public void GetMedal()
		{
			GameObject g = Instantiate<GameObject>(p_Medal);
			g.transform.SetParent(medalGroup, false);
			// Starts at world origin; SmoothMoveToTarget then moves it to the medal target.
			g.transform.position = Vector3.zero;
			SuperPolice_Medal m = g.GetComponent<SuperPolice_Medal>();
			m.Init();
			m.onMoveFinishedAction += delegate
			{
                superPoliceUI.AddScore(1);
			};
            MultWario_SoundManager.PlayASound(MultWario_SoundManager.Categories.SFX, au_GetReward);
		}

        IEnumerator FinishTurnCallbackCorou()
        {
            // validate
            if (onValidateAction != null)
            {
                onValidateAction(IsAllClear());
            }

            yield return new WaitForSeconds(0.5f);

            if (onSequenceFinishedAction != null)
            {
                onSequenceFinishedAction();
            }
        }

        #endregion

		#region check answer methods

		/// <summary>
		/// Check if the number given is the right answer
		/// </summary>
		/// <returns><c>true</c> right number, <c>false</c> wrong number</returns>
		/// <param name="num">Number to check</param>
		bool CheckAnswer(int num)
		{
            // True only when num divides evenly by tableNumber, so zero counts as correct and a
            // tableNumber of 0 causes a division error.
            return (float)num / tableNumber == (num / tableNumber);
		}

		/// <summary>
		/// Determines whether all answers are correct.
		/// </summary>
		/// <returns>true : all awsers are valide, false : misses</returns>
		bool IsAllClear()
		{
            // A turn is clear only when every multiple from startMultiplier to maxMultiplier has
            // been caught. Example: 2..6 needs 5 correct answers.
            return correctAnswers.Count == maxMultiplier - startMultiplier + 1;
		}

		#endregion


        #region Game complete
        /// <summary>
        /// Game is finished, all sequences are done
        /// </summary>
        public void GameComplete()
        {
			MultWario_SoundManager.PlayASound(MultWario_SoundManager.Categories.SFX, MultWario_SoundManager.Sources.Au_Complete); 
			superPoliceUI.GameComplete();
            gameStart = false;
        }
        #endregion
		
	}

}
