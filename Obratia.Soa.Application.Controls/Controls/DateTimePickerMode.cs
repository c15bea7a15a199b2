/*
 * Enumerates three picker modes: DateAndTime, DateOnly and TimeOnly, valued zero to two.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
  public enum DateTimePickerMode
  {
    DateAndTime,
    DateOnly,
    TimeOnly
  }
}
