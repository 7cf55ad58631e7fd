/*
 * Gives each player an on-screen numeric pad and passes the pad's button clicks into that player's
 * numberChoice. When a player entity is added, a pad is created, colored and linked in two
 * dictionaries; when it is removed, the pad is unlinked and destroyed. Both events are subscribed
 * in Start. After every change the pads are laid out again for one, two or three players, with
 * sizes based on the camera aspect.
 */
using System.Collections.Generic;
using TalreLin.Entities;
using TalreLin.Entities.Attributes;
using TalreLin.School.Activities.CountingJump_MiniGame.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.View;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Systems
{
    public class NumericPadViewSystem : EntitySystem
    {
        [Inject] private NumericPad.Factory numericPadFactory;
        [Inject] private NumericPad.FactoryNegative numericPadFactoryNegative;

        [Enject(true)] private EntityModel<Player> players;

        public Transform numericPadContainer;

        /// <summary>
        /// The two maps are kept in step, because every add and remove updates both, so lookups
        /// work from either side.
        /// </summary>
        private readonly Dictionary<Player, NumericPad> playerNumericPadMap = new Dictionary<Player, NumericPad>();
        private readonly Dictionary<NumericPad, Player> numericPadPlayerMap = new Dictionary<NumericPad, Player>();

        /// <summary>
        /// Set by the most recently added player and used only by the single-player layout.
        /// </summary>
        private float positionYNumericPad = 0;
        
        public override void Start()
        {
            base.Start();

            players.OnEntityAdded += OnPlayerAdded;
            players.OnEntityRemoved += OnPlayerRemoved;
        }

        public void Update()
        {
        }

        private void OnPlayerAdded(Player player)
        {
            NumericPad numpad = null;
            bool showPlusSign = true;
            // A player whose jumps can be negative gets the negative pad with showPlusSign set to
            // true, placed 1.25 units above the camera's bottom edge. Other players get the
            // standard pad at 0.75.
            if (player.GetMinJump() < 0)
            {
                numpad = numericPadFactoryNegative.Create();
                positionYNumericPad = Camera.main.transform.position.y - Camera.main.orthographicSize + 1.25f;
            }
            else
            {
                numpad = numericPadFactory.Create();
                showPlusSign = false;
                positionYNumericPad = Camera.main.transform.position.y - Camera.main.orthographicSize + 0.75f;
            }
            numpad.SetValues(player.GetMinJump(), player.GetMaxJump(), showPlusSign);
            numpad.transform.SetParent(numericPadContainer, false);

            playerNumericPadMap[player] = numpad;
            numericPadPlayerMap[numpad] = player;

            numpad.color = player.color;
            numpad.onNumberClick += OnNumberClicked;

            // Moves the new pad to the first sibling slot, so later siblings draw on top of it.
            numpad.GetComponent<RectTransform>().SetAsFirstSibling();

            RepositionNumericPads();
        }

        private void OnPlayerRemoved(Player player)
        {
            // GetNumericPad throws KeyNotFoundException for a player with no pad.
            NumericPad numpad = GetNumericPad(player);
            playerNumericPadMap.Remove(player);
            numericPadPlayerMap.Remove(numpad);

            // Unhooked before the pad is destroyed, so the pad no longer calls back into this
            // system.
            numpad.onNumberClick -= OnNumberClicked;

            if (numpad && numpad.gameObject)
                Object.Destroy(numpad.gameObject);

            // With no pads left, there is nothing to lay out.
            if (playerNumericPadMap.Count > 0)
                RepositionNumericPads();
        }

        private void OnNumberClicked(NumericPad numericPad, int i)
        {
            Player player = GetPlayer(numericPad);
            // A choice of -1 stays as it is; any other value is replaced by the clicked number.
            if (player.numberChoice != -1)
                player.numberChoice = i;
        }

        private void RepositionNumericPads()
        {            
            // Caps the layout width at 819.2 or at 95% of 1024 times the aspect, then splits a
            // tenth of it 85/15 into cell size and spacing, so ten cells with spacing fill the
            // width. Example: aspect 16/9 gives 1729.4, capped to 819.2, so cells are 69.632 and
            // spacing 12.288; aspect 9/16 gives 547.2, so cells are 46.512 and spacing 8.208.
            float max = Mathf.Min(819.2f, 1024f * Camera.main.aspect * 0.95f);
            float size = max / 10f * 0.85f;
            float margin = max / 10 * 0.15f;

            // One player: centered at x 0, at the height chosen when the pad was added, laid out
            // by a fixed row count.
            if (players.Count == 1)
            {
                var panel = GetNumericPad(players[0]);
                panel.transform.SetX(0);
                panel.transform.SetY(positionYNumericPad);
                
                GridLayoutGroup gridLayoutGroup = panel.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                gridLayoutGroup.cellSize = new Vector2(size, size);
                gridLayoutGroup.spacing = new Vector2(margin, margin);
                gridLayoutGroup.startCorner = GridLayoutGroup.Corner.LowerLeft;
            }
            else if (players.Count == 2)
            {
                var panel = GetNumericPad(players[0]);
                // orthographicSize times aspect is half the view width, measured here from x 0, so
                // the pads sit 0.75 inside the left and right edges and 0.75 below the camera
                // center, laid out in columns.
                panel.transform.SetX(-Camera.main.orthographicSize * Camera.main.aspect + 0.75f);
                panel.transform.SetY(Camera.main.transform.position.y - 0.75f);    

                GridLayoutGroup gridLayoutGroup = panel.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                gridLayoutGroup.cellSize = new Vector2(size, size);
                gridLayoutGroup.spacing = new Vector2(margin, margin);
                gridLayoutGroup.startCorner = GridLayoutGroup.Corner.LowerLeft;
                
                var panel2 = GetNumericPad(players[1]);
                panel2.transform.SetX(Camera.main.orthographicSize * Camera.main.aspect - 0.75f);
                panel2.transform.SetY(Camera.main.transform.position.y - 0.75f);    

                GridLayoutGroup gridLayoutGroup2 = panel2.GetComponent<GridLayoutGroup>();
                gridLayoutGroup2.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                gridLayoutGroup2.cellSize = new Vector2(size, size);
                gridLayoutGroup2.spacing = new Vector2(margin, margin);
                gridLayoutGroup2.startCorner = GridLayoutGroup.Corner.LowerLeft;
            }
            else if(players.Count == 3)
            {
                // Three players: the first on the left, the third on the right, and the second
                // along the bottom edge in a row that starts at the upper left. Four or more
                // players get no layout.
                var panel = GetNumericPad(players[0]);
                panel.transform.SetX(-Camera.main.orthographicSize * Camera.main.aspect + 0.75f);
                panel.transform.SetY(Camera.main.transform.position.y - 0.75f);    

                GridLayoutGroup gridLayoutGroup = panel.GetComponent<GridLayoutGroup>();
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                gridLayoutGroup.cellSize = new Vector2(size, size);
                gridLayoutGroup.spacing = new Vector2(margin, margin);
                gridLayoutGroup.startCorner = GridLayoutGroup.Corner.LowerLeft;
                
                var panel2 = GetNumericPad(players[2]);
                panel2.transform.SetX(Camera.main.orthographicSize * Camera.main.aspect - 0.75f);
                panel2.transform.SetY(Camera.main.transform.position.y - 0.75f);    

                GridLayoutGroup gridLayoutGroup2 = panel2.GetComponent<GridLayoutGroup>();
                gridLayoutGroup2.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                gridLayoutGroup2.cellSize = new Vector2(size, size);
                gridLayoutGroup2.spacing = new Vector2(margin, margin);
                gridLayoutGroup2.startCorner = GridLayoutGroup.Corner.LowerLeft;
                
                var panel3 = GetNumericPad(players[1]);
                panel3.transform.SetX(0);
                panel3.transform.SetY(Camera.main.transform.position.y - Camera.main.orthographicSize + 0.75f);    

                GridLayoutGroup gridLayoutGroup3 = panel3.GetComponent<GridLayoutGroup>();
                gridLayoutGroup3.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                gridLayoutGroup3.cellSize = new Vector2(size, size);
                gridLayoutGroup3.spacing = new Vector2(margin, margin);
                gridLayoutGroup3.startCorner = GridLayoutGroup.Corner.UpperLeft;
            }
        }

        private Player GetPlayer(NumericPad numericPad)
        {
            // Dictionary indexers throw for an unknown key, so both lookups need a registered pad
            // or player.
            return numericPadPlayerMap[numericPad];
        }

        private NumericPad GetNumericPad(Player player)
        {
            return playerNumericPadMap[player];
        }
    }
}
