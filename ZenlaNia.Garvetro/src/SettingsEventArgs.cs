/*
 * Event arguments naming the setting that changed, set once by the constructor.
 */
using System;

namespace ZenlaNia.Garvetro
{
    public class SettingsEventArgs : EventArgs
    {
        public SettingsEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
