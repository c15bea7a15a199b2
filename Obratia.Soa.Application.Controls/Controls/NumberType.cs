/*
 * Names integer or decimal number kinds; Float aliases Decimal, sharing its value.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Controls
{
  public enum NumberType
  {
    Integer,
    Decimal,
    Float = Decimal,
  }
}
