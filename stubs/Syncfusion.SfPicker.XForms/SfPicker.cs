// Stand-in for the Syncfusion picker view (SfPicker), which NuGet serves only with a paid licence.
// It is a horizontal StackLayout with one Forms Picker a column. ItemsSource is either a list of
// columns (each a list of items) or one list, a single column. SelectedItem is then a new
// ObservableCollection<object> with one item a column, or the item itself; choosing in a column
// sets it, and setting it shows it. OnColumnLoaded lets the page set each column's width.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Default
    }

    public class ColumnLoadedEventArgs : EventArgs
    {
        public ColumnLoadedEventArgs(int column) => Column = column;

        public int Column { get; }

        public double ColumnWidth { get; set; }
    }

    public class SfPicker : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(object), typeof(SfPicker), null,
                propertyChanged: (b, o, n) => ((SfPicker)b).BuildColumns());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfPicker), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfPicker)b).ShowSelection());

        /// <summary>
        /// SelectedItemTextColor only holds its value here: no column's text takes this colour,
        /// whereas the Syncfusion picker colours the selected item with it.
        /// </summary>
        public static readonly BindableProperty SelectedItemTextColorProperty =
            BindableProperty.Create(nameof(SelectedItemTextColor), typeof(Color), typeof(SfPicker), default(Color));

        private readonly List<Picker> _columns = new List<Picker>();
        private bool _multiColumn;
        private bool _showing;

        public SfPicker()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public event EventHandler<ColumnLoadedEventArgs> OnColumnLoaded;

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public Color SelectedItemTextColor
        {
            get => (Color)GetValue(SelectedItemTextColorProperty);
            set => SetValue(SelectedItemTextColorProperty, value);
        }

        /// <summary>
        /// ShowHeader, ShowFooter, ColumnHeaderHeight, HeaderBackgroundColor and BorderColor only
        /// hold values in this stub; nothing draws a header, footer or border, as the Syncfusion
        /// picker does.
        /// </summary>
        public bool ShowHeader { get; set; } = true;

        public bool ShowFooter { get; set; }

        public double ColumnHeaderHeight { get; set; }

        public PickerMode PickerMode { get; set; }

        public Color HeaderBackgroundColor { get; set; }

        public Color BorderColor { get; set; }

        private void BuildColumns()
        {
            Children.Clear();
            _columns.Clear();
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            _multiColumn = items.Count > 0 && items.All(i => i is IList);
            var columns = _multiColumn ? items.Cast<IList>().ToList() : new List<IList> { items };

            for (var i = 0; i < columns.Count; i++)
            {
                var column = new Picker { ItemsSource = columns[i] };
                var loaded = new ColumnLoadedEventArgs(i);
                OnColumnLoaded?.Invoke(this, loaded);
                if (loaded.ColumnWidth > 0)
                {
                    column.WidthRequest = loaded.ColumnWidth;
                }
                column.SelectedIndexChanged += (s, e) => OnColumnChosen();
                _columns.Add(column);
                Children.Add(column);
            }
            ShowSelection();
        }

        private void ShowSelection()
        {
            _showing = true;
            for (var i = 0; i < _columns.Count; i++)
            {
                var item = _multiColumn ? (SelectedItem is IList selected && i < selected.Count ? selected[i] : null) : SelectedItem;
                _columns[i].SelectedIndex = _columns[i].ItemsSource.IndexOf(item);
            }
            _showing = false;
        }

        private void OnColumnChosen()
        {
            if (_showing)
            {
                return;
            }
            SelectedItem = _multiColumn
                ? new ObservableCollection<object>(_columns.Select(c => c.SelectedItem))
                : _columns[0].SelectedItem;
        }
    }
}
