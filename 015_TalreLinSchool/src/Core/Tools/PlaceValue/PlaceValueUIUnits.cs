/*
 * Shows a square label over each place-value rail spawner, giving its cube count and a place-value
 * name. Setup runs on the rail's onInitialized and builds one label per spawner through the
 * Zenject instantiator, so the prefab gets its injections. Each LateUpdate places every label at
 * its spawner's centre and sizes it from the spawner's world size. No label may be larger than the
 * current spawner's label.
 */
using System.Collections.Generic;
using Humanizer;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.PlaceValue
{
	public class PlaceValueUIUnits : MonoBehaviour
	{
		[Inject] private IInstantiator instantiator;
		
		[SerializeField] private Canvas    canvas;
		[SerializeField] private Camera    cam;
		[SerializeField] private PlaceValueRail placeValueRail;
		[SerializeField] private PlaceValueUIPower prefab;
		[SerializeField] private List<RectTransform> units;
		/// <summary>
		/// Kept parallel to units: powerUI[i] is the text component inside units[i].
		/// </summary>
		[SerializeField] private List<PlaceValueUIPower> powerUI;
		
		void Awake()
		{
			placeValueRail.onInitialized += Setup;
		}

		void Setup()
		{
			gameObject.ClearAllChild();
			units.Clear();
			powerUI.Clear();
			for (int i = 0; i < placeValueRail.Spawners.Count; i++)
			{
				RectTransform unit = instantiator.InstantiatePrefabForComponent<PlaceValueUIPower>(prefab).GetComponent<RectTransform>();
				unit.gameObject.layer = LayerMask.NameToLayer("PlaceValue");
				unit.transform.SetParent(transform);
				unit.transform.localScale = Vector3.one;
				units.Add(unit);
				// GetComponentInChildren also checks the root object itself, so the root prefab
				// component is found too.
				powerUI.Add(unit.GetComponentInChildren<PlaceValueUIPower>());
			}
		}

		void LateUpdate()
		{
			float maxSize = 0;
			// If currentIdx is out of range, maxSize stays 0 and every label is sized 0.
			if (placeValueRail.Spawners.Count > placeValueRail.currentIdx)
			{
				// The factor 10 turns world size into UI units, and the same factor is used per
				// spawner below.
				maxSize = placeValueRail.CurrentSize * placeValueRail.Spawners[placeValueRail.currentIdx].transform.lossyScale.x * 10;
			}
			
			for (int i = 0; i < placeValueRail.Spawners.Count; i++)
			{
				RectTransform unit = units[i];
				Vector3 pos = placeValueRail.Spawners[i].transform.position;
				unit.position = worldToUISpace(cam, canvas, pos);
				
				float size = placeValueRail.Spawners[i].Size * placeValueRail.Spawners[i].transform.lossyScale.x * 10;
				// Caps at the current spawner's size. Size 3 at lossyScale.x 0.2 gives 6, and a
				// maxSize of 4 makes it 4.
				size = Mathf.Min(maxSize, size);
				var pow = placeValueRail.Spawners[i].Pow;
				var cubesCount = placeValueRail.Spawners[i].CubesCount;
				unit.sizeDelta = new Vector2(size, size);

				powerUI[i].SetValue($"{cubesCount}");
				// The unit name comes from the count and the spawner's Pow, so it is updated every
				// frame together with the number.
				powerUI[i].SetUnit(cubesCount.GetPlaceValueNameFromPower(pow));
			}
		}

		public Vector3 worldToUISpace(Camera _camera, Canvas _parentCanvas, Vector3 _worldPos)
		{
			//Convert the world for screen point so that it can be used with ScreenPointToLocalPointInRectangle function
			Vector3 screenPos = _camera.WorldToScreenPoint(_worldPos);
			Vector2 movePos;

			//Convert the screenpoint to ui rectangle local point
			RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentCanvas.transform as RectTransform, screenPos, _parentCanvas.worldCamera, out movePos);
			//Convert the local point to world point
			return _parentCanvas.transform.TransformPoint(movePos);
		}

		private void OnDestroy()
		{
			if (placeValueRail != null)
			{
				placeValueRail.onInitialized -= Setup;
			}
		}
	}
}
