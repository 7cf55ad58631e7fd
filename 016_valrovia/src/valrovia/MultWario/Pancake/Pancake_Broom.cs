/*
 * Controls a broom: it rests at a spot until CatchDropBroom(true) turns on its child trigger
 * collider and moves it last among its siblings, and CatchDropBroom(false) turns the collider off
 * and puts it back at the spot recorded in Start. A coroutine started in Start checks every 0.3 s
 * and plays the halo effect only while the broom is not held and some object tagged pancake_vomit
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.MultWario.Pancake
{
    public class Pancake_Broom : MonoBehaviour
    {
        Vector2 defaultPosition;
        Collider2D broomCol;
        bool isCatching;

        [SerializeField] ParticleSystem fxHalo;

        void Awake()
        {
            // The collider on the first child does the sweeping, so it stays off until the broom
            // is caught.
            broomCol = transform.GetChild(0).GetComponent<Collider2D>();
            broomCol.enabled = false;
        }

        void Start()
        {
            defaultPosition = transform.position;
            ResetBroom();
            StartCoroutine(CheckVomitCoroutine());
        }

        public void CatchDropBroom(bool catching)
        {
            isCatching = catching;
            broomCol.enabled = isCatching;
            if (isCatching) CatchBroom();
            else ResetBroom();
        }

        IEnumerator CheckVomitCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.3f);
                if (isCatching)
                {
                    if(fxHalo.isPlaying) fxHalo.Stop();
                }
                else
                {
                    if(GameObject.FindGameObjectWithTag("pancake_vomit") != null) {
                        if(!fxHalo.isPlaying) fxHalo.Play();
                    }
                    else
                    {
                        if(fxHalo.isPlaying) fxHalo.Stop();
                    }
                }
            }
        }

        void ResetBroom()
        {
            transform.position = defaultPosition;
            transform.SetAsFirstSibling();
        }

        void CatchBroom()
        {
            transform.SetAsLastSibling();
        }
    }
}
