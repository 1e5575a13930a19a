/*
 * Edit form for one bank account, hosted as the content of a HandyControl dialog. A null
 * constructor argument means a new account; otherwise the fields are preloaded and saving updates
 * that record. insertBankItem validates, writes, closes the dialog and then runs callbackClose,
 * returning true only when validation stops the save.
 */
using DalraVan.Modules.Core.Classes;
using HandyControl.Interactivity;
using Modules.BankAccount.Model;
using Modules.Login;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.BankAccount.Views;

public partial class FormBankAccount : Border
{
    public BankAccountModel? bankItem;
    /// <summary>
    /// The opener sets this, and it runs after a successful save to refresh the opener's list.
    /// </summary>
    public Action? callbackClose = null;

    public FormBankAccount(object? bank = null)
    {
        InitializeComponent();

        this.bankItem = (BankAccountModel?)bank;

        if (bankItem is not null)
        {
            this.input_title.Text = bankItem.title;
            this.input_description.Text = bankItem.description;
            this.input_cash.Text = bankItem.cash.ToString();
        }

        // قرار دادن موس در باکس عنوان در زمان برگردانی فرم به بعد از کلیک ذخیره
        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
        {
            input_title.Focus();
            System.Windows.Input.Keyboard.Focus(input_title);
        }));
    }

    /// <summary>
    /// The result is not needed here: on success insertBankItem has already closed the dialog, and
    /// on failure the form stays open.
    /// </summary>
    private void btn_insert_Click(object sender, RoutedEventArgs e)
    {
        // ثبت پایان عملیات
        insertBankItem();
    }

    private void btn_insert_new_Click(object sender, RoutedEventArgs e)
    {
        // ثبت جدید
        if (insertBankItem()) return;

        // The save has already closed this dialog, so a fresh empty form is opened with the same
        // callback, and the list refreshes again when that one closes.
        var window = new FormBankAccount();
        window.callbackClose = this.callbackClose;
        HandyControl.Controls.Dialog.Show(window);
    }

    protected bool insertBankItem()
    {
        if (this.input_title.Text == "")
        {
            MessageBoxC.Show("لطفا عنوان را پر کنید");
            return true;
        }

        var noCashInput = this.input_cash.Text == "";

        // An empty cash box is filled with "0" before input_cash.Value is read into the record.
        if (noCashInput)
        {
            this.input_cash.Text = "0";
        }

        var item = new
        {
            title = this.input_title.Text,
            description = this.input_description.Text,
            cash = this.input_cash.Value,
            user_id = Auth.userId,
        };

        if (this.bankItem is null)
        {
            // new
            new BankAccountModel().Insert(item);
        }
        else
        {

            // edit
            bankItem.update(item);
        }

        ControlCommands.Close.Execute(this, this);
        callbackClose?.Invoke();
        return false;
    }
}
