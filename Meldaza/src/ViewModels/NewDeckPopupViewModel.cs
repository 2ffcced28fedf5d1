/*
 * Backs a two-button popup that closes with true for Save and false for Close, both through the
 * PopupHelper passed in.
 */
using Prism.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;
using main_shared.ModelsDTO;
using main_shared.HttpResults;
using Meldaza.Helpers;
using System;
using Xamarin.Essentials;
using Prism.Navigation;

namespace Meldaza.ViewModels
{
    public class NewDeckPopupViewModel : BlockingBase
    {
        public NewDeckPopupViewModel(PopupHelper<bool> helper)
        {
            PopupHelper = helper;

            CloseCommand = new XCommand(OnCloseCommand);
            SaveCommand = new XCommand(OnSaveCommand);
        }

        private PopupHelper<bool> PopupHelper { get; }

        public ICommand SaveCommand { get; }

        public ICommand CloseCommand { get; }

        private async Task OnCloseCommand() => await PopupHelper.ClosePopupAsync(false);

        /// <summary>
        /// The popup's result is this bool alone; nothing else is collected.
        /// </summary>
        private async Task OnSaveCommand() => await PopupHelper.ClosePopupAsync(true);
    }
}
