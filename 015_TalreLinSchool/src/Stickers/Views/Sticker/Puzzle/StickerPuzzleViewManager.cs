/*
 * Creates sticker views for puzzle stickers. A sticker with a StickerPuzzlePiece component gets a
 * piece view whose bubble shows the piece's icon, with flipping turned off. A sticker with a
 * StickerPuzzle component gets a puzzle view unless a view has already been assigned. Both prefabs
 * are loaded lazily from Resources using paths from the injected Settings. Dispose clears the
 * cached references.
 */
using System;
using TalreLin.School.Stickers.Components;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Stickers.Views.Sticker.Puzzle
{
    public class StickerPuzzleViewManager : IStickerViewComponentManager, IDisposable
	{
		[Serializable]
		public class Settings
		{
			public string stickerPuzzleViewPrefabResource;
			public string stickerPuzzlePieceViewPrefabResource;
		}

		[Inject]
		private Settings setting;

		private StickerPuzzleView stickerPuzzleViewPrefab;
		private StickerPuzzlePieceView stickerPuzzlePieceViewPrefab;

		private StickerPuzzleView StickerPuzzleViewPrefab
		{
			// Loaded on first access and cached. If the load returns null, nothing is cached and
			// the next access tries again.
			get { return stickerPuzzleViewPrefab ?? (stickerPuzzleViewPrefab = Resources.Load<StickerPuzzleView>(setting.stickerPuzzleViewPrefabResource)); }
		}

		private StickerPuzzlePieceView StickerPuzzlePieceViewPrefab
		{
			get { return stickerPuzzlePieceViewPrefab ?? (stickerPuzzlePieceViewPrefab = Resources.Load<StickerPuzzlePieceView>(setting.stickerPuzzlePieceViewPrefabResource)); }
		}

		/// <summary>
		/// The view is passed by ref so the caller sees what was created. For stickers with neither
		/// component it is left as passed in.
		/// </summary>
		public void CreateStickerView(StickerInstance sticker, ref StickerView stickerView)
		{
			var piece = sticker.Sticker.GetComponent<StickerPuzzlePiece>();
			if (piece)
			{
				stickerView = GameObject.Instantiate(StickerPuzzlePieceViewPrefab.GetComponent<StickerView>());
				stickerView.GetComponent<StickerPuzzlePieceView>().Bubble = piece.Icon;
				stickerView.SetHorizontalFlip(false);
				stickerView.FlipWhenTap = false;
			}
			if (sticker.Sticker.GetComponent<StickerPuzzle>())
			{
				// A sticker with both components keeps its piece view, because the puzzle view is
				// created only when no view exists yet.
				if (!stickerView)
				{
					stickerView = GameObject.Instantiate(StickerPuzzleViewPrefab.GetComponent<StickerView>());
				}
			}
		}

		public void DestroyStickerView(StickerInstance sticker, StickerView stickerView)
		{
		}

		public void Dispose()
		{
			if (StickerPuzzleViewPrefab)
			{
				stickerPuzzleViewPrefab = null;
			}
			if (StickerPuzzlePieceViewPrefab)
			{
				stickerPuzzlePieceViewPrefab = null;
			}
		}
	}
}
