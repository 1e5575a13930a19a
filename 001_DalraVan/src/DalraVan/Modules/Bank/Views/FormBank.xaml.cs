using DalraVan.Modules.Core.Classes;
using Modules.Bank.Model;
using Modules.Login;
using SqlKata.Execution;
using System;
using System.Data;
using System.Windows;

namespace DalraVan.Modules.Bank.Views;

public partial class FormBank : Window
{
    public BankModel? bankItem;

    /// <summary>
    /// A null bank means insert mode. Anything else is cast to BankModel and the form edits that
    /// row, so passing another type throws here.
    /// </summary>
    public FormBank(object? bank = null)
    {
        InitializeComponent();

        this.bankItem = (BankModel?)bank;

        if (bankItem is not null)
        {
            this.input_title.Text = bankItem.title;
        }

        // قرار دادن موس در باکس عنوان در زمان برگردانی فرم به بعد از کلیک ذخیره
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
        {
            input_title.Focus();
            System.Windows.Input.Keyboard.Focus(input_title);
        }));
    }

    /// <summary>
    /// insertBankItem returns true when it stopped the save, so the window stays open for a
    /// correction.
    /// </summary>
    private void btn_insert_Click(object sender, RoutedEventArgs e)
    {
        // ثبت پایان عملیات
        if (insertBankItem()) return;

        this.Close();
    }

    private void btn_insert_new_Click(object sender, RoutedEventArgs e)
    {
        // ثبت جدید
        if (insertBankItem()) return;

        input_title.Text = "";
        input_title.Focus();
        // Clearing bankItem switches the form back to insert mode; otherwise the next save would
        // overwrite the row just edited.
        this.bankItem = null;
    }

    /// <summary>
    /// Returns true only when validation failed and nothing was written, and false after an insert
    /// or update.
    /// </summary>
    protected bool insertBankItem()
    {
        // Only an empty title is rejected; a title of just spaces is still saved.
        if (this.input_title.Text == "")
        {
            MessageBoxC.Show("لطفا عنوان را پر کنید");
            return true;
        }

        var item = new
        {
            title = this.input_title.Text,
            user_id = Auth.userId,
        };

        // The same anonymous object feeds both the insert and the update, so both write the title
        // and user_id.
        if (this.bankItem is null)
        {
            // new
            new BankModel().Insert(item);
        }
        else
        {
            // edit
            new BankModel().Query().Where("id", this.bankItem.id).Update(item);
        }

        return false;
    }
}
