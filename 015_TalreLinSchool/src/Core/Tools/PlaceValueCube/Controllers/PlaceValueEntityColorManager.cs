/*
 * Keeps cube colours in line with a selected colour mode. SetColorMode stores the mode, starts a
 * colour animation on every cube from the entity manager, then tells each child colour-mode
 * handler; editing the mode in the inspector during play goes through the same method. Cubes added
 * later get the current mode's colour at once instead of animating.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.EntitySystem;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Controllers
{
        public class PlaceValueEntityColorManager : MonoBehaviour, IEntityAdditionHandler<PlaceValueCube.Entity.PlaceValueCube>
        {
		[SerializeField] private PlaceValueEntityColorMode colorMode;
		[SerializeField] private PlaceValueEntityManager entityManager;

		private IPlaceValueEntityColorModeHandler[] modeHandlers;

		private void Start()
		{
			// Handlers are collected here, which is why OnValidate checks for null before calling
			// SetColorMode.
			this.modeHandlers = GetComponentsInChildren<IPlaceValueEntityColorModeHandler>();
		}

                public void OnEntityAdded(PlaceValueCube.Entity.PlaceValueCube entity)
                {
                        // Skips cubes that are already showing their original colour in Color
                        // mode. A newly added cube is recoloured instantly rather than animated.
                        if ((colorMode != PlaceValueEntityColorMode.Color) || (!entity.color.Equals(entity.originalColor)))
                        {
                            SetEntityColorMode(this.colorMode, entity, false);
                        }
                }

		private void OnValidate()
		{
			// Outside play mode an inspector edit only changes the stored field.
			if (Application.isPlaying && (this.modeHandlers != null))
			{
				this.SetColorMode(this.colorMode);
			}
		}

		public void SetColorMode(PlaceValueEntityColorMode colorMode)
		{
			this.colorMode = colorMode;
			foreach (var entity in entityManager.GetEntities())
			{
				SetEntityColorMode(colorMode, entity);
			}

			// Handlers hear the mode after the cubes have been told to change; the downscaler, one
			// implementer, keeps it to colour cubes it creates later.
			foreach (var handler in this.modeHandlers)
			{
				handler.OnPlaceValueEntityColorModeChanged(colorMode);
			}
		}

		public PlaceValueEntityColorMode GetColorMode()
		{
			return this.colorMode;
		}

		/// <summary>
		/// Animated by default, so SetColorMode hands the colour to the cube's animation, while
		/// OnEntityAdded passes false to set it directly.
		/// </summary>
		private static void SetEntityColorMode(PlaceValueEntityColorMode mode, PlaceValueCube.Entity.PlaceValueCube entity, bool animated = true)
		{
			// Any mode other than Color or BlackAndWhite leaves the colour as default
			// (transparent black).
			Color color = default;
			if (mode == PlaceValueEntityColorMode.Color)
			{
				color = entity.originalColor;
			}
			else if (mode == PlaceValueEntityColorMode.BlackAndWhite)
			{
				color = Color.white;
			}

			if (animated)
			{
			    entity.animation.StartColor(color);
			}
			else
			{
			    entity.SetColor(color);
			}
		}
	}
}
