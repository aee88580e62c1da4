/*
 * Declares a callback delegate that takes two integers and returns a bool.
 */
using System.IO.Ports;
using Microsoft.Win32.SafeHandles;

namespace ZenlaNia.Garvetro
{
    delegate bool CallBack(int hwnd, int lParam);
}
