/*
 * Supplies the guided tour for the teammate income list page: a dictionary keyed by page name
 * holding one guide, whose six steps are created by TutorialBuilder from a title, a text and, for
 * all but the first, a control name.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.TeammateIncome.Tutorial
{
    public static class TeammateIncomeTutorial
    {
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            var items = new Dictionary<string, List<TutorialGuide>>();

            // The control names in the last five steps (date_from, date_to, teammate_list,
            // itemsGrid, label_final_amount) are the same names TeammateIncomeIndex uses for its
            // controls, so renaming a control there means changing it here too.
            items.Add("TeammateIncomeIndex", TutorialBuilder.single("درآمد همکاران", TutorialBuilder.list(new[]
            {
                TutorialBuilder.step("درآمد همکاران", "کمیسیون و درآمد ثبت‌شده برای هر همکار در این صفحه گزارش می‌شود."),
                TutorialBuilder.step("از تاریخ", "تاریخ شروع بازه‌ی گزارش را مشخص کنید.", "date_from"),
                TutorialBuilder.step("تا تاریخ", "تاریخ پایان بازه را وارد کنید.", "date_to"),
                TutorialBuilder.step("انتخاب همکار", "گزارش را به یک همکار خاص محدود کنید.", "teammate_list"),
                TutorialBuilder.step("ریز درآمدها", "جزئیات هر مورد درآمد در این جدول است.", "itemsGrid"),
                TutorialBuilder.step("جمع کل", "جمع مبلغ گزارش در بازه‌ی انتخابی اینجا نمایش داده می‌شود.", "label_final_amount")
            })));
            // A new dictionary is built on every call, so callers never share or mutate one
            // instance.
            return items;
        }
    }
}
