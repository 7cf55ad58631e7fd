/*
 * Enumerable model that can be cleared, updated from an Entity, and asked for its type.
 */
using System;
using System.Collections;

namespace TalreLin.Entities
{
    public interface IEntityModel : IEnumerable
    {
        void ClearModel();
        void UpdateModel(Entity entity);
        Type GetModelType();
    }
}
