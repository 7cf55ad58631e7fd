/*
 * Animates the side pipe that turns each cut of the held sushi into new sushis. PopSequence stores
 * the source sushi, then either runs PopValue once per cut, which spawns one piece per cut, or, in
 * quotition mode, runs PopValueQuotition, which builds one column of pieces and grows them on
 * every cut. Both paths run RootPopAnimationCorotine for each cut. That raises OnPop so the owner
 * can shrink the source, then plays the sound, smoke and squash. New pieces are handed out through
 * OnPopSushi. After each wait, currentSushi is checked against null, so a source that was
 * destroyed or cleared ends the animation early.
 */
using DG.Tweening;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.Tools.SushiSlasher
{
    public class SushiSlaherPipeRight : MonoBehaviour
    {
        /// <summary>
        /// Prefab spawned through the injected container for every piece the pipe emits.
        /// </summary>
        [SerializeField]
        private Sushi sushiPrefab = default;
        /// <summary>
        /// Parent of freshly spawned pieces; SetHeight keeps it at the displayer's local position,
        /// at the pipe's bottom.
        /// </summary>
        [SerializeField]
        private Transform sushiContainer = default;
        [SerializeField]
        private SpriteRenderer up = default;
        [SerializeField]
        private SpriteRenderer middle = default;
        [SerializeField]
        private SpriteRenderer down = default;
        /// <summary>
        /// Pipe body that is scaled by every squash tween; waits use DOTween.IsTweening(root), so
        /// any other tween on root also delays them.
        /// </summary>
        [SerializeField]
        private Transform root = default;
        [SerializeField]
        private bool quotitionMode = default;
        [SerializeField]
        private SushiDisplayersHandler sushiDisplayerHandler = default;
        [SerializeField]
        private GameObject smokeParticlePrefab = default;
        
        /// <summary>
        /// Used instead of plain Instantiate so spawned sushis receive their injections.
        /// </summary>
        [Inject]
        private DiContainer factory;

        /// <summary>
        /// Last height passed to SetHeight; Reset reads it to place the displayer at the bottom.
        /// </summary>
        private float currentHeight = 1;
        private SushiMergeableBase currentSushi = default;

        /// <summary>
        /// Raised once per cut, before the pop animation; Reset sets it to null, dropping every
        /// subscriber.
        /// </summary>
        public event Action OnPop;
        
        /// <summary>
        /// Raised with one piece after each PopValue, or with the whole column once a quotition run
        /// completes.
        /// </summary>
        public event Action<SushiSlaherPipeRight, List<Sushi>>  OnPopSushi;

        public SushiDisplayersHandler SushiDisplayerHandler => sushiDisplayerHandler;
        
        public void SetQuotitionMode(bool _quotition)
        {
            this.quotitionMode = _quotition;
        }

        /// <summary>
        /// The sprites are drawn for height 1, so only the excess stretches the middle. For
        /// example, _value 4 gives extra 3: root and up move to y 1.5, down to -1.5, middle becomes
        /// 1.37 by 3, and the displayer and container go to y -2. Values below 1 give no stretch.
        /// </summary>
        public void SetHeight(float _value)
        {
            float extraHeight = Mathf.Max(0, _value - 1);
            root.transform.localPosition = new Vector3(0, extraHeight * 0.5f, 0);
            up.transform.localPosition = new Vector3(0, extraHeight * 0.5f, 0);
            down.transform.localPosition = new Vector3(0, -extraHeight * 0.5f, 0);
            middle.size = new Vector2(1.37f, extraHeight);
            Vector3 newPos = sushiDisplayerHandler.transform.localPosition;
            newPos.y = -_value * 0.5f;
            sushiDisplayerHandler.transform.localPosition = newPos;
            this.sushiContainer.transform.localPosition = newPos;
            currentHeight = _value;
            // Because Reset stops coroutines and clears OnPop, resizing in the middle of a pop
            // cancels it.
            Reset();
        }
        
        /// <summary>
        /// The smoke is parented to root at z 0.5, so it follows root's scale and sits in front of
        /// the pipe.
        /// </summary>
        private void SmokeEffect()
        {
            SoundMgr.PlaySoundOnCam("Sounds/chtonk2", 0.3f, false);
            GameObject explosion = Instantiate(smokeParticlePrefab);
            explosion.transform.SetParent(root);
            explosion.transform.localScale = Vector3.one;
            explosion.transform.localPosition = new Vector3(0, 0, 0.5f);

        }

        /// <summary>
        /// Squashes the pipe, then spawns one piece with multiplier _multiplier and multiplicand 1
        /// at the container origin and slides it out. It then plays the pop and hands the piece
        /// out. Every duration is divided by speed.
        /// </summary>
        private IEnumerator PopValue(int _multiplier, int _multiplicand, float speed)
        {
            if(currentSushi == null)
                yield break;
            
            
            root.DOScaleX(0.75f, 0.2f / speed).SetEase(Ease.OutQuad);
            yield return new WaitWhile(() => DOTween.IsTweening(root));
            // The source can be destroyed while the squash runs, so this re-check stops the piece
            // from being spawned.
            if(this.currentSushi == null)
                yield break;



            List<Sushi> newSushis = new List<Sushi>();

            Sushi newSushi = factory.InstantiatePrefab(sushiPrefab).GetComponent<Sushi>();
            newSushi.transform.SetParent(this.sushiContainer);
            newSushi.SetValues(_multiplier, 1);
            newSushi.transform.localPosition = Vector3.zero;
            newSushis.Add(newSushi);

            // Target is 2 units right and half a unit up from the container origin.
            Vector3 newpos = new Vector3(2, newSushi.transform.localPosition.y + 0.5f);
            var sequ = DOTween.Sequence();
            sequ.Append(newSushi.transform.DOLocalMove(newpos, 0.1f / speed).SetEase(Ease.InQuad));
            // Inserted at time 0 with the sequence's current length, so the bounce runs alongside
            // the 0.1/speed move.
            sequ.Insert(0, newSushi.transform.DOScaleY(0.95f, sequ.Duration()).SetEase(Ease.OutBounce));
            yield return new WaitWhile(() => DOTween.IsTweening(newSushi.transform));

            yield return StartCoroutine(RootPopAnimationCorotine(speed));
            
            OnPopSushi?.Invoke(this,newSushis);
        }

        /// <summary>
        /// Builds _multiplier horizontal pieces once, stacked at y 0 up to _multiplier-1, with
        /// colliders off so they can't be grabbed mid-animation. On each of _multiplicand cuts,
        /// every piece is set to (i+1, 1). For example, 3 and 4 end with three pieces valued (4,
        /// 1).
        /// </summary>
        private IEnumerator PopValueQuotition(int _multiplier, int _multiplicand)
        {
            root.DOScaleX(0.75f, 0.2f).SetEase(Ease.OutQuad);
            yield return new WaitWhile(() => DOTween.IsTweening(root));

            if(this.currentSushi == null)
                yield break;
            
            List<Sushi> newSushis = new List<Sushi>();
            for (int i = 0; i < _multiplier; i++)
            {
                var newSushi = factory.InstantiatePrefab(sushiPrefab).GetComponent<Sushi>();
                newSushi.SetIsVertical(false);
                newSushi.transform.SetParent(this.sushiContainer);
                newSushi.transform.localPosition = new Vector3(0, i);
                var col = newSushi.gameObject.GetComponentsRecu<BoxCollider>();
                col.ForEach(x => x.enabled = false);
                newSushis.Add(newSushi);
            }

            float speed = 1;
            for (int i = 0; i < _multiplicand; i++)
            {
                // Speed grows by 1 at cuts 10, 20 and so on, up to 20. With 25 cuts, cuts 0 to 9
                // run at speed 1, 10 to 19 at 2, and 20 to 24 at 3.
                if (i > 0 && i % 10 == 0 && speed < 20)
                    speed++;
                
                root.DOScaleY(0.95f, 0.2f/speed).SetEase(Ease.OutBounce);
                yield return new WaitWhile(() => DOTween.IsTweening(root));
                
                for (int j = 0; j < _multiplier; j++)
                {
                    newSushis[j].SetValues(i + 1, 1);
                }
                
                yield return StartCoroutine(RootPopAnimationCorotine(speed));

                // When aborting, the pieces built so far are destroyed and OnPopSushi is never
                // raised.
                if (this.currentSushi == null)
                {
                    for (int j = 0; j < _multiplier; j++)
                    {
                        Destroy(newSushis[j].gameObject);
                    }
                    yield break;
                }

               
            }
            
            OnPopSushi?.Invoke(this,newSushis);

        }

        /// <summary>
        /// OnPop fires before the tween, so listeners update the source while the pipe bounces. At
        /// speed 1 a pop lasts 0.2 + 0.1 seconds of tween plus a 0.3 second pause.
        /// </summary>
        private IEnumerator RootPopAnimationCorotine(float speed)
        {
            OnPop?.Invoke();
            SmokeEffect();
            
            var sequ = DOTween.Sequence();
            sequ.Append(root.DOScale(new Vector3(1.15f, 1), 0.2f/speed).SetEase(Ease.OutBounce));
            sequ.Append(root.DOScaleX(1, 0.1f/speed).SetEase(Ease.InQuad));
            yield return new WaitWhile(() => DOTween.IsTweening(root));
            
            yield return new WaitForSeconds(0.3f/speed);
        }


        /// <summary>
        /// In normal mode the loop calls PopValue for i from 1 to multiplicand, with the same speed
        /// ramp. For example, 12 cuts run 1 to 9 at speed 1 and 10 to 12 at speed 2.
        /// </summary>
        public IEnumerator PopSequence(SushiMergeableBase sushiMergeable, int _multiplier, int multiplicand)
        {
            this.currentSushi = sushiMergeable;
            
            if (quotitionMode)
            {
                yield return PopValueQuotition(_multiplier, multiplicand);
            }
            else
            {
                float speed = 1;
                for (int i = 1; i < multiplicand + 1; i++)
                {
                    if (i > 0 && i % 10 == 0 && speed < 20)
                        speed++;
                    
                    yield return PopValue(_multiplier, i, speed);
                }
            }
        }

        /// <summary>
        /// Returns the pipe to rest: root scale 1, displayer cleared and set to (0, 0), placed at x
        /// 1.8 and half the current height below centre.
        /// </summary>
        public void Reset()
        {
            StopAllCoroutines();
            sushiDisplayerHandler.Clear();
            this.root.transform.localScale = Vector3.one;
            sushiDisplayerHandler.SetValue(0, 0);
            var newPos = sushiDisplayerHandler.transform.localPosition;
            newPos.y = -currentHeight * 0.5f;
            newPos.x = 1.8f;
            sushiDisplayerHandler.transform.localPosition = newPos;
            OnPop = null;
        }

    }
}
