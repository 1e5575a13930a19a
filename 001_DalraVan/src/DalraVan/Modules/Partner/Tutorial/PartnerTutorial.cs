/*
 * Supplies the help tour for the partner list page as one guide keyed "PartnerIndex". Its steps
 * explain what the page is for and point at the grid, buttons and inputs by element name. For
 * steps whose element lives inside the partner dialog, the tour opens that dialog first through
 * openTarget.
 */
using DalraVan.Modules.Tutorial.Classes;
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Partner.Tutorial
{
    // kept in sync with PartnerIndex.xaml & PartnerForm.xaml - "input_name"/"btn_save_partner"/"btn_save_partner_new" are the form's own element names
    public static class PartnerTutorial
    {
        /// <summary>
        /// Builds a new dictionary on each call. The key "PartnerIndex" and every target string are
        /// plain text, so renaming the page or any named element in the views silently detaches the
        /// matching step.
        /// </summary>
        public static Dictionary<string, List<TutorialGuide>> items()
        {
            // input_name and btn_save_partner exist only inside the dialog, so their steps give
            // btn_new_partner as openTarget. The search step passes its arguments by position:
            // "input_search", then four nulls and true, so their meaning follows
            // TutorialBuilder.step's parameter order. The required-name step and the delete step
            // quote the exact messages shown by PartnerForm.onSave and
            // PartnerIndex.btn_item_del_click, so any change to those texts must also be made
            // here.
            return new Dictionary<string, List<TutorialGuide>>
            {
                { "PartnerIndex", TutorialBuilder.single(
                    "شرکاء و طرف حساب‌ها",
                    TutorialBuilder.list(
                        TutorialBuilder.step(
                            "این صفحه چه کاری می‌کند؟",
                            "اینجا فهرست شرکای دفتر و کسانی را می‌سازید که در حسابداری با آن‌ها حساب دارید. این فهرست خودش گزارش مالی نمی‌سازد؛ فقط نام‌هایی را آماده می‌کند که بعداً در ثبت درآمد و هزینه به‌عنوان «طرف حساب» انتخابشان می‌کنید."
                        ),
                        TutorialBuilder.step(
                            "کجا به کار می‌آید؟",
                            "در صفحه‌ی «حسابداری»، هنگام ثبت هر درآمد یا هزینه یک کادر «طرف حساب» هست که فهرستش از همین صفحه خوانده می‌شود. با پر کردن آن مشخص می‌شود هر مبلغ مربوط به کدام شریک است و در گزارش‌های مالی می‌توانید سهم هرکس را جدا ببینید."
                        ),
                        TutorialBuilder.step(
                            "فهرست شرکاء",
                            "هر ردیف یک شریک است. دکمه‌ی مداد نامش را برای ویرایش باز می‌کند و دکمه‌ی سطل زباله با یک تأیید حذفش می‌کند.",
                            target: "itemsGrid"
                        ),
                        TutorialBuilder.step(
                            "افزودن شریک",
                            "با این دکمه فرم ثبت باز می‌شود؛ فقط یک فیلد دارد: نام و نام خانوادگی. این فیلد اجباری است و اگر خالی بماند پیام «نام را پر کنید» می‌گیرید.",
                            target: "btn_new_partner"
                        ),
                        TutorialBuilder.step(
                            "نام را دقیق بنویسید",
                            "نامی بنویسید که در گزارش‌های مالی هم گویا باشد؛ اگر دو نفر نام مشابه دارند، چیزی به آن اضافه کنید تا موقع ثبت هزینه اشتباه انتخاب نکنید.",
                            target: "input_name",
                            openTarget: "btn_new_partner"
                        ),
                        TutorialBuilder.step(
                            "دو دکمه‌ی ذخیره",
                            "«ذخیره + بازگشت» ثبت می‌کند و فرم را می‌بندد؛ «ذخیره + جدید» ثبت می‌کند و فرم خالی بعدی را باز می‌کند که برای وارد کردن چند نفر پشت سر هم مناسب است.",
                            target: "btn_save_partner",
                            openTarget: "btn_new_partner"
                        ),
                        TutorialBuilder.step(
                            "جستجو",
                            "وقتی تعداد نام‌ها زیاد شد، بخشی از نام را اینجا بنویسید تا فهرست همان لحظه فیلتر شود.",
                            "input_search", null, null, null, true
                        ),
                        TutorialBuilder.step(
                            "شریکی که در حساب‌ها استفاده شده حذف نمی‌شود",
                            "اگر نام کسی را در بخش درآمد یا هزینه به کار برده باشید، حذف نمی‌شود و پیام «شما در بخش درآمد از این شریک استفاده کرده اید» یا «شما در بخش هزینه از این شریک استفاده کرده اید» می‌گیرید. این محافظ است تا سابقه‌ی مالی دفتر بدون طرف حساب نماند؛ در این حالت به‌جای حذف، نامش را ویرایش کنید.",
                            target: "itemsGrid"
                        ),
                        TutorialBuilder.step(
                            "پیشنهاد",
                            "قبل از شروع ثبت حساب‌های یک دوره، نام همه‌ی شرکاء و طرف حساب‌های ثابت را یک بار اینجا وارد کنید؛ بعد از آن ثبت درآمد و هزینه فقط انتخاب از فهرست است و املای نام‌ها هم یکدست می‌ماند."
                        )
                    )
                ) }
            };
        }
    }
}
