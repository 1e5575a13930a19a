/*
 * Dialog for editing a TempVar that is bound as its DataContext. Saving refuses an empty label
 * with a message. Otherwise it passes the same object to callBackClose and closes the hosting
 * dialog.
 */
using DalraVan.Modules.EmailTemplate.Classes;
using HandyControl.Interactivity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.EmailTemplate.Views.Template
{
    /// <summary>
    /// BandGharardadٰVarForm.xaml
    /// </summary>
    public partial class BandGharardadٰVarForm : Border
    {

        public TempVar var ;
        public Action<TempVar> callBackClose;
        public BandGharardadٰVarForm(TempVar item)
        {
            InitializeComponent();
            this.var = item;
            this.DataContext = item;
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            if (this.var.label == "")
            {
                System.Windows.MessageBox.Show("نام نباید خالی باشد");
                return;
            }
            // callBackClose is called without a null check, so whoever opens this form must assign
            // it before save is clicked.
            callBackClose(this.var);
            ControlCommands.Close.Execute(this, this);
        }

    }

}
