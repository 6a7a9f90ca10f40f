/*
 * Lets XAML bind any event of a view to an ICommand without code-behind. OnAttachedTo looks the
 * event up by name through reflection, builds a delegate of that event's own handler type pointing
 * at OnEvent, and subscribes it. OnDetachingFrom removes the same delegate. The behaviour copies
 * the view's BindingContext and follows later changes to it, so Command bindings resolve against
 * the view model.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalbeZo.Behaviours
{
    /// <summary>
    /// Runs Command when the view raises the event named EventName. The command gets
    /// CommandParameter, or the event's args (e.g. ItemTappedEventArgs) when the parameter is
    /// null. The behaviour takes the view's BindingContext, so Command can bind to the view model.
    /// </summary>
    public class EventToCommand : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommand));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommand));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommand));

        public string EventName { get { return (string)GetValue(EventNameProperty); } set { SetValue(EventNameProperty, value); } }
        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

        View view;
        EventInfo eventInfo;
        Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            // Behaviours do not inherit the view's BindingContext, so it is copied here and kept
            // in step by OnViewBindingContextChanged.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            // EventName must already be set when the behaviour is attached. An unknown name throws
            // at once.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            if (eventInfo == null)
                throw new ArgumentException("EventToCommand: no event '" + EventName + "' on " + bindable.GetType().Name);
            // OnEvent's (object, object) signature is what lets CreateDelegate bind it to the
            // event's specific handler type.
            var method = typeof(EventToCommand).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            handler = method.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removes the stored delegate, the same instance that was added, so the unsubscription
            // matches.
            eventInfo?.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = view.BindingContext;
        }

        void OnEvent(object sender, object eventArgs)
        {
            // An explicit CommandParameter wins over the event args, and nothing runs when
            // CanExecute is false for that parameter.
            var parameter = CommandParameter ?? eventArgs;
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
