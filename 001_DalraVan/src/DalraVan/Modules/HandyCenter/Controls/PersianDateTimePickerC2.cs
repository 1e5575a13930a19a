namespace DalraVan.Modules.HandyCenter.Controls
{
    /// <summary>
    /// The date-and-time picker of the forms; it shows its date in the Persian calendar as
    /// PersianDateTimePickerC does.
    /// </summary>
    public class PersianDateTimePickerC2 : PersianDateTimePickerC
    {
    }
}
