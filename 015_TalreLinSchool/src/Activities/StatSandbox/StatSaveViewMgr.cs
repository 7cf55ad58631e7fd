/*
 * Builds the grid of saved snapshots. On start it fits the grid's cell width to the space
 * available, loads the save data and calls Refresh. Refresh tears down the grid and rebuilds one
 * button per snapshot, followed by a persistent AddNew button. Each snapshot button shows small
 * images of its slot labels and, when the snapshot has room, a "more" placeholder. Clicking a
 * button selects or adds a snapshot in the data and returns to the main panel. Bin mode hands a
 * delete callback to the StatBinnable on each button, and a delete rebuilds the grid and re-arms
 * bin mode at the end of the frame.
 */
using TalreLin.School.Activities.StatSandbox.Storage;
using TalreLin.School.Activities.StatSandbox.PhotoshopFilter;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Linq;

namespace TalreLin.School.Activities.StatSandbox {
	public class StatSaveViewMgr : MonoBehaviour {
		#region Connected Object
		[Inject] IInstantiator instantiator;

		[SerializeField] GridLayoutGroup gridLayout;
		[SerializeField] StatPanelSelector panelSelector;
		[SerializeField] StatSaveMgr data;
		[SerializeField] StatLooks looks;
		#endregion

		#region Sprites
		[SerializeField] Sprite newButtonUp;
		[SerializeField] Sprite newButtonDown;
		[SerializeField] Sprite savedButtonUp;
		[SerializeField] Sprite savedButtonDown;
		[SerializeField] Sprite labelMore;
		[SerializeField] Sprite overLabel;
		[SerializeField] Color addNewTint;
		#endregion

		#region Fine Tune
		/// <summary>
		/// Slot limit per snapshot; a snapshot below it gets a "more" placeholder after its labels.
		/// </summary>
		[SerializeField] int maxSlotsPerSnapshot = 6;
		#endregion

		#region Special Children
		[SerializeField] StatBin bin;

		RectTransform gridRT;
		RectTransform addNewRT;
		#endregion


		#region Functions
		//init
		void Start() {
			gridRT = transform.Find("Grid") as RectTransform;
			Vector2 cellSize = gridLayout.cellSize;
			float amountInOneRow = gridLayout.constraintCount;
			// Width left for one cell after a 20-unit margin and the gaps between columns; e.g. a
			// 500-wide grid with 3 columns and spacing 10 gives (500 - 20 - 20) / 3 ≈ 153.3. Cells
			// are only shrunk to this, never widened.
			float appropriateCellWidth = (gridRT.rect.width - 20 - (amountInOneRow - 1) * gridLayout.spacing.x) / amountInOneRow;
			if (cellSize.x > appropriateCellWidth) {
				cellSize.x = appropriateCellWidth;
				gridLayout.cellSize = cellSize;
			}

			// Data must be loaded before Refresh, which reads the snapshot count and slots.
			data.Load();
			Refresh();
		}

		public void Refresh() {
			// The AddNew button is found or created once and then reused; the end of Refresh keeps
			// it as the grid's last child.
			if (!addNewRT) {
				                addNewRT = gridRT.Find("AddNew") as RectTransform;
				              if (!addNewRT) {
					               var addNewGo = new GameObject("AddNew");
					                addNewRT = addNewGo.AddRectransform(gridRT, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleMiddle, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));
					                var image = addNewGo.AddComponent<Image>();
					                image.sprite = newButtonUp;
					                image.preserveAspect = true;

					                var button = addNewGo.AddComponent<Button>();
					                SpriteState ss = button.spriteState;
					                ss.highlightedSprite = newButtonUp;
					                ss.pressedSprite = newButtonDown;
					                button.transition = Selectable.Transition.SpriteSwap;
					                button.spriteState = ss;
					                button.onClick.RemoveAllListeners();
					                button.onClick.AddListener(() => {
						                // The sibling index is read at click time; once the
						                // children destroyed by Refresh are gone it equals the
						                // number of snapshot buttons in front of AddNew.
						                data.AddSnapshot(addNewRT.GetSiblingIndex());
						                panelSelector.ToMainPanel();
					             });

					                addNewGo.AddComponent<ImagePhotoshop>().ColorTint = addNewTint;
				            }
			             }

			// Removes every child but the last, which relies on AddNew being last. Destroy only
			// takes effect after the current frame's update, so the old children still count as
			// grid children until then.
			for (int i = gridRT.childCount - 2; i >= 0; --i) {
				Destroy(gridRT.GetChild(i).gameObject);
			}

