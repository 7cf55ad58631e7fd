/*
 * Lays out items by index, with fromIndex defaulting to -1, and can update automatically when
 * AutoUpdate is set.
 */
using UnityEngine;

namespace TalreLin.School.Core.Layouts
{
    public interface IDistributor
    {
        void UpdateLayout(int fromIndex = -1);

        Vector3 GetPosition(int i);

        bool AutoUpdate { get; set; }
    }
}
