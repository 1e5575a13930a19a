/*
 * Collects and validates a rent customer's details in a dialog that is bound to a
 * RentCustomerModel. The constructor takes an existing model or keeps a fresh one, then makes it
 * the DataContext, so the XAML bindings edit that object directly. Both insert buttons go through
 * insertItem, which checks the required fields, fills full_name, saves only when canSave was
 * given, then hands the form to callbackClose and closes it. After a successful insert, the
 * insert-and-new button opens a blank form with the same canSave value and callback.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;
using HandyControl.Controls;
using HandyControl.Interactivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraVan.Modules.Estate.Views.Rent;

/// <summary>
/// Interaction logic for RentCustomerForm.xaml
/// </summary>
public partial class RentCustomerForm : Border
{
    public RentCustomerModel formData = new();

    /// <summary>
    /// When false, insertItem still validates, invokes callbackClose and closes the dialog, but
    /// writes nothing itself.
    /// </summary>
    public bool canSave;

    public Action<RentCustomerForm> callbackClose = null;

    public RentCustomerForm(RentCustomerModel item = null, bool _canSave = false)
    {
        canSave = _canSave;

        if (item != null)
        {
            formData = item;
        }

        InitializeComponent();

        // formData is replaced before this assignment, so the bindings attach to the passed item
        // rather than the default one.
        this.DataContext = formData;
    }

    private void btn_insert_Click(object sender, RoutedEventArgs e)
    {
        insertItem();
    }

    private void btn_insert_new_Click(object sender, RoutedEventArgs e)
    {
        // insertItem returns true on validation errors, so the current form stays open with its
        // message and no new form is made. On success the current form has already closed by this
        // point.
        if (insertItem())
            return;


        RentCustomerForm newForm = new(null, this.canSave);

        newForm.callbackClose = this.callbackClose;

        Dialog.Show(newForm);
    }

    /// <summary>
    /// Returns true when there are errors, the opposite of success. A required field left empty
    /// counts as missing, whether it is null or an empty string.
    /// </summary>
    protected bool insertItem()
    {
        List<string> errors = new();

        // The national flag picks which group of three fields is required: company fields when
        // true, personal fields otherwise. The six fields checked below are required in both
        // cases, and every missing field adds its own message.
        if (formData.is_national)
        {
            if (string.IsNullOrEmpty(formData.company_name))
            {
                errors.Add("نام شرکت الزامی است");
            }

            if (string.IsNullOrEmpty(formData.registration_number))
            {
                errors.Add("شماره ثبت الزامی است");
            }

            if (string.IsNullOrEmpty(formData.national_id))
            {
                errors.Add("شناسه ملی شرکت الزامی است");
            }
        }
        else
        {
            if (string.IsNullOrEmpty(formData.father))
            {
                errors.Add("نام پدر الزامی است");
            }

            if (string.IsNullOrEmpty(formData.code))
            {
                errors.Add("ش.ش/ش.کارت اقامت الزامی است");
            }

            if (string.IsNullOrEmpty(formData.place_issue))
            {
                errors.Add("محل صدور الزامی است");
            }
        }

        if (string.IsNullOrEmpty(formData.name))
        {
            errors.Add("نام الزامی است");
        }

        if (string.IsNullOrEmpty(formData.phone))
        {
            errors.Add("تلفن الزامی است");
        }

        if (string.IsNullOrEmpty(formData.family))
        {
            errors.Add("نام خانوادگی الزامی است");
        }

        if (string.IsNullOrEmpty(formData.mobile))
        {
            errors.Add("همراه الزامی است");
        }

        if (string.IsNullOrEmpty(formData.national_code))
        {
            errors.Add("کدملی/ش.گذرنامه الزامی است");
        }

        if (string.IsNullOrEmpty(formData.address))
        {
            errors.Add("آدرس الزامی است");
        }


        if (errors.Count() != 0)
        {
            // All messages are shown together, one per line, rather than stopping at the first
            // missing field.
            MessageBoxC.Show(string.Join(Environment.NewLine, errors));

            return true;
        }


        // Built only after validation passes; for example, name X and family Y give "X Y".
        formData.full_name = formData.name + " " + formData.family;

        if (canSave)
        {
            formData.save<RentCustomerModel>();
        }

        // The callback runs before the close command, whether or not anything was saved.
        callbackClose?.Invoke(this);

        ControlCommands.Close.Execute(this, this);

        return false;
    }
}
