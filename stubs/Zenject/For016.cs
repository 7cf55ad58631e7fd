// Stands in for Zenject's pooled DisposeBlock, as far as part 016 (AchievementManager.Clear) calls it.
// Written for this project from its callers.
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>Lists spawned from the block live until the block is disposed.</summary>
    public partial class DisposeBlock : IDisposable
    {
        readonly List<object> m_Spawned = new List<object>();

        public static DisposeBlock Spawn() => new DisposeBlock();

        public List<T> SpawnList<T>(IEnumerable<T> elements)
        {
            var list = new List<T>(elements);
            m_Spawned.Add(list);
            return list;
        }

        public List<T> SpawnList<T>() => SpawnList<T>(Array.Empty<T>());

        public void Dispose()
        {
            foreach (var spawned in m_Spawned) (spawned as System.Collections.IList)?.Clear();
            m_Spawned.Clear();
        }
    }
}
