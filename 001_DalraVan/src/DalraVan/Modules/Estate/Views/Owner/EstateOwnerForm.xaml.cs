/*
 * Dialog form for a single owner that binds either the passed model or a new one. It requires a
 * name, then inserts a new row or updates the existing one by id, passes the stored model to
 * callbackClose and closes itself. Both buttons run the same save.
 */
using System;
using SqlKata.Execution;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using Modules.Login;
using HandyControl.Interactivity;
using HandyControl.Controls;
using System.Windows;
using SqlKata;

namespace DalraVan.Modules.Estate.Views.Owner {
    /// <summary>
    /// EstateOwnerForm.xaml - فرمِ تکی مالک برای سناریوی سریع (داخل Dialog)
    /// </summary>
    public partial class EstateOwnerForm : System.Windows.Controls.Border {

        /// <summary>کالبک پس از ثبت — آیتمِ ثبت‌شده</summary>
        public Action<EstateOwnerModel> callbackClose;

        /// <summary>
        /// After an insert this is replaced by the model returned from the database, so
        /// callbackClose receives the stored row.
        /// </summary>
        public EstateOwnerModel formData = new EstateOwnerModel();

        public EstateOwnerForm(EstateOwnerModel item = null) {
            InitializeComponent();
            if (item != null)
                formData = item;
            DataContext = formData;
        }

        protected bool insertItem() {
            if (string.IsNullOrEmpty(formData.name)) {
                MessageBoxC.Show("نام و نام خانوادگی الزامی می باشد");
                return true;
            }

            // Only these columns are written. The user id comes from Auth.userId on both insert
            // and update.
            var param = new {
                user_id = Auth.userId,
                name = formData.name,
                mobile = formData.mobile,
                tel = formData.tel,
                address = formData.address,
                national_code = formData.national_code,
            };

            // An id of 0 marks an owner that is not stored yet.
            if (formData.id == 0) {
                formData = formData.InsertGet<EstateOwnerModel>(param);
            } else {
                formData.Query().Where("id", formData.id).Update(param);
            }

            callbackClose?.Invoke(formData);
            ControlCommands.Close.Execute(this, this);
            return false;
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e) {
            insertItem();
        }

        private void btn_insert_new_Click(object sender, RoutedEventArgs e) {
            // Unlike other forms, this does not open a fresh form afterwards; it only saves and
            // closes.
            insertItem();
        }
    }
}
