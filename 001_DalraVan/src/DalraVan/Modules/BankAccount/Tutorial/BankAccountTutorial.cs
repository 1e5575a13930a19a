/*
 * Builds the help tutorial for the bank account page as a one-entry map keyed "BankAccountIndex",
 * matching that page's class name, with one step aimed at its itemsGrid.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.BankAccount.Tutorial;

public static class BankAccountTutorial
{
    public static Dictionary<string, List<TutorialGuide>> items()
    {
        var map = new Dictionary<string, List<TutorialGuide>>();

        map.Add("BankAccountIndex", TutorialBuilder.single("حساب‌های بانکی", TutorialBuilder.list(
            TutorialBuilder.step("حساب‌های بانکی", "حساب‌ها و صندوق‌های دفتر را اینجا تعریف کنید تا در حسابداری قابل انتخاب باشند.", "itemsGrid")
        )));

        return map;
    }
}
