/*
 * Holds the filter form for estate subscription searches. It has nullable min/max bounds, plain
 * feature flags, fixed option lists for each choice, and one selected ListOption or ApiZoneItem
 * per choice. In the category lists each option id is an English slug; in the later lists the id
 * repeats the Persian name. The static form field gives the program one shared instance whose
 * selections persist. Nothing in this class fills type2List or reads the selections.
 */
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using System.Collections.Generic;
using System.Security.Policy;

namespace DalraVan.Modules.Estate.ModelView
{
    public class EstateSubscriptionIndexModel
    {
        /// <summary>
        /// Each _min/_max pair is a nullable double so either bound can stay unset; nothing here
        /// requires min to be at most max.
        /// </summary>
        public double? moterazh_min { get; set; }
        public double? moterazh_max { get; set; }
        public double? ghimet_kel_min { get; set; }
        public double? ghimet_kel_max { get; set; }
        public double? ghimet_npar_moter_min { get; set; }
        public double? ghimet_npar_moter_max { get; set; }
        public double? year_min { get; set; }
        public double? year_max { get; set; }
        public double? otagh_min { get; set; }
        public double? otagh_max { get; set; }
        public double? tabagheh_min { get; set; }
        public double? tabagheh_max { get; set; }
        public double? moterazh_zamin_min { get; set; }
        public double? moterazh_zamin_max { get; set; }
        public double? vadie_min { get; set; }
        public double? vadie_max { get; set; }
        public double? monthly_rent_min { get; set; }
        public double? monthly_rent_max { get; set; }
        /// <summary>
        /// These feature flags start false.
        /// </summary>
        public bool is_original_image { get; set; }
        public bool anbari { get; set; }
        public bool parking { get; set; }
        public bool balekan { get; set; }
        public bool asansor { get; set; }
        /// <summary>
        /// Starts empty, and nothing in this class fills it, so it offers no choices until a list
        /// is assigned.
        /// </summary>
        public List<ListOption> type2List { get; set; } = new List<ListOption>();

        /// <summary>
        /// Six top-level categories, each with a slug id such as "sale-residential". The type...
        /// lists below carry matching names, for example typeSaleResidential and
        /// typeEstateServices.
        /// </summary>
        public List<ListOption> typeList { get; set; } = new List<ListOption>() 
        {
            new ListOption(){name = "پروژه‌های ساخت‌وساز",id = "estate-services"},
            new ListOption(){name = "اجارهٔ دفتر اداری و تجاری",id = "rent-commercial-property"},
            new ListOption(){name = "اجارهٔ مسکونی",id = "rent-residential"},
            new ListOption(){name = "اجارهٔ کوتاه‌مدت",id = "rent-temporary"},
            new ListOption(){name = "فروش دفتر اداری و تجاری",id = "sale-commercial-property"},
            new ListOption(){name = "فروش مسکونی",id = "sale-residential"},
        };

        /// <summary>
        /// The ids "apartment" and "villa" also appear in typeRentResidential, so an id alone does
        /// not tell which list it came from.
        /// </summary>
        public List<ListOption> typeSaleResidential { get; set; } = new List<ListOption>()
        {
             new ListOption{ name = "آپارتمان",id = "apartment"},
             new ListOption{ name = "خانه و ویلا",id = "villa"},
             new ListOption{ name = "زمین و ملک کلنگی",id = "old-house"}
        };

        public List<ListOption> typeRentResidential { get; set; } = new List<ListOption>()
        {
            new ListOption{ name = "آپارتمان",id = "apartment"},
            new ListOption{ name = "خانه و ویلا",id = "villa"}
        };

        public List<ListOption> typeSaleCommercialProperty { get; set; } = new List<ListOption>()
        {
            new ListOption{name="دفتر کار، اتاق اداری، مطب",id="office"},
            new ListOption{name="مغازه و غرفه",id="store"},
            new ListOption{name="صنعتی، کشاورزی، تجاری",id="industrial-agricultural-property"}
        };

        /// <summary>
        /// Holds the same three entries as typeSaleCommercialProperty, but as separate objects, so
        /// editing one list leaves the other unchanged.
        /// </summary>
        public List<ListOption> typeRentCommercialProperty { get; set; } = new List<ListOption>()
        {
             new ListOption{name="دفتر کار، اتاق اداری، مطب",id="office"},
             new ListOption{name="مغازه و غرفه",id="store"},
             new ListOption{name="صنعتی، کشاورزی، تجاری",id="industrial-agricultural-property"}
        };
        /// <summary>
        /// Ids here carry a "temporary-" prefix, unlike the apartment and villa ids of the
        /// residential lists.
        /// </summary>
        public List<ListOption> typeRentTemporary { get; set; } = new List<ListOption>()
        {
            new ListOption{name="آپارتمان و سوئیت",id="temporary-suite-apartment"},
            new ListOption{name="ویلا و باغ",id="temporary-villa"},
            new ListOption{name="دفتر کار و فضای آموزشی",id="temporary-workspace"},
        };

