/*
 * Base for merge visual effects: at Start it picks one of two serialized mergers depending on
 * whether the sushi is vertical. It subscribes four virtual handlers to that merger's enter, stay,
 * exit and merge events and removes them again on destroy. Subclasses override the handlers, which
 * do nothing here.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Merger;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts
{
    public class SushiMergerFXBase : MonoBehaviour
    {
        [SerializeField] protected SushiMergerBase mergerForVerticalSushi;
        [SerializeField] protected SushiMergerBase mergerForHorizontalSushi;
        [SerializeField] protected Sushi sushi;
        
        protected SushiMergerBase merger;
        
        /// <summary>
        /// The sushi and the chosen merger must be assigned. The merger field keeps the selection
        /// so OnDestroy unsubscribes from the same instance.
        /// </summary>
        protected virtual void Start()
        {
            merger = sushi.IsVertical ? mergerForVerticalSushi : mergerForHorizontalSushi;
            
            merger.onEnter += MergeStart;
            merger.onStay += MergeStay;
            merger.onExit += MergeExit;
            merger.onMerge += Merge;
        }
        protected void OnDestroy()
        {
            merger.onEnter -= MergeStart;
            merger.onStay -= MergeStay;
            merger.onExit -= MergeExit;
            merger.onMerge -= Merge;
        }

        protected virtual void MergeStart(SushiMergerBase _merger, SushiMergeableBase _mergeable) {}
        protected virtual void MergeStay(SushiMergerBase _merger, SushiMergeableBase _mergeable) {}
        protected virtual void MergeExit(SushiMergerBase _merger, SushiMergeableBase _mergeable) {}
        protected virtual void Merge(SushiMergerBase _merger, SushiMergeableBase _mergeable) {}
    }
}
