/*
 * Stops a valuable aggregate from acting on its own while its entity sits on a grouping platform.
 * It listens for the aggregate to burst so the released valuables join that same platform. Leaving
 * a platform re-enables the aggregate and drops the listener.
 */
using System.Collections.Generic;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;

namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Controllers
{
    public class GroupableValuableAggregateOnPlatform : MonoBehaviour, IGroupingPlatformEntityRemovalHandler, IGroupingPlatformEntityAdditionHandler
    {
        public void OnEntityRemovedFromPlatform(GroupableEntity entity)
        {
            var aggregate = entity.gameObject.GetComponentInChildren<ValuablesAggregate>();
            if (aggregate != null)
            {
                aggregate.EnableAggregate(true);
                aggregate.exploseEvent.RemoveListener(OnAggregateExplose);
            }
        }

        public void OnEntityAddedToPlatform(GroupableEntity entity)
        {
            var aggregate = entity.gameObject.GetComponentInChildren<ValuablesAggregate>();
            if (aggregate != null)
            {
                // Disabled while on the platform; OnEntityRemovedFromPlatform reverses both this
                // call and the subscription.
                aggregate.EnableAggregate(false);
                aggregate.exploseEvent.AddListener(OnAggregateExplose);
            }
        }

        void OnAggregateExplose(ValuablesAggregate valuableAggregate, List<Valuable> valuables)
        {
            // An empty burst does nothing, and the listener stays attached.
            if (valuables.Count > 0)
            {
                // Stops listening before any entity is moved on the platform below.
                valuableAggregate.exploseEvent.RemoveListener(OnAggregateExplose);

                var aggregateEntity = valuableAggregate.ValuableObj.gameObject.GetComponent<GroupableEntity>();

                var entities = new List<GroupableEntity>();
                foreach (var valuable in valuables)
                {
                    // Collected before any platform changes, so the released valuables' entities
                    // are known up front.
                    entities.Add(valuable.gameObject.GetComponent<GroupableEntity>());
                }

                // Captured before RemoveFromPlatform, so the same platform can be used to re-add
                // the aggregate entity and then each released valuable.
                var platformParent = aggregateEntity.Platform;
                aggregateEntity.RemoveFromPlatform();
                aggregateEntity.AddToPlatform(platformParent);

                foreach (var entity in entities)
                {
                    entity.AddToPlatform(platformParent);
                }
            }
        }
    }
}
