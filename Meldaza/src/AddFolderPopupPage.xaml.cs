/*
 * Shows a popup for creating or editing a home item and lets the caller await the resulting
 * HomeItemDTO. Both static entry points build one PopupHelper, share it between the view model and
 * the page, push the page, focus its entry, then await the helper's result. The page passes its
 * disappearing and back-button events to that same helper.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Meldaza.ViewModels;
using System;
using System.Threading.Tasks;

namespace Meldaza
{
    public partial class AddFolderPopupPage : PopupPage
    {
        /// <summary>
        /// The same helper instance the view model received, so closes from either side reach the
        /// awaiting caller.
        /// </summary>
        PopupHelper<HomeItemDTO> PopupHelper { get; }

        public AddFolderPopupPage(AddFolderPopupViewModel vm, PopupHelper<HomeItemDTO> helper)
        {
            InitializeComponent();
            BindingContext = vm;
            PopupHelper = helper;
        }

        public static async Task<HomeItemDTO> ShowEdit(IPopupNavigation navigation, HomeItemDTO item, bool showColors = false)
        {
            var helper = new PopupHelper<HomeItemDTO>(navigation);
            var vm = new AddFolderPopupViewModel(helper, item, showColors);
            var popup = new AddFolderPopupPage(vm, helper);
            await navigation.PushAsync(popup);
            // Focus is requested only after PushAsync completes, once the popup is on screen.
            popup.entry.Focus();

            return await helper.PopupClosesWithResult();
        }

        public static async Task<HomeItemDTO> ShowCreate(IPopupNavigation navigation, HomeItemType type, bool showColors = false, int? selectedColor = null)
        {
            var helper = new PopupHelper<HomeItemDTO>(navigation);
            var vm = new AddFolderPopupViewModel(helper, type, showColors, selectedColor);
            var popup = new AddFolderPopupPage(vm, helper);
            await navigation.PushAsync(popup);
            popup.entry.Focus();

            return await helper.PopupClosesWithResult();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Reports to the helper when the popup leaves the screen, including dismissals that
            // bypass ClosePopup.
            PopupHelper.Disappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // A back press closes with null, so the caller of ShowEdit or ShowCreate receives null
            // for the item.
            PopupHelper.ClosePopup(null);
            return base.OnBackButtonPressed();
        }
    }
}
