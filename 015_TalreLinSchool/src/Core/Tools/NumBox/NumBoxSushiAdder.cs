using DG.Tweening;
using TalreLin.School.Core.Tools.NbrLineD; // for TransformExtension
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using Zenject;
using Sushi = TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Sushi;

namespace TalreLin.School.Core.Tools.NumBox
{
    /// <summary>
    /// Connects SushiSpot and PipeBox in the NumBox. When a sushi rod is dropped
    /// onto the spot, removes one unit from the sushi and generates a noom that
    /// fills the pipe.
    /// </summary>
    public class NumBoxSushiAdder : MonoBehaviour
    {
        [Inject]
        protected IInstantiator instantiator;
        
        [SerializeField] private SushiSpot sushiSpot;
        [SerializeField] private PipeBox pipeBox;
        [SerializeField] private ValuableBase noomPrefab;
        private Sushi currentSushi;
        private GameObject currentNoom;
        private bool animatingAddition;

        private void Start()
        {
            sushiSpot.m_OnCompute += OnSushiDroppedOntoPipe;
        }

        /// <summary>
        /// Runs when the sushi spot computes. A drop that already sits on a spot, or one made while
        /// an addition is still running, is ignored, so only one rod is fed at a time.
        /// </summary>
        private void OnSushiDroppedOntoPipe(SushiMergeableBase droppedSushi)
        {
            // Add new noom to PipeBox.
            if (droppedSushi.CurrentSpot != null || animatingAddition)
                return;

            // Stays set until FinishAddAnimation, which blocks further drops for the whole
            // sequence.
            animatingAddition = true;
            // Sushi rods get placed on NumBox spot automatically on mouse up, surprisingly! Move it back and animate.
            foreach (var o in droppedSushi.GetComponentsInChildren<BoxCollider>())
                o.enabled = false;

            // Claiming the spot here makes a second compute event for the same rod fail the
            // CurrentSpot check above.
            droppedSushi.SetCurrentSpot(gameObject);
            currentSushi = droppedSushi.GetComponent<Sushi>();
            // The move lasts a tenth of the distance in seconds, so it runs at a constant 10 units
            // per second; a rod 5 units away takes 0.5 s.
            var distance = Vector3.Distance(currentSushi.transform.position, pipeBox.transform.position);
            currentSushi.transform
                .DOMove(pipeBox.transform.position, distance / 10)
                .OnComplete(ReplaceLeftmostSushiRodWithNoom);

            // Removing before adding keeps a single subscription, so OnNoomFillsPipe is never
            // called twice per fill.
            pipeBox.m_EvtFill.RemoveListener(OnNoomFillsPipe);
            pipeBox.m_EvtFill.AddListener(OnNoomFillsPipe);
        }

        /// <summary>
        /// Makes a one-unit noom and removes one unit from the rod: a rod at Multiplicand 3 drops
        /// to 2, and a rod at 1 is destroyed, so currentSushi reads null from then on.
        /// </summary>
        private void ReplaceLeftmostSushiRodWithNoom()
        {
            // Created before the rod changes, because CreateNoom reads currentSushi.Multiplier.
            var newNoom = CreateNoom();
            
            // If only one unit in the multiplicand left, destroy the sushi rod,
            // else reduce its quantity
            if (currentSushi.Multiplicand == 1)
                Destroy(currentSushi.gameObject);
            else currentSushi.SetValues(currentSushi.Multiplier, currentSushi.Multiplicand - 1);

            // The speed override stays on until FinishAddAnimation, so each noom in the chain
            // fills at the same fixed speed of 15.
            pipeBox.OverrideSpeedToAddOne = true;
            pipeBox.CustomSpeedToAddOne = 15;
            pipeBox.SetVlb(newNoom);
        }

        private ValuableBase CreateNoom()
        {
            currentNoom = instantiator.InstantiatePrefab(noomPrefab.gameObject);
            var newNoom = currentNoom.GetComponent<ValuableBase>();
            // Each noom carries the rod's Multiplier as its value.
            newNoom.SetValue(currentSushi.Multiplier, 1000);
            currentNoom.transform.position = pipeBox.transform.position;
            return newNoom;
        }

        /// <summary>
        /// Runs after Update, while the noom is being fed, so the rod and this spot follow the noom
        /// and are not left behind.
        /// </summary>
        private void LateUpdate()
        {
            if (currentNoom != null && currentSushi != null)
            {
                // Lock sushi spot and sushi rod relative to noom
                currentSushi.transform.position = currentNoom.transform.position + Vector3.right;
                // that was easier than Anchor system, though harder to adapt should we change my mind
                transform.SetX(currentNoom.transform.position.x);
            }
        }
        
        /// <summary>
        /// Fires at the start and at the end of each fill; only the end event moves the chain on.
        /// </summary>
        private void OnNoomFillsPipe(bool isFillStartEvent)
        {
            if (isFillStartEvent)
                return;

            // Noom fully jumped into NumBox, check if we should replace next 
            // sushi rod with a noom
            if (currentSushi != null)
                // I don't know why but this replaces 2 sushis with noom in some cases.
                // Possibly something related to Update being called before the sushi is even destroyed.
                // I guess a quick and easy workaround is adding a wait... possibly 0.1f.
                Invoke("ReplaceLeftmostSushiRodWithNoom", 0.1f);
            else FinishAddAnimation();
        }

        /// <summary>
        /// Undoes the state set when the rod was dropped, so the next drop is accepted again and
        /// PipeBox goes back to its own speeds.
        /// </summary>
        private void FinishAddAnimation()
        {
            pipeBox.m_EvtFill.RemoveListener(OnNoomFillsPipe);
            pipeBox.OverrideSpeedToAddOne = false;
            animatingAddition = false;
        }

        /// <summary>
        /// Unsubscribes from both events so neither object calls back into a destroyed adder.
        /// </summary>
        private void OnDestroy()
        {
            sushiSpot.m_OnCompute -= OnSushiDroppedOntoPipe;
            pipeBox.m_EvtFill.RemoveListener(OnNoomFillsPipe);
        }
    }
}
