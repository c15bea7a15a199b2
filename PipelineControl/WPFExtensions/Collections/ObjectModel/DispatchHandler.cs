using System;
using System.Reflection;
using System.Windows.Threading;

namespace WPFExtensions.Collections.ObjectModel
{
    /// <summary>
    /// One event handler and the dispatcher it is called through. The handler's target is held
    /// weakly, so a listener that is collected, or whose dispatcher shuts down, becomes disposable.
    /// </summary>
    public class DispatchHandler : IDisposable
    {
        public DispatchHandler(Delegate handler, Dispatcher dispatcher)
        {
            method = handler.Method;
            target = handler.Target == null ? null : new WeakReference(handler.Target);
            this.dispatcher = dispatcher;
        }

        public bool IsDisposable
        {
            get { return method == null || (target != null && !target.IsAlive) || dispatcher.HasShutdownStarted; }
        }

        public bool DelegateEquals(Delegate other)
        {
            return method == other.Method && (target == null ? other.Target == null : target.Target == other.Target);
        }

        /// <summary>
        /// Calls the handler with the sender followed by args, on its dispatcher's thread.
        /// </summary>
        public object Invoke(object sender, object[] args)
        {
            MethodInfo handlerMethod = method;
            object instance = target == null ? null : target.Target;
            if (IsDisposable)
            {
                return null;
            }

            object[] parameters = new object[args.Length + 1];
            parameters[0] = sender;
            args.CopyTo(parameters, 1);

            if (dispatcher.CheckAccess())
            {
                return handlerMethod.Invoke(instance, parameters);
            }
            return dispatcher.Invoke(new Func<object>(() => handlerMethod.Invoke(instance, parameters)));
        }

        public void Dispose()
        {
            method = null;
            target = null;
        }

        private MethodInfo method;
        private WeakReference target;
        private readonly Dispatcher dispatcher;
    }
}
