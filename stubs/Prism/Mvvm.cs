// Stand-in for Prism.Mvvm: BindableBase (property change notification) and the view-model locator
// (which view model a view gets, and who builds it).
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Stores the value and raises PropertyChanged; returns false (and raises nothing) when it is unchanged.</summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> _typeFactories = new Dictionary<string, Type>();
        private static Func<Type, Type> _defaultViewTypeToViewModelTypeResolver = viewType => null;
        private static Func<object, Type, object> _defaultViewModelFactory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type> viewTypeToViewModelTypeResolver)
        {
            _defaultViewTypeToViewModelTypeResolver = viewTypeToViewModelTypeResolver;
        }

        public static void SetDefaultViewModelFactory(Func<object, Type, object> viewModelFactory)
        {
            _defaultViewModelFactory = viewModelFactory;
        }

        /// <summary>The view whose type has this full name gets a view model of the given type.</summary>
        public static void Register(string viewTypeName, Type viewModelType)
        {
            lock (_typeFactories)
                _typeFactories[viewTypeName] = viewModelType;
        }

        /// <summary>The view model type for the view: a registered one, else the resolver's answer (null: none).</summary>
        internal static Type GetViewModelType(Type viewType)
        {
            lock (_typeFactories)
            {
                if (_typeFactories.TryGetValue(viewType.ToString(), out var viewModelType))
                    return viewModelType;
            }
            return _defaultViewTypeToViewModelTypeResolver(viewType);
        }

        internal static object CreateViewModel(object view, Type viewModelType) => _defaultViewModelFactory(view, viewModelType);

        /// <summary>Builds the view's view model, if it has one, and hands it to setDataContextCallback(view, viewModel).</summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var viewModelType = GetViewModelType(view.GetType());
            if (viewModelType == null)
                return;

            setDataContextCallback(view, CreateViewModel(view, viewModelType));
        }
    }

    /// <summary>
    /// ViewModelLocator.AutowireViewModel: unset or true, a page navigated to gets its view model
    /// from the locator; false, it gets none (the page sets its own).
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly Xamarin.Forms.BindableProperty AutowireViewModelProperty =
            Xamarin.Forms.BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null);

        public static bool? GetAutowireViewModel(Xamarin.Forms.BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(Xamarin.Forms.BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);
    }
}
