/*
 * Keeps every sticker instance grouped under the Sticker asset it copies, and saves that grouping
 * under one key in the injected profile storage. Initialize reads the stored state. SetState
 * relinks each instance to a live Sticker by name through StickerManager, so only stickers that
 * manager already holds survive a load; the rest are dropped with a warning. A sticker key exists
 * only while it has instances: creating an instance adds the key, and removing the last one drops
 * it. RemoveStickerInstances(Sticker) and ClearState also unload the sticker's resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Utilities;
using VALROVIA.Core;
using VALROVIA.Persistence;
using Zenject;
using Object = UnityEngine.Object;

namespace TalreLin.School.Stickers
{
	public class StickerInstanceManager : IInitializable, IStateable<StickerInstanceManagerState>
	{
		[Inject] private StickerManager stickerManager;
		
		[Inject(Id = "Profile")] private IFullDataStorage dataStorage;

		public const string StorageKey = "Stickers/Instances";

		/// <summary>
		/// Keyed by the Sticker object itself, not by its name.
		/// </summary>
		private Dictionary<Sticker, List<StickerInstance>> stickerInstanceMap =
			new Dictionary<Sticker, List<StickerInstance>>();

		public IEnumerable<Sticker> Stickers => stickerInstanceMap.Keys;
		public IEnumerable<StickerInstance> StickerInstances => stickerInstanceMap.Values.SelectMany(instances => instances);

		public void Initialize()
		{
			LoadState(StorageKey);
		}
		
		public StickerInstance CreateStickerInstance(Sticker sticker)
		{
			List<StickerInstance> stickerInstances;
			if( !stickerInstanceMap.TryGetValue(sticker, out stickerInstances) )
			{
				stickerInstances = new List<StickerInstance>();
				stickerInstanceMap[sticker] = stickerInstances;
			}
			// The id starts at the number of instances of this sticker held right now and rises past
			// any id already in use, e.g. with two held the new one gets id 2 unless it is taken.
			var id = stickerInstances.Count;
			// Each retry builds a new object, because UniqueId is fixed in the constructor.
			var stickerInstance = new StickerInstance(sticker, id);
			while( stickerInstances.Any(existing => Equals(existing.UniqueId, stickerInstance.UniqueId)) )
				stickerInstance = new StickerInstance(sticker, ++id);

			// NOTE: we fill in the StickerInstanceComponents with ones provided by the sticker definition
			var stickerInstanceComponentProviders = sticker.GetComponents<IStickerInstanceComponentProvider>();
			foreach( var componentProvider in stickerInstanceComponentProviders )
			{
				foreach( var component in componentProvider.GetStickerInstanceComponents() )
				{
					// AddComponent throws if a provider hands back the same component object
					// twice.
					stickerInstance.AddComponent(component);
				}
			}

			stickerInstances.Add(stickerInstance);
			// Last() is the instance that was just added.
			return stickerInstances.Last();
		}
		
		/// <summary>
		/// Used by SetState. Unlike CreateStickerInstance, it keeps the loaded id and components
		/// and does not check for a clashing UniqueId.
		/// </summary>
		private StickerInstance AddStickerInstance(StickerInstance stickerInstance)
		{
			var sticker = stickerInstance.Sticker;
			
			List<StickerInstance> stickerInstances;
			if( !stickerInstanceMap.TryGetValue(sticker, out stickerInstances) )
			{
				stickerInstances = new List<StickerInstance>();
				stickerInstanceMap[sticker] = stickerInstances;
			}
			stickerInstances.Add(stickerInstance);
			return stickerInstance;
		}

		public void RemoveStickerInstances(Sticker sticker)
		{
			// Removes every instance of this sticker at once, then unloads the sticker's
			// resources.
			if( !stickerInstanceMap.ContainsKey(sticker) )
				throw new ArgumentException("Sticker " + sticker.name + " does not have any instance");
			stickerInstanceMap.Remove(sticker);
			sticker.UnloadResources();
		}
		
		public void RemoveStickerInstances(IEnumerable<StickerInstance> instances)
		{
			foreach( var instance in instances )
			{
				RemoveStickerInstance(instance);
			}
		}

		public bool RemoveStickerInstance(StickerInstance stickerInstance)
		{
			var sticker = stickerInstance.Sticker;
			
			// An instance that is not in the list leaves the list unchanged. An emptied list drops
			// its key without unloading resources, so Stickers lists only stickers that still have
			// instances.
			if( stickerInstanceMap.TryGetValue(stickerInstance.Sticker, out var stickerInstances) )
			{
				stickerInstances.Remove(stickerInstance);
				if( stickerInstances.Count == 0 )
					stickerInstanceMap.Remove(sticker);
			}
			return false;
		}

		public void ClearState()
		{
			foreach( var keyValuePair in stickerInstanceMap )
			{
				keyValuePair.Key.UnloadResources();
			}
			stickerInstanceMap.Clear();
		}

		public int GetStickerCount()
		{
			// Counts distinct stickers that have instances, not the instances themselves.
			return stickerInstanceMap.Count();
		}
		
		public int GetStickerInstanceCount(Sticker sticker)
		{
			if( !stickerInstanceMap.ContainsKey(sticker) )
				return 0;
			return stickerInstanceMap[sticker].Count;
		}
		
		public int GetStickerInstanceCount()
		{
			return stickerInstanceMap.Select(instancesOfSticker => instancesOfSticker.Value.Count).Sum();
		}

		public void SetState(StickerInstanceManagerState state)
		{
			// Clears the map without unloading resources, unlike ClearState.
			stickerInstanceMap = stickerInstanceMap ?? new Dictionary<Sticker, List<StickerInstance>>();
			stickerInstanceMap.Clear();
			foreach( var stickerInstance in state.Instances )
			{
				var sticker = stickerInstance.Sticker;
                
				// NOTE: if there is no known sticker, we attempt to find a known one by name
				if( !sticker )
				{
					// GetSticker returns null for an unknown name, and the check below turns that
					// into a skip.
					sticker = stickerManager.GetSticker(stickerInstance.StickerName);
					stickerInstance.Sticker = sticker;
				}

				if( sticker )
					AddStickerInstance(stickerInstance);
				else
					UnityEngine.Debug.LogWarning("The given sticker " + stickerInstance.StickerName +
					          " is unknown, skipping");
			}
		}

		public StickerInstanceManagerState GetState()
		{
			return new StickerInstanceManagerState(stickerInstanceMap.SelectMany(pair => pair.Value));
		}

		public void SaveState(string storagePath = StorageKey)
		{
			dataStorage.Set(storagePath, GetState());
		}

		public void LoadState(string storagePath = StorageKey)
		{
			if( dataStorage.HasKey(storagePath) )
				SetState(dataStorage.GetSafe<StickerInstanceManagerState>(storagePath));
		}
	}
}
