using Prism.Mvvm;

namespace Meldaza.Models
{
    /// <summary>
    /// A month chip of the calendar strips (name shown, selected or not).
    /// </summary>
    public class MonthItem : BindableBase
    {
        private bool _isSelected;

        public string Name { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    /// <summary>
    /// A colour chip (folder and event colours); a null value is no colour.
    /// </summary>
    public class ColorItem : BindableBase
    {
        private bool _isSelected;

        public int? ColorValue { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}

namespace Meldaza.Models
{
    /// <summary>
    /// A filter chip of the notification centre: its title, whether it is the one chosen, and
    /// the load that fills the list for it.
    /// </summary>
    public class NotificationFilterItem : BindableBase
    {
        private bool _isSelected;

        public string Title { get; set; }

        public System.Func<System.Threading.Tasks.Task<System.Collections.Generic.List<ViewModels.NotificationViewModel>>> AssociatedActionAsync { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }

    /// <summary>
    /// The names of the four revision states of notes or of cards (the user may rename the
    /// first three).
    /// </summary>
    public class RevisionTerms
    {
        public string NotRevisedTerm { get; set; }

        public string OnRevisedTerm { get; set; }

        public string RevisedTerm { get; set; }

        public string InactiveTerm { get; set; } = Resx.AppResources.StringInactiveTerm;
    }
}