        public List<ListOption> typeEstateServices { get; set; } = new List<ListOption>()
        {
            new ListOption{name="مشارکت در ساخت",id="contribution-construction"},
            new ListOption{name="پیش‌فروش",id="pre-sell-home"},
        };

        /// <summary>
        /// In this list and the ones after it, id equals name, so a selected option's id is the
        /// Persian label text itself.
        /// </summary>
        public List<ListOption> johatSakhtamanList { get; set; } = new List<ListOption>()
        {
            new ListOption{name = "شمالی",id="شمالی"},
            new ListOption{name = "جنوبی",id="جنوبی"},
            new ListOption{name = "شرقی",id="شرقی"},
            new ListOption{name = "غربی",id="غربی"},
        };

        public List<ListOption> jensKofList { get; set; } = new List<ListOption>()
        {
            new ListOption{name="سرامیک",id="سرامیک"},
            new ListOption{name="پارکت چوب",id="پارکت چوب"},
            new ListOption{name="پارکت لمینت",id="پارکت لمینت"},
            new ListOption{name="سنگ",id="سنگ"},
            new ListOption{name="کف‌پوش PVC",id="کف‌پوش PVC"},
            new ListOption{name="موکت",id="موکت"},
            new ListOption{name="موزائیک",id="موزائیک"},
        };

        public List<ListOption> sarvisBahdashtiList { get; set; } = new List<ListOption>()
        {
            new ListOption{name="ایرانی",id="ایرانی"},
            new ListOption{name="فرنگی",id="فرنگی"},
            new ListOption{name="ایرانی و فرنگی",id="ایرانی و فرنگی"},
        };

        public List<ListOption> sarmayeshList { get; set; } = new List<ListOption>()
        {
            new ListOption{name="کولر آبی",id="کولر آبی"},
            new ListOption{name="کولر گازی",id="کولر گازی"},
            new ListOption{name="داکت اسپلیت",id="داکت اسپلیت"},
            new ListOption{name="اسپلیت",id="اسپلیت"},
            new ListOption{name="فن کوئل",id="فن کوئل"},
        };

        public List<ListOption> garmayeshList { get; set; } = new List<ListOption>()
        {
            new ListOption{name="بخاری",id="بخاری"},
            new ListOption{name="شوفاژ",id="شوفاژ"},
            new ListOption{name="فن کوئل",id="فن کوئل"},
            new ListOption{name="از کف",id="از کف"},
            new ListOption{name="داکت اسپلیت",id="داکت اسپلیت"},
            new ListOption{name="اسپلیت",id="اسپلیت"},
            new ListOption{name="شومینه",id="شومینه"},
        };

        public List<ListOption> taminkonandehAbGaramList { get; set; } = new List<ListOption>()
        {
            new ListOption{name="آبگرم‌کن",id="آبگرم‌کن"},
            new ListOption{name="موتورخانه",id="موتورخانه"},
            new ListOption{name="پکیج",id="پکیج"},
        };

        /// <summary>
        /// Each selection starts as a new ListOption rather than null, with name null and id "", so
        /// reading .id needs no null check before a choice is made.
        /// </summary>
        public ListOption jens_kof { get; set; } = new ListOption();
        public ApiZoneItem city { get; set; } = new ApiZoneItem();
        public ApiZoneItem state { get; set; } = new ApiZoneItem();
        public ListOption type { get; set; } = new ListOption();
        public ListOption type2 { get; set; } = new ListOption();
        public ListOption johat_sakhtaman { get; set; } = new ListOption();
        public ListOption sarvis_bahdashti { get; set; } = new ListOption();
        public ListOption sarmayesh { get; set; } = new ListOption();
        public ListOption garmayesh { get; set; } = new ListOption();
        public ListOption taminkonandeh_ab_garam { get; set; } = new ListOption();
        /// <summary>
        /// Unlike the other flags, this one starts true.
        /// </summary>
        public bool only_amlak_exsits { get; set; } = true;

        public EstateSubscriptionIndexModel()
        {
        }

        /// <summary>
        /// Static and created once with the type, so every reader shares this instance and its
        /// selections until they are changed. Instances made with new start again from the
        /// defaults.
        /// </summary>
        public static EstateSubscriptionIndexModel form = new EstateSubscriptionIndexModel();

        

    }


    /// <summary>
    /// Name/id pair used for every option and selection in this form.
    /// </summary>
    public class ListOption
    {
        public string name { get; set; }
        /// <summary>
        /// Starts as "" while name starts null.
        /// </summary>
        public string id { get; set; } = "";
    }

}
