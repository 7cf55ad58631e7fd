/*
 * Spawner button for circles. SetConfig stores a circle config and shows its sprite on the icon
 * and on the drag image. Spawn then applies that config to the spawned circle's configurator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VALROVIA.FractionTool.Circle;

namespace TalreLin.School.Activities.FractionShape_Sandbox.SpawnerToolBar
{
    public class SpawnerCircleButton : SpawnerButton
    {
        [SerializeField] CircleFractionConfig circleConfig;
        [SerializeField] Image icon;
        [SerializeField] Image dragIcon;


        public void SetConfig(CircleFractionConfig _conf)
        {
            // A null config is ignored, so the previous config and sprites stay.
            if(_conf != null)
            {
                circleConfig = _conf;
                icon.sprite = _conf.CircleSprite;
                dragIcon.sprite = _conf.CircleSprite;
            }
        }

        protected override GameObject Spawn(PointerEventData eventData)
        {
            GameObject go = base.Spawn(eventData);
            CircleFractionConfigurator circleConfigurator = go.GetComponentRecu<CircleFractionConfigurator>();
            // Without a configurator or a config, the object stays as the prefab created it.
            if(circleConfigurator != null && circleConfig != null)
            {
                circleConfigurator.circleConfig = circleConfig;
                circleConfigurator.ConfigureCircle();
            }
            return go;
        }

    }
}
