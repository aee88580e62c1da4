/*
 * Sets a progress bar's value after clamping it into its Minimum to Maximum range, so 150 on a 0
 * to 100 bar becomes 100.
 */
using System;
using ZenlaNia.Controls;

namespace ZenlaNia.Garvetro.Shell
{
    internal static class ProgressBarExtension
    {
        public static void SetValueSafe(this ProgressBar progressBar, int value)
        {
            value = Math.Max(progressBar.Minimum, value);
            value = Math.Min(progressBar.Maximum, value);

            progressBar.Value = value;
        }
    }
}
