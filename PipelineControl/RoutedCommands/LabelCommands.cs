using System.Windows.Input;

namespace Obratia.Soa.Application.Pipeline.RoutedCommands
{
    /// <summary>
    /// Commands of the label editor. A parameter row's Delete button raises DeleteParameter; the
    /// LabelView above it handles it.
    /// </summary>
    public static class LabelCommands
    {
        public static readonly RoutedCommand DeleteParameter = new RoutedCommand("DeleteParameter", typeof(LabelCommands));
    }
}
