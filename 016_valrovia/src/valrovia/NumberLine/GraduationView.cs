/*
 * Base graduation view whose setters all do nothing, so a graduations displayer can drive any
 * subclass through the same calls and a subclass overrides only what it renders.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
    public class GraduationView : MonoBehaviour, IGraduationView
    {
        [SerializeField]
        protected bool viewIsActivated = true;
        public bool ViewActivated
        {
            get => viewIsActivated;
            // The getter reads viewIsActivated but the base setter never writes it, so an override
            // of SetViewIsActivated has to store the value itself for the getter to reflect it.
            set => SetViewIsActivated(value);
        }

        public virtual void SetColor(Color _color)
        {
        }

        public virtual void SetAlpha(float _alpha)
        {
        }

        public virtual void SetTextAlpha(float _alpha)
        {
        }

        public virtual void SetTextSize(float _size)
        {
        }

        public virtual void SetPosition(Vector3 _position)
        {
        }

        public virtual void SetHeight(float _height)
        {
        }

        public virtual void SetThickness(float _thickness)
        {
        }

        public virtual void DisplayValue(string _value)
        {
        }

        protected virtual void SetViewIsActivated(bool _activated)
        {
        }

        public virtual void SetMaterial(Material _material) { }

        public virtual void ShowTextAnimate(bool show)
        {
        }
    }
}
