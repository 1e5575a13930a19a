/*
 * Edits one sale customer in a dialog whose DataContext is the SaleCustomerModel held in formData:
 * either a blank model or the caller's own instance, so bound changes apply to that instance. Both
 * insert buttons run insertItem. It checks the required fields, joins name and family into
 * full_name, saves only when canSave is set, then fires callbackClose and closes the dialog. The
 * second button also opens a fresh blank form after a successful accept, passing on canSave and
 * the same callback so the next entry behaves the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using HandyControl.Controls;
using HandyControl.Interactivity;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Core.Classes;
namespace DalraVan.Modules.Estate.Views.Sale;
public partial class SaleCustomerForm: Border
{
    /// <summary>
    /// When false, accepting the form only fills formData and hands it to callbackClose, and the
    /// caller decides whether to persist it.
    /// </summary>
    public bool canSave;
    public SaleCustomerModel formData = new SaleCustomerModel();
    /// <summary>
    /// Receives this form after a successful accept, before the dialog closes; it may stay null.
    /// </summary>
    public Action<SaleCustomerForm> callbackClose = null;

    public SaleCustomerForm(SaleCustomerModel item = null,bool _canSave = false)
    {
        canSave = _canSave;
        if (item != null)
        {
            // The caller's reference is kept rather than a copy, so any change bound into formData
            // also changes the caller's object.
            formData = item;
        }
        InitializeComponent();
        DataContext = formData;
    }

    private void btn_insert_Click(object sender, RoutedEventArgs e)
    {
         insertItem();

    }

    private void btn_insert_new_Click(object sender, RoutedEventArgs e)
    {
        if (insertItem())
        {
         
        } else
        {
            // Reached only when insertItem returned false, meaning this form was accepted and
            // closed; the new blank form keeps canSave and the callback.
            var dia = new SaleCustomerForm(null, canSave);
            dia.callbackClose = callbackClose;
            Dialog.Show(dia);
        }
    }

    /// <summary>
    /// Returns true when validation fails and false after the form has been accepted and closed.
    /// A required field that is null or an empty string counts as missing.
    /// </summary>
    protected bool insertItem()
    {
        List<string> Errmsg = new();

        // Companies need company name, registration number and national id, while persons need
        // father, code and place of issue; the checks after this block apply to both.
        if (formData.is_national)
        {
            if (string.IsNullOrEmpty(formData.company_name))
            {
                Errmsg.Add("نام شرکت الزامی است");
            }
            if (string.IsNullOrEmpty(formData.registration_number))
            {
                Errmsg.Add("شماره ثبت الزامی است");
            }
            if (string.IsNullOrEmpty(formData.national_id))
            {
                Errmsg.Add("شناسه ملی شرکت الزامی است");
            }

        } else
        {
            if (string.IsNullOrEmpty(formData.father))
            {
                Errmsg.Add("نام پدر الزامی است");
            }
            if (string.IsNullOrEmpty(formData.code))
            {
                Errmsg.Add("ش.ش/ش.کارت اقامت الزامی است");
            }

            if (string.IsNullOrEmpty(formData.place_issue))
            {
                Errmsg.Add("محل صدور الزامی است");
            }
        }

        if (string.IsNullOrEmpty(formData.name))
        {
            Errmsg.Add("نام الزامی است");
        }
        
        if (string.IsNullOrEmpty(formData.phone))
        {
            Errmsg.Add("تلفن الزامی است");
        }
        if (string.IsNullOrEmpty(formData.family))
        {
            Errmsg.Add("نام خانوادگی الزامی است");
        }
        if (string.IsNullOrEmpty(formData.mobile))
        {
            Errmsg.Add("همراه الزامی است");
        }

        if (string.IsNullOrEmpty(formData.national_code))
        {
            Errmsg.Add("کدملی/ش.گذرنامه الزامی است");
        }
        if (string.IsNullOrEmpty(formData.address))
        {
            Errmsg.Add("آدرس الزامی است");
        }


        // All missing fields are reported together, one per line, and nothing is saved, called
        // back or closed.
        if (Errmsg.Count() > 0)
        {
            MessageBoxC.Show(string.Join(System.Environment.NewLine, Errmsg));
            return true;
        }

        // For example, name "A" and family "B" give "A B"; the customer list searches this column.
        formData.full_name = formData.name + " " + formData.family;

        if (canSave)
        {
            formData.save<SaleCustomerModel>();
        }
        // The callback runs before the close command, so the caller receives formData while the
        // dialog is still open.
        callbackClose?.Invoke(this);
        ControlCommands.Close.Execute(this, this);
        return false;
    }
}
