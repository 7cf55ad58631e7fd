/*
 * Governs one numbered pancake: it falls in, can be grabbed with the pancakes stacked on it, can
 * rest on one of two balances, and is eaten when it reaches the customer. Init gives it its number
 * and parent. SelectPancake and ResetPancake, called from the input controller, switch it between
 * frozen-trigger (held) and dynamic. Collision callbacks move it between its default parent and
 * the kitchen or counter balance group, and that parent is what the other methods test. Trigger
 * callbacks against the eat zone set the pepareForEat flag. After release, that flag hands the
 * pancake to main.PlayerAnswer. Removal always goes through main.RemovePancake.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace VALROVIA.MultWario.Pancake
{
	public class Pancake_Pancake : MonoBehaviour
	{
		/// <summary>
		/// The value shown on the pancake's text, read back through GetNumber.
		/// </summary>
		private int myNumber;
		private Collider2D myCol;

		[SerializeField] private Transform kitchenBalance;
		[SerializeField] private Transform counterBalance;
		[SerializeField] private Transform kitchenBalanceGroup;
		[SerializeField] private Transform counterBalanceGroup;
		/// <summary>
		/// Half-width of the zone around either balance's centre that counts as resting on it; a
		/// counter collider 3 units wide gives 2.
		/// </summary>
		private float balanceSize;

		/// <summary>
		/// The parent given in Init; every detach from a balance, stack or hand restores this one.
		/// </summary>
		private Transform defaultParent;
		private Rigidbody2D rb;

		private Pancake main;

		[SerializeField] private ParticleSystem fx_Crunch;
		[SerializeField] private ParticleSystem fx_Disappear;

		/// <summary>
		/// Set while the held stack is over the eat zone; ResetPancake and OnTriggerStay2D both
		/// depend on it.
		/// </summary>
		private bool pepareForEat;

		//* Visual
		private Image sprite_pancake;
		[SerializeField] private Color defaultColor;
		[SerializeField] private Color inHandColor;
		[SerializeField] private Color pepareForEatColor;
		[SerializeField] private Color[] textColorList;
		[SerializeField] private GameObject p_fxAttrack;
		[SerializeField] private Collider2D col_Ground;
		[SerializeField] private GameObject fxHotPancake;
		/// <summary>
		/// Limits the hot-pancake effect to the first collision that counts.
		/// </summary>
		private bool isFirstCollisionEnter = true; // NewAssets Only
		private void Awake()
		{
			rb = GetComponent<Rigidbody2D>();
			myCol = GetComponent<Collider2D>();

			main = FindObjectOfType<Pancake>();

			// Both balances use the counter balance's width here.
			balanceSize = counterBalance.transform.GetComponent<Collider2D>().bounds.size.x / 1.5f;

			#region NewAssets

			sprite_pancake = GetComponent<Image>();

			#endregion
		}

		/// <summary>
		/// Pancake objectのPrefabをControllerから生成する時に呼び出し。
		/// 生成時のパンケーキの数値やゲームモード、親transformを渡して、オブジェクトを初期化
		/// <param name="parent">パンケーキの親transform</param><br />
		/// <param name="pos">パンケーキの初期位置</param><br />
		/// <param name="num">パンケーキの和算数値(分子)</param>
		/// </summary>
		public void Init(Transform parent, Vector3 pos, int num, bool textRandomColor = false)
		{
			// Re-enables physics in case the object was previously frozen as a held piece.
			myCol.enabled = true;
			rb.isKinematic = false;

			// Starting downward push so the new pancake drops onto the pile.
			rb.AddForce(new Vector2(0f, -150f));

			#region NewAssets

			// pancakestackからdropした時は、Broomで掃けるようinit時にpancakeのtag付け
			tag = "pancake_pancake";

			#endregion

			// 生成時は親を新規作成しているので、この取得の仕方は非推奨
			defaultParent = parent;
			// False keeps the local values, so the position below is in the parent's space, 50
			// units under the given y.
			transform.SetParent(defaultParent, false);
			transform.localPosition = new Vector3(pos.x, pos.y - 50, 0);

			sprite_pancake.color = defaultColor;

			// 生成時にしか発生しない処理はここに配置
			// ***************
			{
				myNumber = num;

				// ジェネリクスのget methodで対象オブジェクトから数値(number)textを取得
				Text text = GetComponentInChildren<Text>();
				text.text = myNumber.ToString();

				// set pancake color for new assets
				if (textRandomColor)
				{
					// Picks a random text colour from textColorList only when requested.
					var ran = Random.Range(0, textColorList.Length);
					text.color = textColorList[ran];
				}
			}

		}

		private void FixedUpdate()
		{
			//* 本体が一定の位置から落ちたら、パンケーキの消滅処理
			// 　Broomと当たり判定を取ると処理が重くてバグが発生することがある
			//* バグでパンケーキが全消去のバグが発生するので完全に表示範囲外にしたら終了の処理
			if (this.transform.position.y < -6 || this.transform.position.y > 10)
			{
				// Removed once far outside the play area, whatever else is happening to it.
				main.RemovePancake(this, false, true);
			}

			// Held pancakes and fast fallers (over 10 units/s vertically) use continuous detection
			// so they don't pass through colliders; slow ones use the cheaper discrete mode.
			if (!rb.isKinematic)
			{
				if (Mathf.Abs(rb.velocity.y) > 10f)
				{
					rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
				}
				else
				{
					rb.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
				}
			}
			else
			{
				rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
			}
		}

		public bool IsGrounded()
		{
			// Hits count up to 0.05 units past the collider's bottom edge, measured from its
			// centre.
			return Physics2D.Raycast(transform.position, -Vector3.up, myCol.bounds.extents.y + 0.05f);
		}

		/// <summary>
		/// Turns this pancake into the held piece: frozen, kinematic and a trigger, so it can pass
		/// through others and only reports overlaps.
		/// </summary>
		public void SelectPancake()
		{
			SetPepareForEatFeedback(false);

			transform.SetParent(defaultParent);
			rb.isKinematic = true;
			rb.velocity = Vector3.zero;
			rb.constraints = RigidbodyConstraints2D.FreezeAll;
			myCol.isTrigger = true;

			#region NewAssets

			// Quizモード以外では手札に入ったパンケを他のパンケ結合処理
			if (main.GameMode != PancakeGameModes.Quiz)
			{
				var size = myCol.bounds.size;

				// Candidates are tagged pancakes that are almost still (speed under 1) and
				// grounded.
				var targets = GameObject.FindGameObjectsWithTag("pancake_pancake")
					.Where(p =>
					{
						if (p != this)
						{
							return p.GetComponent<Rigidbody2D>().velocity.magnitude < 1f &&
							       p.GetComponent<Pancake_Pancake>().IsGrounded();
						}
						else
						{
							return false;
						}
					})
					.ToList();

				foreach (var t in targets)
				{
					var tPos = t.transform.position;
					var isAbove = tPos.y > transform.position.y;
					// Strictly above this one and horizontally within its width; e.g. width 2 at
					// x=0 accepts x in (-1, 1).
					var isWithinWidth = tPos.x < (transform.position.x + size.x / 2) && tPos.x > (transform.position.x - size.x / 2);

					if (isAbove && isWithinWidth)
					{
						t.GetComponent<Pancake_Pancake>().SetPepareForEatFeedback(false);
						t.GetComponent<Rigidbody2D>().isKinematic = true;
						t.GetComponent<Collider2D>().isTrigger = true;
						t.GetComponent<Rigidbody2D>().velocity = Vector3.zero;
						t.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
						// Stacked pancakes are frozen the same way and parented to the held one,
						// so they ride along with it.
						t.transform.SetParent(transform);
					}
				}
			}

			#endregion
		}

		/// <summary>
		/// With checkAll false, a pancake sitting on a balance group is left untouched; true resets
		/// it regardless.
		/// </summary>
		public void ResetPancake(bool checkAll)
		{
			if (!checkAll)
			{
				//* Collisionが発生して、親が変更されていたらreset処理をストップ
				if (transform.parent == counterBalanceGroup || transform.parent == kitchenBalanceGroup)
				{
					return;
				}
			}

			// Physics comes back for every reset pancake, including one over the eat zone, so it
			// falls under the eat-zone trigger test.
			myCol.isTrigger = rb.isKinematic = false;
			sprite_pancake.color = defaultColor;
			p_fxAttrack.SetActive(false);

			#region MyController

			// A stack aimed at the customer stops here, before the parent and constraints are
			// restored.
			if (pepareForEat)
			{
				return;
			}

			#endregion MyController

			transform.SetParent(defaultParent);

			rb.constraints = RigidbodyConstraints2D.None;
		}

		/// <summary>
		/// The crunch effect is placed at the given contact point before the pancake is removed.
		/// </summary>
		private void Eat(Vector2 contactPoint)
		{
			MultWario_SoundManager.PlaySoundInTarget(gameObject, MultWario_SoundManager.Sources.Au_Crunch);
			fx_Crunch.transform.position = contactPoint;
			fx_Crunch.Play();
			main.RemovePancake(this, false, false);
		}

		public void Kill(bool playDisappearFx)
		{
			// Detaches from any stack or balance first, so the delayed Destroy takes only this
			// object.
			transform.SetParent(defaultParent);

			// set active false
			GetComponent<Image>().enabled =
				GetComponentInChildren<Text>().enabled =
					myCol.enabled = false;
			rb.isKinematic = true;

			// Untagging drops it from later FindGameObjectsWithTag searches while it waits to be
			// destroyed.
			tag = "Untagged";
			// destroy

			if (playDisappearFx)
			{
				fx_Disappear.Play();
			}

			// With the disappear effect it waits 0.3 s, otherwise 0.1 s.
			Destroy(gameObject, playDisappearFx ? 0.3f : 0.1f);
		}

		public int GetNumber()
		{
			return myNumber;
		}

		/// <summary>
		/// Collisions on kinematic (held) pancakes are ignored.
		/// </summary>
		private void OnCollisionEnter2D(Collision2D collision)
		{
			// change Collision into Trigger
			if (rb.isKinematic)
			{
				return;
			}

			// NewAssets
			// 初回のみ熱々のパンケーキエフェクトを表示
			if (isFirstCollisionEnter && GetComponent<RectTransform>().anchoredPosition.y < 0)
			{
				// Fires once, on the first qualifying collision while the pancake sits below its
				// anchor; the spawned effect lives 1 s.
				isFirstCollisionEnter = false;
				var fx = Instantiate(fxHotPancake);
				fx.transform.position = transform.position;
				Destroy(fx, 1.0f);
			}

			// finish when pancake hit floor
			if (collision.collider == col_Ground)
			{
				MultWario_SoundManager.PlaySoundInTarget(gameObject, MultWario_SoundManager.Sources.Au_DropObj);

				// Touching the ground collider removes the pancake with a drop sound.
				main.RemovePancake(this, true, true);
			}
		}

		/// <summary>
		/// Joins a balance group when touching that balance, or a pancake already in its group,
		/// while within balanceSize of the balance's centre.
		/// </summary>
		private void OnCollisionStay2D(Collision2D collision)
		{
			if (rb.isKinematic)
			{
				return;
			}

			// Once in a group it stays until OnCollisionExit2D detaches it.
			if (transform.parent == counterBalanceGroup || transform.parent == kitchenBalanceGroup)
			{
				return;
			}

			if (collision.transform.tag == "pancake_pancake" && collision.transform.parent == kitchenBalanceGroup ||
			    collision.transform.gameObject == kitchenBalance.gameObject
			   )
			{
				if (transform.position.x < kitchenBalance.position.x + balanceSize &&
				    transform.position.x > kitchenBalance.position.x - balanceSize)
				{
					transform.SetParent(kitchenBalanceGroup);
				}
			}

			if (collision.transform.tag == "pancake_pancake" && collision.transform.parent == counterBalanceGroup ||
			    collision.transform.gameObject == counterBalance.gameObject)
			{
				if (transform.position.x < counterBalance.position.x + balanceSize &&
				    transform.position.x > counterBalance.position.x - balanceSize)
				{
					transform.SetParent(counterBalanceGroup);
				}
			}
		}

		private void OnCollisionExit2D(Collision2D collision)
		{
			// Only pancakes currently in a balance group react to separation.
			if (transform.parent != counterBalanceGroup && transform.parent != kitchenBalanceGroup)
			{
				return;
			}

			// Losing contact with the balance or any pancake in its group returns the pancake to
			// its default parent.
			if (collision.transform.gameObject == kitchenBalance.gameObject ||
			    (collision.transform.tag == "pancake_pancake" && collision.transform.parent == kitchenBalanceGroup))
			{
				transform.SetParent(defaultParent);
			}

			if (collision.transform.gameObject == counterBalance.gameObject ||
			    (collision.transform.tag == "pancake_pancake" && collision.transform.parent == counterBalanceGroup))
			{
				transform.SetParent(defaultParent);
			}
		}

		private void OnTriggerEnter2D(Collider2D collision)
		{
			// Colliders with no parent are skipped, before any tag is checked.
			if (collision.transform.parent == null)
			{
				return;
			}

			switch (collision.tag)
			{
				case "pancake_customermouth":
				{
					// Eaten at the left edge of the mouth collider, at the pancake's own height.
					var xPos = collision.transform.position.x - collision.bounds.size.x / 2;
					Eat(new Vector2(xPos, transform.position.y));
					break;
				}

				case "pancake_eatzone":
				{
					// Only the top of a held stack reacts (its parent isn't a pancake and it is
					// kinematic), marking itself and all stacked pieces.
					if (transform.parent.GetComponent<Pancake_Pancake>() == null && rb.isKinematic)
					{
						foreach (var sub in transform.GetComponentsInChildren<Pancake_Pancake>())
						{
							sub.SetPepareForEatFeedback(true);
						}

						// The customer reacts only while its animator is enabled.
						var c = collision.GetComponent<Pancake_Customer>();
						if (c.CurrentAnimator.enabled)
						{
							c.EatPrepare();
						}
					}

					break;
				}
			}
		}

		private void OnTriggerStay2D(Collider2D collision)
		{
			// Stacked pieces defer to the top pancake, which answers for the whole stack.
			if (transform.parent.GetComponent<Pancake_Pancake>() != null)
			{
				return;
			}

			// Fires once a released pancake (no longer kinematic) is still marked for eating
			// inside the zone; clearing the flag stops a repeat on later frames.
			if (collision.tag == "pancake_eatzone" && !rb.isKinematic && pepareForEat)
			{
				main.PlayerAnswer(gameObject);
				pepareForEat = false;
			}
		}

		private void OnTriggerExit2D(Collider2D collision)
		{
			// Leaving the zone with the top of a stack clears the marking on every piece and
			// reminds the customer.
			if (transform.parent.GetComponent<Pancake_Pancake>() == null && collision.tag == "pancake_eatzone")
			{
				foreach (var sub in transform.GetComponentsInChildren<Pancake_Pancake>())
				{
					sub.SetPepareForEatFeedback(false);
				}

				var c = collision.GetComponent<Pancake_Customer>();
				if (c.CurrentAnimator.enabled)
				{
					c.EatRemind();
				}
			}
		}

		/// <summary>
		/// Sets the flag, the attract effect and the tint together.
		/// </summary>
		public void SetPepareForEatFeedback(bool prepare)
		{
			pepareForEat = prepare;

			#region NewAssets

			p_fxAttrack.SetActive(prepare);
			sprite_pancake.color = prepare ? pepareForEatColor : defaultColor;

			#endregion
		}
	}
}
