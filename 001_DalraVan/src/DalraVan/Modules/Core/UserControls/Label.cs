/*
 * A label control that exposes a title text and a required flag as plain properties raising
 * PropertyChanged for bindings. Title and Content read and write the same backing string. Each
 * setter raises only its own name, so a binding to one is not told when the other is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Windows.Markup;

namespace DalraVan.Modules.Core.UserControls
{
    public partial class Label : UserControl, INotifyPropertyChanged
    {
        private bool _required = false;
        private string _title;

        public string title
        {
            get { return _title; }
            set
            {
                // Setting an equal value raises no event.
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("title");
                }
            }
        }

        public string Content
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// Starts false and notifies only on a real change.
        /// </summary>
        public bool required
        {
            get { return _required; }
            set
            {
                if (_required != value)
                {
                    _required = value;
                    OnPropertyChanged("required");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Label()
        {
            InitializeComponent();
        }
    }
}
