// Stand-in for the unserved HandyControl library: only the members DalraVan calls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using HandyControl.Properties.Langs;

namespace HandyControl.Tools
{
    /// <summary>Base of bindable models: raises PropertyChanged for the property set.</summary>
    public class BindablePropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ConfigHelper
    {
        public static ConfigHelper Instance { get; } = new ConfigHelper();

        /// <summary>Sets the language of the texts the controls show (e.g. "fa", "en").</summary>
        public void SetLang(string lang)
        {
            Lang.Culture = new CultureInfo(lang);
        }
    }
}
