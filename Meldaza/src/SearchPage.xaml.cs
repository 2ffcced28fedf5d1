/*
 * On appearing, focuses the search bar when the bound SearchViewModel asks for it, then aligns
 * GridAtLeast3Chars with searchBarGrid. The first grid column is set to the absolute X position of
 * searchBarGrid, and the second column takes the rest.
 */
using Meldaza.Services.Api;
using Meldaza.ViewModels;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPageBase
    {
        public SearchPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so every SearchPage shares one platform service, resolved on first use through
        /// DependencyService.
        /// </summary>
        static IAbsolutePosition _absolutePosition;
        IAbsolutePosition AbsolutePosition
        {
            get
            {
                if (_absolutePosition is null)
                    _absolutePosition = DependencyService.Get<IAbsolutePosition>();

                return _absolutePosition;
            }
        }

        protected override void OnAppearingInternal()
        {
            if (BindingContext is SearchViewModel sVM && sVM.FocusSearch)
                searchBar.Focus();

            var columnOneWidth = AbsolutePosition.GetXAbsolutePosition(searchBarGrid);

            // A zero or negative position leaves the grid's existing columns unchanged.
            if (columnOneWidth > 0)
            {
                GridAtLeast3Chars.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        // For example, if searchBarGrid starts at x = 60, the first column becomes
                        // 60 units wide.
                        Width = new GridLength(columnOneWidth, GridUnitType.Absolute)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    }
                };
            }
        }
    }
}
