// Stand-in for Prism.Behaviors' EventToCommandBehavior: when the named event of the element fires,
// the bound command (bound against the element's BindingContext) runs, without a parameter.
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private VisualElement _associatedObject;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this,
                typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance));
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _event?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            _associatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _associatedObject.BindingContext;
        }

        private void OnEventRaised(object sender, EventArgs e)
        {
            var command = Command;
            // The command always gets null here, whereas Prism's behavior passes CommandParameter,
            // or else the event args or a value taken from them.
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }
    }
}
