using UnityEngine;

namespace VALROVIA.MultWario.SuperPolice
{
    /// <summary>
    /// Game system :
    /// - Learning mode : a learning turn showing the numbers of the table, then normal turns getting faster
    /// - when the start multiplier is above 1, two more turns on the whole table (night)
	/// </summary>
	public class SuperPolice_LearningMode : MonoBehaviour
    {
        ShowSequenceModes showSequenceMode; // which sequence to show

        int turnCount = 0; // current turn count
		int maxTurnCount; // max turn
        int multiplier; // current multipier
        int startMultiplier; // start multipier
        int maxMultiplier; // max multiplier
        int tableNumber; // current chosen number

        [SerializeField]
        float basicCreateTileSpeed;
		float createTileSpeed; // speed create tiles
        [SerializeField]
		float addSpeed; // add speed created tiles

        SuperPolice main;
        SuperPolice_UI superPoliceUI;


        public event System.Action onGameCompeteAction;

        private void Awake()
        {
			main = FindObjectOfType<SuperPolice>();
            superPoliceUI = FindObjectOfType<SuperPolice_UI>();
        }

        #region Main methods

        /// <summary>
        /// Starts the game
        /// </summary>
        /// <param name="num">Table num</param>
        public void StartGame(int num, int _startmult, int _maxMult)
        {
            StopAllCoroutines();
            main.Init();

            // setup learning values
            showSequenceMode = ShowSequenceModes.Short;
            tableNumber = num;
			multiplier = startMultiplier = _startmult;
			maxMultiplier = _maxMult;
			turnCount = 0;
			maxTurnCount = 4;

            createTileSpeed = basicCreateTileSpeed;

            // This handler is added after main.Init has cleared the previous one, so only one
            // NextTurn runs per finished sequence.
            main.onSequenceFinishedAction += delegate
            {
                NextTurn();
            } ;

            main.StartLearningTurn(tableNumber, multiplier, maxMultiplier);
        }

		/// <summary>
		/// Starts the next turn.
		/// </summary>
		void NextTurn()
		{
            bool hideNumberText = false;

            // second sequence
            if (startMultiplier > 1 && turnCount >= maxTurnCount && showSequenceMode == ShowSequenceModes.Short)
            {
                superPoliceUI.PlayDayNightAnimation("night");
                showSequenceMode = ShowSequenceModes.All;
                turnCount = 0;
                maxTurnCount = 2;
            }

            // start sequence
			if (turnCount < maxTurnCount)
			{
				// The first turn of each phase keeps its speed; every later turn adds addSpeed.
				if (turnCount > 0)
				{
					createTileSpeed += addSpeed;
				}

				turnCount++;

                switch (showSequenceMode)
                {
                    case ShowSequenceModes.Short:
                        multiplier = startMultiplier;
					break;
                    case ShowSequenceModes.All:
                        multiplier = 1;
                        break;
                }

                hideNumberText = (turnCount == maxTurnCount);
				// Argument order matches StartNormalTurn: bombs on from turn 3 or in night mode,
				// number text hidden on the last turn, centred text on the first short turn,
				// escape animation on each first turn, spawning stopped on the last turn.
				main.StartNormalTurn(tableNumber, multiplier, maxMultiplier, createTileSpeed, turnCount >= 3 || showSequenceMode != ShowSequenceModes.Short, hideNumberText, (turnCount == 1 && showSequenceMode == ShowSequenceModes.Short), (turnCount == 1), (turnCount >= maxTurnCount));
			}
            // end
            else
            {
                // With no external listener, the game ends locally.
                if (onGameCompeteAction == null) // test whether to use debug or real deal
                {
                    main.GameComplete();
                }
                else
                {
                    onGameCompeteAction();
                }
            }
		}

        void SetupNextSequence()
        {
            superPoliceUI.PlayDayNightAnimation("day");
            turnCount = 0;
            maxTurnCount = 4;
            showSequenceMode = ShowSequenceModes.Short;
            createTileSpeed = basicCreateTileSpeed;
            multiplier = maxMultiplier - 1;
            maxMultiplier += 2;

            main.StartLearningTurn(tableNumber, multiplier, maxMultiplier);
        }

		#endregion
	}
}
