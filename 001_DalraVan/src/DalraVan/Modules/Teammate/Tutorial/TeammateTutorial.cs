/*
 * Supplies the in-app tutorial for the TeammateIndex page as a dictionary keyed by page name,
 * holding one single-step guide that highlights the itemsGrid element.
 */
using System.Collections.Generic;
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using static DalraVan.Modules.Tutorial.Classes.TutorialBuilder;

namespace DalraVan.Modules.Teammate.Tutorial
{
    public static class TeammateTutorial
    {
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            return new Dictionary<string, List<TutorialGuide>>
            {
                ["TeammateIndex"] = single("همکاران", list(step("همکاران", "مشاوران و همکاران دفتر را اینجا ثبت کنید تا بتوانید درآمد و پرداختی هرکدام را جدا حساب کنید.", "itemsGrid")))
            };
        }
    }
}