			for (int snapshotIndex = 0; snapshotIndex < data.SnapshotCount; ++snapshotIndex) {
				var go = new GameObject("SnapShot" + snapshotIndex);
				var rt = go.AddRectransform(gridRT, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleMiddle, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

				Image image = go.AddComponent<Image>();
				image.sprite = savedButtonUp;
				image.preserveAspect = true;

				Button button = go.AddComponent<Button>();
				SpriteState ss = button.spriteState;
				ss.highlightedSprite = savedButtonUp;
				ss.pressedSprite = savedButtonDown;
				button.transition = Selectable.Transition.SpriteSwap;
				button.spriteState = ss;
				button.onClick.RemoveAllListeners();
				// Copy of the loop index, so each listener keeps its own value instead of sharing
				// the loop variable.
				var capturedIdx = snapshotIndex;
				button.onClick.AddListener(() => {
					data.SetCurrentSnapshot(capturedIdx);
					panelSelector.ToMainPanel();
				});

				// Created through the Zenject instantiator so the component receives its injected
				// dependencies; SetBinMode finds these components later.
				instantiator.InstantiateComponent<StatBinnable>(go);

				// A nested grid lays out the label images inside the button in three columns of
				// 58-unit cells.
				GridLayoutGroup grid = go.AddComponent<GridLayoutGroup>();
				grid.cellSize = new Vector2(58, 58);
				grid.spacing = new Vector2(12, 12);
				grid.childAlignment = TextAnchor.MiddleCenter;
				grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
				grid.constraintCount = 3;

				var snapshot = data.GetSnapshot(snapshotIndex);

				int labelIdx = 1;
				foreach (var slot in snapshot.Slots) {
					var labelGo = new GameObject("Label" + labelIdx);
					var crt = labelGo.AddRectransform(rt, RectTransformAnchorPosition.TopLeft, RectTransformPivotPosition.MiddleMiddle, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

					labelGo.AddComponent<RawImage>().texture = slot.label.GetColoredCopy(looks.GetEdgeColor(slot.label.idxColor));

					var overLabelGo = new GameObject("Label" + labelIdx);
					var crtr = overLabelGo.AddRectransform(crt, RectTransformAnchorPosition.MiddleMiddle, RectTransformPivotPosition.MiddleMiddle, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

					overLabelGo.AddComponent<Image>().sprite = overLabel;
					// The frame image reaches 4 units past each edge of the label image it sits
					// on.
					crtr.offsetMax = Vector2.one * 4;
					crtr.offsetMin = -crtr.offsetMax;

					labelIdx++;
				}

				// Only one placeholder is added, however many slots are free; a snapshot with
				// maxSlotsPerSnapshot slots or more gets none.
				if (snapshot.Slots.Count() < maxSlotsPerSnapshot) {
					var labelMoreGo = new GameObject("LabelMore");
					var crtr = labelMoreGo.AddRectransform(rt, RectTransformAnchorPosition.TopLeft, RectTransformPivotPosition.MiddleMiddle, new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0));

					Image img = labelMoreGo.AddComponent<Image>();
					img.preserveAspect = true;
					img.sprite = labelMore;
				}
			}

			// Moves AddNew behind the newly appended snapshot buttons and hides it once six
			// snapshots exist; that limit is a literal here, separate from maxSlotsPerSnapshot.
			addNewRT.SetAsLastSibling();
			addNewRT.gameObject.SetActive(data.SnapshotCount < 6);
		}


		public void SetBinMode(bool toOn) {
			// Only binnables under the grid right now are affected, so buttons built by a later
			// Refresh start without the callback.
			var binnableInChildren = gridRT.GetComponentsInChildren<StatBinnable>();

			if (toOn) {
				foreach (var binnable in binnableInChildren) {
					binnable.Callback = RequestDeleteSave;
				}
			} else {
				foreach (var binnable in binnableInChildren) {
					binnable.Clean();
				}
			}
		}


		/// <summary>
		/// Refresh rebuilds the buttons, so bin mode has to be set again on the new StatBinnable
		/// components.
		/// </summary>
		void RequestDeleteSave(int idx) {
			data.DeleteSave(idx);
			Refresh();

			StartCoroutine(RefreshBinCoroutine());
		}

		IEnumerator RefreshBinCoroutine() {
			// Waiting for the end of the frame lets the destroyed buttons disappear before
			// GetComponentsInChildren runs, so the callback lands on the rebuilt ones.
			yield return new WaitForEndOfFrame();
			SetBinMode(true);
		}
		#endregion
	}

}
