/*
 * Shutter button: each click plays the flash and then raises Taken for any subscriber.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_MiniGame.View.Photo
{
    public class PhotoVisor : MonoBehaviour
    {
        public Action Taken;

        [SerializeField] private Button button;

        [SerializeField] private PhotoFlash flash;

        private void Start()
        {
            button.onClick.AddListener(ClickedUp);
        }
        
        private void ClickedUp()
        {
            flash.DoFlash();
            
            if (Taken != null) Taken();
        }
        
        public void Bounce()
        {
            
        }
    }
}
