using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Automation.Peers;

namespace Obratia.Soa.Application.Pipeline.Adorners
{
    #region SlotPosition Enum

    /// <summary>
    /// Defines whether the adorner is rendered at the leading or trailing edge of the visual
    /// </summary>
    public enum SlotPosition
    {
        /// <summary>
        /// Adorner is rendered at the left or top edge of the adorned visual
        /// </summary>
        Before,

        /// <summary>
        /// Adorner is rendered at the right or bottom edge of the adorned visual
        /// </summary>
        After
    }

    #endregion
}
