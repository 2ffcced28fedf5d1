/*
 * Translates between home item types and the category values shown in the main list, and gives
 * each category its localized label and icon glyph. Several home item types collapse into one
 * category. GetFolderType maps a category back to one representative type, so for every category
 * it handles, Convert(GetFolderType(c)) gives c again. Lookups that have no answer throw
 * NotSupportedException, except Convert, which returns null so callers can decide.
 */
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Home;
using Prism.Events;
using Prism.Navigation;
using Meldaza;
using Meldaza.Controls;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.Shared.Services;
using System;

namespace Meldaza.ViewModels
{
	public static class CategoryHelpers
	{
		/// <summary>
		/// Covers every category shown; any other enum value throws instead of yielding an empty
		/// label.
		/// </summary>
		public static string GetCategoryLabel(CategoryType category)
		{
			switch (category)
			{
				case CategoryType.AllItems:
					return AppResources.MainPageCategoryAllFiles;
				case CategoryType.DairyPages:
					return AppResources.CategoryDairyPage;
				case CategoryType.FlashCards:
					return AppResources.CategoryFlashCards;
				case CategoryType.Cards:
					return AppResources.CategoryCards;
				case CategoryType.Memos:
					return AppResources.CategoryMemos;
				case CategoryType.Notes:
					return AppResources.CategoryHelpersNotes;
				case CategoryType.Recent:
					return AppResources.CategoryRecent;
				case CategoryType.Shared:
					return AppResources.CategoryShared;
				case CategoryType.Unfiled:
					return AppResources.CategoryUnfiled;
				case CategoryType.Reminders:
					return AppResources.CategoryWithReminders;
				case CategoryType.Deleted:
					return AppResources.CategoryDeleted;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Each value is a single Private Use Area character, so it renders correctly only in a
		/// font that defines it.
		/// </summary>
		public static string GetCategoryIcon(CategoryType category)
		{
			switch (category)
			{
				case CategoryType.AllItems:
					return "\uE925";
				case CategoryType.DairyPages:
					return "\uE905";
				case CategoryType.FlashCards:
					return "\uE922";
				case CategoryType.Cards:
					return "\uE920";
				case CategoryType.Memos:
					return "\uE923";
				case CategoryType.Notes:
					return "\uE921";
				case CategoryType.Recent:
					return "\uE911";
				case CategoryType.Shared:
					return "\uE93E";
				case CategoryType.Unfiled:
					return "\uE94E";
				case CategoryType.Reminders:
					return "\uE936";
				case CategoryType.Deleted:
					return "\uE942";
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Flags are checked in a fixed order: an item marked both Deleted and Recent is classed as
		/// Deleted, and either flag wins over HomeTypeDef.
		/// </summary>
		public static CategoryType GetCategoryType(HomeItemCountDTO count)
		{
			if (count.Deleted)
			{
				return CategoryType.Deleted;
			}
			else if (count.Recent)
			{
				return CategoryType.Recent;
			}
			else if (count.HomeTypeDef.HasValue)
			{
				var type = Convert(count.HomeTypeDef.Value);

				if (type != null)
				{
					return (CategoryType)type;
				}
			}

			// Reached when neither flag is set and HomeTypeDef is missing or has no category
			// mapping in Convert.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Example: DairyFile, Dairy and DairyCategory all return DairyPages; types not listed
		/// return null rather than throwing.
		/// </summary>
		public static CategoryType? Convert(HomeItemType type)
		{
			switch (type)
			{
				case HomeItemType.DairyFile:
				case HomeItemType.Dairy:
				case HomeItemType.DairyCategory:
					return CategoryType.DairyPages;
				case HomeItemType.FlashcardsFile:
				case HomeItemType.FlashcardsFolder:
					return CategoryType.FlashCards;
				case HomeItemType.IndexCardsFile:
				case HomeItemType.IndexCardsFolder:
					return CategoryType.Cards;
				case HomeItemType.MemoFile:
				case HomeItemType.MemoFolder:
					return CategoryType.Memos;
				case HomeItemType.NoteFile:
				case HomeItemType.NoteFolder:
					return CategoryType.Notes;
				case HomeItemType.Shared:
					return CategoryType.Shared;
				case HomeItemType.Unfiled:
					return CategoryType.Unfiled;
				case HomeItemType.Reminders:
					return CategoryType.Reminders;
				default:
					return null;
			}
		}

		/// <summary>
		/// Example: Cards gives IndexCardsFolder, which Convert maps back to Cards. AllItems,
		/// Recent and Deleted have no single home type and throw.
		/// </summary>
		public static HomeItemType GetFolderType(CategoryType category)
		{
			switch (category)
			{
				case CategoryType.DairyPages:
					return HomeItemType.DairyFile;
				case CategoryType.FlashCards:
					return HomeItemType.FlashcardsFolder;
				case CategoryType.Cards:
					return HomeItemType.IndexCardsFolder;
				case CategoryType.Memos:
					return HomeItemType.MemoFolder;
				case CategoryType.Notes:
					return HomeItemType.NoteFolder;
				case CategoryType.Shared:
					return HomeItemType.Shared;
				case CategoryType.Unfiled:
					return HomeItemType.Unfiled;
				case CategoryType.Reminders:
					return HomeItemType.Reminders;
				default:
					throw new NotSupportedException();
			}
		}
	}
}
