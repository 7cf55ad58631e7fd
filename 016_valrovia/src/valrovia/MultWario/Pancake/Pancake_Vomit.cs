using UnityEngine;

namespace VALROVIA.MultWario.Pancake
{
    /// <summary>
    /// A mess a customer leaves on the counter: the broom pushes it away, a tap makes it burst.
    /// </summary>
    public class Pancake_Vomit : MonoBehaviour
    {
        [SerializeField] private GameObject fxExplose;

        public void Explose()
        {
            if (fxExplose != null)
                Instantiate(fxExplose, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
