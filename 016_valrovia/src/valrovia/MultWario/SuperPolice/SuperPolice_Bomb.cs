/*
 * A bomb that falls down the UI. SuperPolice.CreateNewBomb calls InitTile with the current tile
 * creation speed, and that call starts the fall. FixedUpdate then moves the bomb down at that
 * speed while the game runs, and destroys it once it goes below y -310. Clicking the bomb plays a
 * sound at its position and turns on its light for half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.MultWario.SuperPolice
{
	public class SuperPolice_Bomb : MonoBehaviour
	{
		[SerializeField]
		GameObject p_light; // lumiere de la bombe

		RectTransform myRectTransform; // recttransform of this gameobject
		SuperPolice main; // reference to main
        float speed; // made fall speed
		bool startMove; // this tile is moving
		Coroutine carHornCoroutine;

        private void Awake()
        {
			main = FindObjectOfType<SuperPolice>();
			myRectTransform = GetComponent<RectTransform>();
        }

		private void FixedUpdate()
		{
			// When main.gameStart turns false the bomb stops where it is but is not destroyed.
			if (!main.gameStart || !startMove)
				return;

			if (myRectTransform.anchoredPosition.y < -310)
			{
				Destroy(gameObject);
				return;
			}

			myRectTransform.anchoredPosition = new Vector3(myRectTransform.anchoredPosition.x, myRectTransform.anchoredPosition.y - speed * Time.deltaTime, 0);
		}

        public void OnClickBomb()
        {
            // A non-null coroutine means a flash is still running, so clicks are ignored until
            // CarHornCorou clears it.
            if (carHornCoroutine != null)
                return;
            carHornCoroutine = StartCoroutine(CarHornCorou());
        }

        IEnumerator CarHornCorou()
        {
            MultWario_SoundManager.PlaySoundInTarget(gameObject);
            p_light.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            p_light.SetActive(false);
            carHornCoroutine = null;
        }

        // make this tile moving, and init difficulty
        public void InitTile(float addSpeed)
        {
            startMove = true;
			// Faster tile creation gives faster bombs. For example, addSpeed 3 gives 200 + 3 / 3 *
			// 50 = 250 units per second.
			speed = 200 + addSpeed / 3 * 50;
			p_light.SetActive(false);
        }
	}
}
