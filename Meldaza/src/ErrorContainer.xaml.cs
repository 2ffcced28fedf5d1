/*
 * Hosts a single input view in row 0 of a Grid, next to an error message and a reserved height
 * that are exposed as bindable properties. Assigning Field swaps the hosted view through the
 * property-changed callback. ErrorMessage and ErrorReservedHeight only store values in this code.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Meldaza
{
    public partial class ErrorContainer : Grid
    {
        public static readonly BindableProperty FieldProperty =
        BindableProperty.Create("Field", typeof(View), typeof(ErrorContainer), null, BindingMode.OneWay, propertyChanged: (b, o, n) => ((ErrorContainer)b).OnFieldChanged((View)o, (View)n));

        public View Field
        {
            get => (View)GetValue(FieldProperty);
            set => SetValue(FieldProperty, value);
        }

        public static readonly BindableProperty ErrorMessageProperty =
        BindableProperty.Create("ErrorMessage", typeof(string), typeof(ErrorContainer), null, BindingMode.OneWay);

        public string ErrorMessage
        {
            get => (string)GetValue(ErrorMessageProperty);
            set => SetValue(ErrorMessageProperty, value);
        }

        public static readonly BindableProperty ErrorReservedHeightProperty =
        BindableProperty.Create("ErrorReservedHeight", typeof(double), typeof(ErrorContainer), 0.0, BindingMode.OneWay);

        public double ErrorReservedHeight
        {
            get => (double)GetValue(ErrorReservedHeightProperty);
            set => SetValue(ErrorReservedHeightProperty, value);
        }

        /// <summary>
        /// Removing the old view before inserting the new one keeps only the current Field among
        /// the children. Inserting at index 0 places it first, so later children in row 0 draw over
        /// it.
        /// </summary>
        void OnFieldChanged(View oldField, View newField)
        {
            if (oldField != null)
            {
                this.Children.Remove(oldField);
            }
            if (newField != null)
            {
                SetRow(newField, 0);
                this.Children.Insert(0, newField);
            }
        }

        public ErrorContainer()
        {
            InitializeComponent();
        }
    }
}
