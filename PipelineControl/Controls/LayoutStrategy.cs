/*
 * Base for objects that measure and arrange a panel on its behalf; the constructor rejects a null
 * panel, so subclasses can use Panel without checking it.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    public abstract class LayoutStrategy<T> where T : Panel
    {
        private T wrappedPanel;

        public abstract Size Measure(Size viewport);
        public abstract Size Arrange(Size finalViewport);

        public LayoutStrategy(T wrappedPanel)
        {
            if (wrappedPanel == null)
            {
                throw new ArgumentNullException("wrappedPanel");
            }

            this.wrappedPanel = wrappedPanel;
        }

        protected T Panel { get { return wrappedPanel; } }
    }
}
