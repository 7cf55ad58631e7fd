/*
 * Keeps the sushi board and a list of SushiModel values in sync, serving as the state source for
 * achievements. GetState reads every sushi from the injected manager into models. SetState clears
 * the scene, raising OnSushiDestroyed before each Destroy. It then instantiates one prefab per
 * model through the DI container and raises OnSushiCreated for each.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using VALROVIA.Core;
using System;
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.DragCreator;
using UnityEngine.Assertions;


namespace TalreLin.School.Activities.SushiArray_Sandbox
{
    public class SushiArraySceneStateManager : MonoBehaviour, ISushiCreator, ISushiDestructor, IStateable<List<SushiModel>>
    {

        [SerializeField] private Sushi sushiPrefab;
        [Inject] private DiContainer instantiator;
        [Inject] private ISushiManager sushiManager;

        public event Action<Sushi> OnSushiCreated;
        public event Action<Sushi> OnSushiDestroyed;

        public void SetState(List<SushiModel> state)
        {
            ClearScene();

            foreach (var sushiModel in state)
            {
                var sushi = instantiator.InstantiatePrefabForComponent<Sushi>(sushiPrefab);
                // Every rebuilt sushi starts at the origin with no rotation; only its values and
                // flags come from the model.
                sushi.transform.position = Vector3.zero;
                sushi.transform.rotation = Quaternion.identity;
                // dimensionY is passed first and dimensionX second, while GetState reads X from
                // Multiplicand and Y from Multiplier; keep these two mappings in step when
                // changing either.
                sushi.SetValues(sushiModel.dimensionY, sushiModel.dimensionX);
                sushi.SetIsVertical(sushiModel.isVertical);
                sushi.DivisionMode = sushiModel.isDivision;
                OnSushiCreated?.Invoke(sushi);
            }
        }

        public List<SushiModel> GetState()
        {            
            // Works on a copied list, so the snapshot reflects the manager's sushis at the moment
            // of the call.
            var sushis = sushiManager.Sushis.ToList();

            // Serialize current state into array of sushi models
            var sushiModels = new List<SushiModel>(sushis.Count);
            foreach (var sushi in sushis)
            {
                var sushiModel = new SushiModel();
                sushiModel.dimensionX = sushi.Multiplicand;
                sushiModel.dimensionY = sushi.Multiplier;
                sushiModel.isDivision = sushi.DivisionMode;
                sushiModel.isVertical = sushi.IsVertical;
                sushiModels.Add(sushiModel);
            }
            return sushiModels;
        }
        
        private void ClearScene()
        {
            // Iterates a copy, so the loop is unaffected if the manager's collection changes
            // during the destroy events.
            var sushis = sushiManager.Sushis.ToList();
            foreach(var sushi in sushis)
            {
                OnSushiDestroyed?.Invoke(sushi);
                Destroy(sushi.gameObject);
            }
        }
    }
    
}
