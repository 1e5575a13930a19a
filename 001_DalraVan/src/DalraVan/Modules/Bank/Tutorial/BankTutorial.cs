/*
 * Builds the help tutorial for the bank list page as a one-entry map keyed "BankIndex", the same
 * name as the page class, holding one step aimed at itemsGrid.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Bank.Tutorial;

public static class BankTutorial
{
    public static Dictionary<string, List<TutorialGuide>> items()
    {
        var map = new Dictionary<string, List<TutorialGuide>>();

        map.Add("BankIndex", TutorialBuilder.single("بانک‌ها", TutorialBuilder.list(
            TutorialBuilder.step("بانک‌ها", "فهرست بانک‌های موردنیاز برای ثبت چک و حساب را اینجا مدیریت کنید.", "itemsGrid")
        )));

        return map;
    }
}
