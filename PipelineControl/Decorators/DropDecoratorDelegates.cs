using System;
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Decorators
{
    /// <summary>
    /// Takes the dropped IDataObject and a target Type. The result is typed object, so callers must
    /// cast it themselves.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#", Justification = "Needs to be passed in by reference in order to change it.")]
    public delegate object ConvertDataObjectHandler(IDataObject dataToConvert, Type conversionType);

    /// <summary>
    /// a Type Call back for the Check Drop delegate.
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public delegate Boolean CanDropDataHandler(IDataObject data);

    /// <summary>
    /// Delegate for when data is dropped.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void ItemMovedEventHandler(object sender, ItemMovedEventArgs args);

    /// <summary>
    /// Delegate for when data is Recognized.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void DropRequestedEventHandler(object sender, DropRequestedEventArgs args);
}
