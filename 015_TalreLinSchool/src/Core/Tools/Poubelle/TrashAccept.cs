/*
 * An empty MonoBehaviour: it holds no fields and runs no code.
 */
namespace TalreLin.School.Core.Tools.Poubelle
{
    using UnityEngine;

    public class TrashAccept : MonoBehaviour
    {


    }
}
