/*
 * Supplies the in-app tutorial for the TeammatePaymentIndex page: a dictionary keyed by page name
 * whose single guide walks through six steps in order, each naming a control to highlight.
 */
using System.Collections.Generic;
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using static DalraVan.Modules.Tutorial.Classes.TutorialBuilder;

namespace DalraVan.Modules.TeammatePayment.Tutorial
{
    public static class TeammatePaymentTutorial
    {
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            // The element names (date_from, date_to, teammate_list, itemsGrid, label_final_amount)
            // match controls used by TeammatePaymentIndex, so renaming one of those controls means
            // changing the matching string here too.
            return new Dictionary<string, List<TutorialGuide>>
            {
                ["TeammatePaymentIndex"] = single("پرداختی همکاران", list(
                    step("پرداختی همکاران", "مبالغ پرداخت‌شده به هر همکار در این صفحه ثبت و پیگیری می‌شود."),
                    step("از تاریخ", "تاریخ شروع بازه‌ی گزارش را انتخاب کنید.", "date_from"),
                    step("تا تاریخ", "تاریخ پایان بازه را انتخاب کنید.", "date_to"),
                    step("انتخاب همکار", "برای دیدن پرداختی‌های یک نفر، او را از این فهرست انتخاب کنید.", "teammate_list"),
                    step("ریز پرداخت‌ها", "جزئیات هر پرداخت در این جدول ثبت می‌شود.", "itemsGrid"),
                    step("جمع پرداختی", "جمع کل پرداخت‌ها اینجا محاسبه می‌شود.", "label_final_amount")
                ))
            };
        }
    }
}
