/*
 * Dialog form that creates a password entry, or edits one, by binding a PassPackModel as its
 * DataContext. Saving checks the name, stamps the logged-in user's id, persists the row, runs
 * callbackClose so the opener can refresh, and then closes the dialog.
 */
using System;
using System.Windows;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Password.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;

namespace DalraVan.Modules.Password;

public partial class PasswordForm
{
    public Action callbackClose;
    private PassPackModel formData = new PassPackModel();
    
    public PasswordForm(PassPackModel item = null)
    {
        InitializeComponent();
        if (item != null)
        {
            // When editing, the caller's own object is bound, so the form works on that same
            // instance rather than on a copy made here.
            formData = item;
        }

        DataContext = formData;
    }
    
    
    private void btn_insert_Click(object sender, RoutedEventArgs e)
    {
        insertItem();
    }

    private void btn_insert_new_Click(object sender, RoutedEventArgs e)
    {
        // insertItem returns true on failure, so the blank follow-up form opens only after a
        // successful save and reuses the same refresh callback.
        if(insertItem())
            return;
        PasswordForm item = new PasswordForm();
        item.callbackClose = callbackClose;
        Dialog.Show(item,"");
    }

    /// <summary>
    /// The result is inverted: true means the name was empty, nothing was saved and the dialog
    /// stays open.
    /// </summary>
    protected bool insertItem()
    {

        if (string.IsNullOrEmpty(formData.name))
        {
            MessageBoxC.Show("فیلد نام را پر کنید");
            return true;
        }
        
        formData.user_id = global::Modules.Login.Auth.userId;
        formData.save<PassPackModel>();
        
        callbackClose?.Invoke();
        ControlCommands.Close.Execute(this, this);
        return false;
    }

  
}
