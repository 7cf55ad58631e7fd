/*
 * Registers the available stickers by name, keeps them in insertion order, and raises events as
 * stickers are added or removed. Initialize fills the registry in a fixed order: direct stickers,
 * stickers loaded by resource path, bundles, then bundles loaded by path. Only after that does it
 * let each sticker's initializer components see the others. Loading by path asks each injected
 * loader in turn, falls back to Unity Resources, and throws if nothing is found. GetRandomSticker
 * filters by tag and exclusions using two scratch collections that it empties before returning.
 * Dispose disposes the injected sticker controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using VALROVIA.Entities;
using Zenject;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace TalreLin.School.Stickers
{
	public class StickerManager : IInitializable, IDisposable
	{
		public delegate void StickerEvent(Sticker sticker);

		public event StickerEvent onStickerAdded;

		public event StickerEvent onStickerRemoved;

		[Inject]
		public Settings Setting { get; set; }
		
		[Serializable]
		public class Settings
		{
			[SerializeField] public List<Sticker> stickers;
			[SerializeField] public List<StickerBundle> stickerBundles;
			[SerializeField] public List<string> stickerResources;
			[SerializeField] public List<string> stickerBundleResources;
		}
		
		/// <summary>
		/// Loaders are asked in the injected list's order, and the first one that returns a sticker
		/// wins.
		/// </summary>
		[Inject] private List<IStickerLoader> stickerLoaders = new List<IStickerLoader>();
		
		[Inject] private List<IStickerBundleLoader> stickerBundleLoaders = new List<IStickerBundleLoader>();
		
		[Inject] private List<IStickerController> stickerControllers = new List<IStickerController>();

		/// <summary>
		/// stickerMap and stickers hold the same stickers: the map gives lookup by name, and the
		/// list keeps order for Stickers and for random picks.
		/// </summary>
		private readonly Dictionary<string, Sticker> stickerMap = new Dictionary<string, Sticker>();
		private readonly List<Sticker> stickers = new List<Sticker>();

		public void Initialize()
		{
			foreach( var sticker in Setting.stickers )
				AddSticker(sticker);

			foreach( var stickerResource in Setting.stickerResources )
				LoadAndAddSticker(stickerResource);
			
			foreach( var stickerBundle in Setting.stickerBundles )
				AddStickerBundle(stickerBundle);

			foreach( var stickerBundleResource in Setting.stickerBundleResources )
				LoadAndAddStickerBundle(stickerBundleResource);
            
			// NOTE: at startup, each sticker initializer is given access to the other stickers
			foreach( var sticker in Stickers )
			{
				foreach( var stickerComponent in sticker.GetComponents() )
				{
					if( stickerComponent is IStickerInitializer initializer )
						initializer.Initialize(sticker, this.Stickers.Where(s => s != sticker));
				}
			}
		}

		public IEnumerable<Sticker> Stickers => stickers;

		public Sticker LoadSticker(string stickerResource)
		{
			Sticker sticker = null;
			foreach( var stickerLoader in stickerLoaders )
			{
				sticker = stickerLoader.LoadSticker(stickerResource);
				if( sticker )
					break;
			}
			// A null result from every loader falls through to Resources.Load with the same path.
			if( !sticker )
				sticker = Resources.Load<Sticker>(stickerResource);
			if( !sticker )
				throw new ArgumentException("Invalid sticker resource " + stickerResource);
			return sticker;
		}

		public Sticker LoadAndAddSticker(string stickerResource)
		{
			var sticker = LoadSticker(stickerResource);
			if( !sticker )
				throw new ArgumentException("The given resource " + stickerResource + " could not be loaded");
			AddSticker(sticker);
			return sticker;
		}
		
		public void AddSticker(Sticker sticker)
		{
			// Names are the key, so a different object with the same name counts as already
			// contained and throws.
			if( ContainsSticker(sticker) )
				throw new ArgumentException("The sticker " + sticker.name + " is already contained");
			stickerMap[sticker.name] = sticker;
			stickers.Add(sticker);
			// Subscribers run only after the sticker is in both collections.
			onStickerAdded?.Invoke(sticker);
		}

		private IEnumerable<Sticker> Single(Sticker sticker)
		{
			yield return sticker;
		}

		public void RemoveSticker(Sticker sticker)
		{
			if( !ContainsSticker(sticker) )
				throw new ArgumentException("The sticker " + sticker.name + " is not contained");
			// Resources are unloaded before the sticker leaves the registry and before
			// onStickerRemoved fires.
			sticker.UnloadResources();
			stickerMap.Remove(sticker.name);
			stickers.Remove(sticker);
			onStickerRemoved?.Invoke(sticker);
		}

		public void RemoveSticker(string stickerName)
		{
			if( !ContainsSticker(stickerName) )
				throw new ArgumentException("The sticker " + stickerName + " is not contained");
			var sticker = stickerMap[stickerName];
			sticker.UnloadResources();
			stickerMap.Remove(stickerName);
			stickers.Remove(sticker);
			onStickerRemoved?.Invoke(sticker);
		}

		public bool ContainsSticker(Sticker sticker)
		{
			// Checks by name only.
			return stickerMap.ContainsKey(sticker.name);
		}

		public bool ContainsSticker(string stickerName)
		{
			return stickerMap.ContainsKey(stickerName);
		}

		public Sticker GetSticker(string stickerName)
		{
			// Returns null for an unknown name instead of throwing.
			stickerMap.TryGetValue(stickerName, out var sticker);
			return sticker;
		}
		
		public StickerBundle LoadStickerBundle(string stickerBundleResource)
		{
			StickerBundle stickerBundle = null;
			foreach( var stickerBundleLoader in stickerBundleLoaders )
			{
				stickerBundle = stickerBundleLoader.LoadStickerBundle(stickerBundleResource);
				if( stickerBundle )
					break;
			}
			if( !stickerBundle )
				stickerBundle = Resources.Load<StickerBundle>(stickerBundleResource);
			if( !stickerBundle )
				throw new ArgumentException("Invalid sticker bundle resource " + stickerBundleResource);
			return stickerBundle;
		}
		
		public StickerBundle LoadAndAddStickerBundle(string stickerBundleResource)
		{
			var stickerBundle = LoadStickerBundle(stickerBundleResource);
			if( !stickerBundle )
				throw new ArgumentException("The given resource " + stickerBundleResource + " could not be loaded");
			AddStickerBundle(stickerBundle);
			return stickerBundle;
		}

		public void AddStickerBundle(StickerBundle stickerBundle)
		{
			// Stickers are added one at a time, so a duplicate partway through throws after the
			// earlier ones are already registered.
			foreach( var sticker in stickerBundle )
			{
				AddSticker(sticker);
			}
		}

		public void RemoveStickerBundle(StickerBundle stickerBundle)
		{
			foreach( var sticker in stickerBundle )
			{
				// Likewise, the first sticker that is not contained throws, and the stickers
				// before it stay removed.
				RemoveSticker(sticker);
			}
		}

		/// <summary>
		/// Scratch storage for GetRandomSticker, reused across calls and emptied before each
		/// return.
		/// </summary>
		private readonly Dictionary<string, Sticker> stickerComputationMap = new Dictionary<string, Sticker>();
		private readonly List<Sticker> stickerComputations = new List<Sticker>();

		/// <summary>
		/// Gets a random sticker with the given tag.
		///
		/// You can have a list of exceptions to be ignored when determining the list of possible random stickers.
		///
		/// You can have a list of tags for which any sticker with these tags will be ignored in the random determination.
		/// </summary>
		/// <param name="tag">The tag filter</param>
		/// <param name="exclusions">A list of possible stickers to be ignored</param>
		/// <returns>The chosen sticker (could be null!) </returns>
		public Sticker GetRandomSticker(string tag, [CanBeNull] IEnumerable<Sticker> exclusions = null, [CanBeNull] IEnumerable<string> exclusionTags = null)
		{
			// Exclusions are keyed by name, so any sticker that shares a name with an excluded one
			// is skipped too.
			if( exclusions != null )
				foreach( var sticker in exclusions )
					stickerComputationMap[sticker.name] = sticker;

			if( exclusionTags != null && exclusionTags.Contains(tag) )
				throw new ArgumentException("The given tag " + tag + " is also given as an exclusion tag");

			foreach( var s in this.stickers )
			{
				// Example: A is tagged red, B red and big, C blue. With tag red and exclusion tag
				// big, only A becomes a candidate.
				if( !stickerComputationMap.ContainsKey(s.name) && s.Tags.Contains(tag) )
				{
					if( exclusionTags != null)
					{
						var isValid = true;
						foreach( var exclusionTag in exclusionTags )
						{
							if( s.Tags.Contains(exclusionTag) )
							{
								isValid = false;
								break;
							}
						}
					
						if( isValid)
							stickerComputations.Add(s);
					}
					else
					{
						stickerComputations.Add(s);
					}
				}
			}

			// The int overload of Random.Range excludes its upper bound, so every index from 0 to
			// Count - 1 can come out; with no candidates the result is null.
			var chosenSticker = stickerComputations.Count > 0 ? stickerComputations[Random.Range(0, stickerComputations.Count)] : null;
			
			stickerComputationMap.Clear();
			stickerComputations.Clear();
			
			return chosenSticker;
		}

		public void Dispose()
		{
			// Only the controllers are disposed; the stickers are not unloaded here.
			stickerControllers.ForEach(c => c.Dispose());
		}
    }
}
