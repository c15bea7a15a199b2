/*
 * Pairs a dialog's MessageBoxResult with a password string.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obratia.Soa.Application.Pipeline.Controls
{
    public struct PasswordBoxResult
    {
        public MessageBoxResult MessageBoxResult;
        public string Password;
    }
}
