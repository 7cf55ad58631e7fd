/*
 * Serializable holder for two ProfileListItemView prefab references: a single-item and a
 * multiple-item variant.
 */
using System;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Profiles.Views
{
    [Serializable]
    public class ProfileImportViewSettings
    {
        public ProfileListItemView importSingleItemPrefab;
        public ProfileListItemView importMultipleItemPrefab;
    }
}
