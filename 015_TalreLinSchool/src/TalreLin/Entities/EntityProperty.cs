using UnityEngine;
using Zenject;

namespace TalreLin.Entities
{
    /// <summary>
    /// A piece of entity data on a GameObject. It is part of the entity models (EntityModel&lt;T&gt;)
    /// while it is enabled, once injected with the scene's EntityManager.
    /// </summary>
    public abstract class EntityProperty : MonoBehaviour
    {
        [InjectOptional]
        private EntityManager entityManager;

        private bool registered;

        public Entity Entity { get; private set; }

        public virtual void Awake()
        {
        }

        [Inject]
        private void InjectEntityManager()
        {
            if (isActiveAndEnabled)
                Register();
        }

        protected virtual void OnEnable()
        {
            Register();
        }

        protected virtual void OnDisable()
        {
            if (!registered)
                return;
            registered = false;
            entityManager.Unregister(this);
        }

        private void Register()
        {
            if (registered || entityManager == null)
                return;
            if (Entity == null)
            {
                Entity = GetComponent<Entity>();
                if (Entity == null)
                    Entity = gameObject.AddComponent<Entity>();
            }
            registered = true;
            entityManager.Register(this);
        }
    }
}
