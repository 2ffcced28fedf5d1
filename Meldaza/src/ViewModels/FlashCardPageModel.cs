/*
 * A bindable wrapper over one flash card page DTO, where every property reads and writes straight
 * through to the wrapped Dto, so the DTO is the only store of state and GetDto hands back that
 * same instance. Only BlobImageId raises a change notification, and only when the new value
 * differs from the stored one, so bound views refresh when the page image changes and not on other
 * edits.
 */
using System;
using Prism.Mvvm;
using sync_shared.Services.OpenAPI.v1;
using main_shared.ModelsDTO.Attributes;

namespace Meldaza.ViewModels
{
    public class FlashCardPageModel : BindableBase
    {
        /// <summary>
        /// The constructor always replaces this, so default! only quiets the nullable warning until
        /// then.
        /// </summary>
        public FlashCardPageDTO Dto { get; set; } = default!;

		public FlashCardPageModel(FlashCardPageDTO flashCardPageDto)
        {
            Dto = flashCardPageDto;
        }

        public string Id
		{
			get => Dto.Id;
			set => Dto.Id = value;
		}

		public string BlobImageId
		{
			get => Dto.BlobImageId;
			set
			{
				// An equal value is ignored, so setting the same image id twice raises no second
				// notification.
				if (Dto.BlobImageId != value)
				{
					Dto.BlobImageId = value;
					RaisePropertyChanged(nameof(BlobImageId));
				}
			}
		}

		public bool LandscapeMode
		{
			get => Dto.LandscapeMode;
			set => Dto.LandscapeMode = value;
		}

		public int Height
		{
			get => Dto.Height;
			set => Dto.Height = value;
		}

		public int Width
		{
			get => Dto.Width;
			set => Dto.Width = value;
		}

		public int PaperId
		{
			get => Dto.PaperId;
			set => Dto.PaperId = value;
		}

		public int? PageId
		{
			get => Dto.PageId;
			set => Dto.PageId = value;
		}

		public string FlashCardId
		{
			get => Dto.FlashCardId;
			set => Dto.FlashCardId = value;
		}

		public bool IsBack
		{
			get => Dto.IsBack;
			set => Dto.IsBack = value;
		}

		public DateTimeOffset? DeletedDate
		{
			get => Dto.DeletedDate;
			set => Dto.DeletedDate = value;
		}

		public DateTimeOffset LastUpdatedDate
		{
			get => Dto.LastUpdatedDate;
			set => Dto.LastUpdatedDate = value;
		}

		public DateTimeOffset CreationDate
		{
			get => Dto.CreationDate;
			set => Dto.CreationDate = value;
		}

		public string AlertId
		{
			get => Dto.AlertId;
			set => Dto.AlertId = value;
		}

		public FlashCardPageDTO GetDto() => Dto;
	}
}
