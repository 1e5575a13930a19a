/*
 * Gathers every module's tutorial steps into one dictionary keyed by string, where each key maps
 * to a list of TutorialGuide entries. build calls each module's items() in a fixed order, and add
 * copies their entries into the shared dictionary. The result is built once, when the static field
 * items is initialized, and callers read it through that field. Because later modules overwrite
 * earlier ones on equal keys, the order of the calls in build decides which list a duplicated key
 * ends up with.
 */
using System.Collections.Generic;
using DalraVan.Modules.Dashboard.Tutorial;
using DalraVan.Modules.Tutorial.Model;
using DalraVan.Modules.Estate.Tutorial;
using DalraVan.Modules.CustomerCommunication.Tutorial;
using DalraVan.Modules.Accounting.Tutorial;
using DalraVan.Modules.Check.Tutorial;
using DalraVan.Modules.Bank.Tutorial;
using DalraVan.Modules.BankAccount.Tutorial;
using DalraVan.Modules.PeymanKari.Tutorial;
using DalraVan.Modules.Teammate.Tutorial;
using DalraVan.Modules.TeammateIncome.Tutorial;
using DalraVan.Modules.TeammatePayment.Tutorial;
using DalraVan.Modules.Partner.Tutorial;
using DalraVan.Modules.PhoneBook.Tutorial;
using DalraVan.Modules.NoteBook.Tutorial;
using DalraVan.Modules.Reminder.Tutorial;
using DalraVan.Modules.EstateSubscription.Tutorial;
using DalraVan.Modules.ExcelTransfer.Tutorial;
using DalraVan.Modules.Notification.Tutorial;
using DalraVan.Modules.EmailTemplate.Tutorial;
using DalraVan.Modules.Password.Tutorial;
using DalraVan.Modules.Login.Tutorial;
using DalraVan.Modules.Permission.Tutorial;
using DalraVan.Modules.Setting.Tutorial;
using DalraVan.Modules.BackUp.Tutorial;


namespace DalraVan.Modules.Tutorial.Classes
{
    public static class TutorialSteps
    {
        // all the modules tutorial in one dictionary
        private static Dictionary<string, List<TutorialGuide>> build()
        {
            Dictionary<string, List<TutorialGuide>> all = new Dictionary<string, List<TutorialGuide>>();

            // Order matters: when two modules use the same key, the module added later replaces
            // the earlier list, so BackUp's entries win over every module above it.
            add(all, DashboardTutorial.items());
            add(all, EstateTutorial.items());
            add(all, CustomerCommunicationTutorial.items());
            add(all, AccountingTutorial.items());
            add(all, CheckTutorial.items());
            add(all, BankTutorial.items());
            add(all, BankAccountTutorial.items());
            add(all, PeymanKariTutorial.items());
            add(all, TeammateTutorial.items());
            add(all, TeammateIncomeTutorial.items());
            add(all, TeammatePaymentTutorial.items());
            add(all, PartnerTutorial.items());
            add(all, PhoneBookTutorial.items());
            add(all, NoteBookTutorial.items());
            add(all, ReminderTutorial.items());
            add(all, EstateSubscriptionTutorial.items());
            add(all, ExcelTransferTutorial.items());
            add(all, NotificationTutorial.items());
            add(all, EmailTemplateTutorial.items());
            add(all, PasswordTutorial.items());
            add(all, LoginTutorial.items());
            add(all, PermissionTutorial.items());
            add(all, SettingTutorial.items());
            add(all, BackUpTutorial.items());

            return all;
        }
        /// <summary>
        /// Assigns by key rather than calling Add, so a duplicate key overwrites the old entry
        /// instead of throwing. The lists are stored as the same references and are not copied.
        /// </summary>
        private static void add(Dictionary<string, List<TutorialGuide>> all, Dictionary<string, List<TutorialGuide>> m)
        {
            foreach (var kv in m)
                all[kv.Key] = kv.Value;
        }

        /// <summary>
        /// Built by the static initializer before the class is first used, so build runs only once.
        /// readonly fixes only the reference, and entries in the dictionary can still be changed.
        /// </summary>
        public static readonly Dictionary<string, List<TutorialGuide>> items = build();
    }
}
