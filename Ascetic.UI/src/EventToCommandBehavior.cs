// Part of the app's own control library (UILibrary): runs a command when a view raises an event.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// Subscribes to the event named by EventName on the view it is attached to and runs Command
    /// each time the event is raised, while IsEnabled is true. The parameter is CommandParameter,
    /// or the event's arguments when CommandParameter is null, unless ForceUseCommandParameter is
    /// set. The behavior takes the view's BindingContext, since behaviors do not inherit it.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        /// <summary>
        /// Changing EventName on an attached behavior moves the subscription: the old handler is
        /// removed before the new event is looked up, so at most one event is listened to at a
        /// time. Before attaching, the name is only stored, and OnAttachedTo subscribes to it.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
            propertyName: nameof(EventName),
            returnType: typeof(string),
            declaringType: typeof(EventToCommandBehavior),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var behavior = (EventToCommandBehavior)bindable;
                // associatedView is null while the behavior is detached, and then nothing is
                // subscribed that could be moved.
                if (behavior.associatedView != null)
                {
                    behavior.Unsubscribe();
                    // A null or empty name leaves the behavior unsubscribed, while a name the
                    // view's type lacks throws ArgumentException out of this setter.
                    behavior.Subscribe((string)newValue);
                }
            });

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(EventToCommandBehavior),
            defaultValue: null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: nameof(CommandParameter),
            returnType: typeof(object),
            declaringType: typeof(EventToCommandBehavior),
            defaultValue: null);

        public static readonly BindableProperty ForceUseCommandParameterProperty = BindableProperty.Create(
            propertyName: nameof(ForceUseCommandParameter),
            returnType: typeof(bool),
            declaringType: typeof(EventToCommandBehavior),
            defaultValue: false);

        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(
            propertyName: nameof(IsEnabled),
            returnType: typeof(bool),
            declaringType: typeof(EventToCommandBehavior),
            defaultValue: true);

        /// <summary>
        /// OnEvent is looked up once for the type; GetDeclaredMethod finds it although it is
        /// private. Each Subscribe binds it to the current instance.
        /// </summary>
        private static readonly MethodInfo HandlerMethod =
            typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));

        /// <summary>
        /// associatedView is null while detached. subscribedEvent and handler are kept as a pair so
        /// that Unsubscribe removes the very delegate that was added, since a newly created
        /// delegate would not match it.
        /// </summary>
        private View associatedView;
        private EventInfo subscribedEvent;
        private Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool ForceUseCommandParameter
        {
            get => (bool)GetValue(ForceUseCommandParameterProperty);
            set => SetValue(ForceUseCommandParameterProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            associatedView = bindable;
            // Copying the view's BindingContext lets bindings on Command and CommandParameter
            // resolve against the view's data; the BindingContextChanged handler keeps the copy in
            // step afterwards.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            // This must follow the assignment of associatedView, because Subscribe reads that
            // view's runtime type.
            Subscribe(EventName);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Unsubscribing comes before associatedView is cleared, because RemoveEventHandler
            // needs the view as its target.
            Unsubscribe();
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            BindingContext = null;
            associatedView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedView?.BindingContext;
        }

        private void Subscribe(string eventName)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }

            // The lookup is by name on the view's runtime type, so events declared by a derived
            // view type can be named too.
            var eventInfo = associatedView.GetType().GetRuntimeEvent(eventName);
            if (eventInfo == null)
            {
                throw new ArgumentException(
                    $"{nameof(EventToCommandBehavior)}: {associatedView.GetType().Name} has no event named '{eventName}'.",
                    nameof(EventName));
            }

            // The handler takes (object, EventArgs), so it binds to any standard event delegate
            // through parameter contravariance.
            handler = HandlerMethod.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(associatedView, handler);
            subscribedEvent = eventInfo;
        }

        private void Unsubscribe()
        {
            // When nothing is subscribed, for example after an empty name or a second call,
            // Unsubscribe only clears the fields, so repeated calls are harmless.
            if (subscribedEvent != null && handler != null)
            {
                subscribedEvent.RemoveEventHandler(associatedView, handler);
            }
            subscribedEvent = null;
            handler = null;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // Command is read once, so the check and the call below use the same instance.
            var command = Command;
            if (!IsEnabled || command == null)
            {
                return;
            }

            var parameter = CommandParameter;
            // Example: with CommandParameter null and ForceUseCommandParameter false, the command
            // receives the event's EventArgs; with ForceUseCommandParameter true it receives null.
            if (parameter == null && !ForceUseCommandParameter)
            {
                parameter = eventArgs;
            }

            // CanExecute is asked with the same parameter that Execute will get, so a command
            // refusing that value is skipped without an error.
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
