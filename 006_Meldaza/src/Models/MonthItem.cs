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
