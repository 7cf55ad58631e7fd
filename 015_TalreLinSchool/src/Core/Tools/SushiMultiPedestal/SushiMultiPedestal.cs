/*
 * Keeps a row of pedestals and checks whether their sushi all share one multiplier.
 * SetPedestalCount adds pedestals at the right end or removes them from it, and each created
 * pedestal reports links back through OnSushiSpoted. When the count changes or a sushi is spotted,
 * the row is judged only if every pedestal holds a sushi. Equal multipliers play a success sound
 * and spawn particles; a mismatch plays another sound and rejects every sushi.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.SushiMultiPedestal
{
    public class SushiMultiPedestal : MonoBehaviour
    {
        [SerializeField] private List<Pedestal> pedestals = new List<Pedestal>();
        [SerializeField] private Pedestal pedestalprefab = default(Pedestal);
        [SerializeField] private GameObject rootPedestals = default(GameObject);
        [SerializeField] private List<GameObject> particlesPrefab = new List<GameObject>();

        public List<Pedestal> Pedestals => this.pedestals;

        private void Awake()
        {
            // Starts with one pedestal; entries already in the serialized list count toward it.
            this.SetPedestalCount(1);
        }

        /// <summary>
        /// set number of pedestals in parallel.
        /// update all the values of the pedestal engaged in the calculation
        /// </summary>
        public void SetPedestalCount(int _v)
        {
            // An unchanged count does nothing, not even a re-check.
            if (_v != this.pedestals.Count)
            {
                if (_v > this.pedestals.Count)
                {
                    for (int i = 0, max = _v - this.pedestals.Count; i < max; i++)
                    {
                        Pedestal pede = this.CreatePedestal();
                        this.pedestals.Add(pede);
                        // Placed after appending, so the pedestal at index n sits at x = 2n;
                        // growing from 1 to 3 places the new ones at x 2 and 4.
                        pede.transform.localPosition = new Vector3(2 * (this.pedestals.Count -1), 0, 0);
                    }
                }
                else if (_v < this.pedestals.Count)
                {
                    for (int i = 0, max = this.pedestals.Count - _v; i < max; i++)
                    {
                        // Removes from the end; each removed pedestal rejects its sushi, which
                        // moves it off and unhooks it before the pedestal is destroyed.
                        Pedestal pede = this.pedestals[this.pedestals.Count - 1];
                        this.pedestals.Remove(pede);
                        pede.Reject();
                        Destroy(pede.gameObject);
                    }
                }

                // Re-checks because removing an empty pedestal can leave every remaining one
                // filled, while adding one leaves an empty pedestal and skips the check.
                this.VerifyAllPedestalValues();
            }
        }

        private Pedestal CreatePedestal()
        {
            var returnValue = Instantiate(this.pedestalprefab);
            returnValue.transform.SetParent(this.rootPedestals.transform);
            // Set to one after parenting, since SetParent keeps the world scale and would
            // otherwise adjust the local scale to the root's.
            returnValue.transform.localScale = Vector3.one;
            returnValue.OnSushiSpoted += this.VerifyPedestals;
            return returnValue;
        }

        /// <summary>
        /// method called when a sushi set on a pedestal
        /// </summary>
        private void VerifyPedestals(Pedestal _pedestal)
        {
            this.VerifyAllPedestalValues();
        }

        /// <summary>
        /// method verifying all pedestlas to union
        /// DOES NOTHING IF ONE PEDESTAL SETTED HAS NO SUSHI
        /// </summary>
        private void VerifyAllPedestalValues()
        {
            if (this.AllPedestalFilled())
            {
                if (this.IsCorrect())
                {
                    List<int> values = this.GetValues();
                    SoundMgr.PlaySoundOnCam("Sounds/yeah", 0.25f);
                    this.particlesPrefab.ForEach(x => 
                        { 
                            var particle = Instantiate(x);
                            particle.transform.SetParent(this.transform);
                            // Particles spawn at x equal to the pedestal count and y at half the
                            // shared multiplier, e.g. 3 pedestals of multiplier 4 give (3, 2, 1).
                            particle.transform.localPosition = new Vector3(values.Count * 0.5f * 2, values[0] * 0.5f, 1);
                            particle.transform.localScale = Vector3.one;
                        });
                }
                else
                {
                    SoundMgr.PlaySoundOnCam("Sounds/puuu", 0.25f);
                    this.RejectAll();
                }
            }
        }

        /// <summary>
        /// get list of values of the different pedestals
        /// </summary>
        public List<int> GetValues()
        {
            var returnValue = new List<int>();

            // Values in list order, left to right, with 0 for empty pedestals.
            for (var i = 0; i < this.pedestals.Count; i++)
            {
                returnValue.Add(this.pedestals[i].GetValue());
            }

            return returnValue;
        }

        /// <summary>
        /// get if all pedestals are filled
        /// </summary>
        private bool AllPedestalFilled()
        {
            // An empty list counts as filled; IsCorrect then returns false for it.
            var returnValue = true;

            this.pedestals.ForEach(x => { if (x.CurrentSushi == null) returnValue = false; });

            return returnValue;
        }

        /// <summary>
        /// check if all sushi has the same multiplicator
        /// </summary>
        private bool IsCorrect()
        {
            var returnValue = true;
            // -1 means no reference yet; the first filled pedestal sets it and every later one
            // must match.
            var valueTest = -1;
            if (this.pedestals.Count > 0)
            {
                this.pedestals.ForEach(x =>
                {
                    if (x.CurrentSushi == null)
                    {
                        returnValue = false;
                    }
                    else
                    {
                        if (valueTest == -1)
                        {
                            valueTest = x.CurrentSushi.Multiplier;
                        }
                        else if (valueTest != -1)
                        {
                            if (x.CurrentSushi.Multiplier != valueTest)
                            {
                                returnValue = false;
                            }
                        }
                    }
                });
            }
            else
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// call reject methodes on all pedestals
        /// </summary>
        public void RejectAll()
        {
            // Pedestals without a sushi ignore Reject.
            this.pedestals.ForEach(x => { x.Reject(); });
        }
    }
}
