/*
 * A content view for a file attachment row with an optional right-hand icon; both bindable
 * properties route their changes into one method that copies their current values onto rIcon.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{

    public partial class FileListAttachmentItemTemplate : ContentView

    {
        /// <summary>
        /// A change to the icon text re-applies visibility as well, so bindings can arrive in
        /// either order.
        /// </summary>
        public static readonly BindableProperty RightIconProperty =
           BindableProperty.Create(
               propertyName: "RightIcon",
               returnType: typeof(string),
               declaringType: typeof(FileListAttachmentItemTemplate),
               defaultValue: default(string),
               propertyChanged: (b, o, n) => ((FileListAttachmentItemTemplate)b).OnRightIconChanged());

        /// <summary>
        /// Defaults to false, so the icon stays hidden until this is set to true, even if RightIcon
        /// has text.
        /// </summary>
        public static readonly BindableProperty IsRightIconVisibleProperty =
          BindableProperty.Create(
              propertyName: "IsRightIconVisible",
              returnType: typeof(bool),
              declaringType: typeof(FileListAttachmentItemTemplate),
              defaultValue: default(bool),
              propertyChanged: (b, o, n) => ((FileListAttachmentItemTemplate)b).OnRightIconChanged());

        public string RightIcon
        {
            get => (string)GetValue(RightIconProperty);
            set => SetValue(RightIconProperty, value);
        }

        public bool IsRightIconVisible
        {
            get => (bool)GetValue(IsRightIconVisibleProperty);
            set => SetValue(IsRightIconVisibleProperty, value);
        }

        public FileListAttachmentItemTemplate()
        {
            InitializeComponent();
            // Pushes the default state onto rIcon, because the change callbacks only fire once a
            // property takes a new value.
            OnRightIconChanged();
        }

        /// <summary>
        /// rIcon is created by InitializeComponent, so this must not run before it.
        /// </summary>
        void OnRightIconChanged()
        {
            rIcon.IsVisible = IsRightIconVisible;
            rIcon.Text = RightIcon;
        }
    }
}
