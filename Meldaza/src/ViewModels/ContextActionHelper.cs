/*
 * Shows a popup of context options for an item and runs the chosen option's action. Handlers are
 * kept in constructor order, and the first one whose Match accepts the item supplies the options.
 * Subclasses only supply the fallback item title.
 */
using Prism.Navigation;
using Meldaza.Models;
using System;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public abstract class ContextActionHelper<TItem> where TItem : class
    {
        private readonly ContextActionMenu<TItem>[] _handlers;
        protected readonly IPopupNavigation _popupNavigation;

        public ContextActionHelper(IPopupNavigation popupNavigation, params ContextActionMenu<TItem>[] handlers)
        {
            _popupNavigation = popupNavigation;
            _handlers = handlers;
        }

        /// <summary>
        /// Requires exactly one handler and asks it for options with a default (null) item. Returns
        /// true only when the user picked an option and its action has finished.
        /// </summary>
        public async Task<bool> DisplayItemOptions(string icon, string title = null) //Use this when you need to display only options
        {
            if (_handlers.Length != 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            var menu = _handlers[0];

            if (menu != null)
            {
                // An explicit title wins over the menu's CustomTitle here; the item overload uses
                // the opposite precedence.
                var optionsTitle = title ?? menu.CustomTitle;

                var options = await menu.GetOptions(default);
                var result = await OptionsPopupPage.Show(optionsTitle, options, _popupNavigation, icon);
                if (result != null)
                {
                    await result.ExecuteAction();
                    return true;
                }
            }

            return false;
        }

        public async Task<bool> DisplayItemOptions(TItem item, string icon)
        {
            var handler = ResolveHandler(item);
            if (handler != null)
            {
                // The handler's CustomTitle, when not null, overrides the item's own title.
                var title = handler.CustomTitle ?? GetItemTitle(item);

                var options = await handler.GetOptions(item);
                var result = await OptionsPopupPage.Show(title, options, _popupNavigation, icon);
                if (result != null)
                {
                    await result.ExecuteAction();
                    return true;
                }
            }

            return false;
        }

        protected abstract string GetItemTitle(TItem item);

        /// <summary>
        /// The first match in constructor order wins, so a broader handler placed earlier hides
        /// later ones; null means no handler accepts the item.
        /// </summary>
        protected ContextActionMenu<TItem> ResolveHandler(TItem item)
        {
            foreach (var itemHandler in _handlers)
            {
                if (itemHandler.Match(item))
                {
                    return itemHandler;
                }
            }

            return null;
        }
    }
}
