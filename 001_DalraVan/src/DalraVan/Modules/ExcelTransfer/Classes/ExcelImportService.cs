/*
 * Imports data rows from Excel sheets into estate or customer-communication records according to a
 * column mapping, and can also build a preview of the same rows without saving anything. Both run
 * and preview read the workbook and keep only the chosen sheets. They map header cells to catalog
 * fields with mapColumns and find the optional filter column, then walk the rows below the header.
 * run passes each row's trimmed values to importRow, which finds or creates the model, fills it
 * through fill and its helpers, saves it and attaches features. options and result are assigned at
 * the start of run or preview and read by every helper, so helpers work only after one of those
 * entry calls.
 */
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Zone.Model;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes
{
    // ثبت سطرهای فایل اکسل در پایگاه داده بر اساس نگاشت
    public class ExcelImportService
    {
        /// <summary>
        /// Called with (rows passed, total rows) every 20 rows, then once more with (total, total)
        /// at the end. Sheets skipped for having no mapped columns still count toward total, so the
        /// last call is what reaches completion.
        /// </summary>
        public Action<int, int> onProgress;
        /// <summary>
        /// Set by run or preview; target, create and every helper read the mapping from here.
        /// </summary>
        protected ExcelImportOptions options;
        /// <summary>
        /// Replaced with a new instance on each run or preview, so counters never carry over
        /// between imports.
        /// </summary>
        protected ExcelImportResult result;
        /// <summary>
        /// One lookup instance serves every row and every call on this service.
        /// </summary>
        protected ExcelLookup lookup = new ExcelLookup();
        /// <summary>
        /// "customer" sends rows to the customer path; any other value is treated as an estate
        /// import.
        /// </summary>
        protected string target => options.map.target;
        /// <summary>
        /// When true, enum items, categories and zones that are missing may be created instead of
        /// left unresolved.
        /// </summary>
        protected bool create => options.map.create_missing_items;
        /// <summary>
        /// Imports every data row of the selected sheets and returns the counters and log lines. A
        /// failing row is logged and counted, and the import goes on.
        /// </summary>
        public ExcelImportResult run(ExcelImportOptions options)
        {
            this.options = options;
            result = new ExcelImportResult();

            // An empty or null sheet list in options means every sheet in the workbook is used.
            List<ExcelSheet> sheets = ExcelDocument.read(options.filePath);
            if (options.sheets != null && options.sheets.Count > 0)
            {
                sheets = sheets.Where(q => options.sheets.Contains(q.name)).ToList();
            }

            // header_row is a 1-based row number and is raised to 1 when zero or negative. Data
            // rows start at zero-based index headerRow, so header_row 1 makes the loop start at
            // index 1, which is sheet row 2 in messages.
            int headerRow = options.map.header_row < 1 ? 1 : options.map.header_row;
            // Counts the rows below the header in each sheet, clamped at 0 for sheets shorter than
            // the header. A 10-row sheet with headerRow 1 adds 9; a 1-row sheet adds 0.
            int total = sheets.Sum(q => Math.Max(0, q.rows.Count - headerRow));
            int passed = 0;
            foreach (ExcelSheet sheet in sheets)
            {
                List<string> header = sheet.header(headerRow);
                List<KeyValuePair<int, ExcelField>> columns = mapColumns(header);
                int filterIndex = filterColumnIndex(header);
                // Without mapped columns the sheet is skipped. The log line is written only when
                // the header has some text, so blank sheets stay silent.
                if (columns.Count == 0)
                {
                    if (header.Any(q => !string.IsNullOrWhiteSpace(q)))
                    {
                        result.log("شیت «" + sheet.name + "»: هیچ ستونی با نگاشت انتخاب شده تطبیق نداشت");
                    }
                    continue;
                }

                for (int i = headerRow; i < sheet.rows.Count; i++)
                {
                    // passed grows before the empty-row check, because total also includes empty
                    // rows.
                    passed++;
                    if (onProgress != null && passed % 20 == 0)
                    {
                        onProgress(passed, total);
                    }
                    if (sheet.isEmptyRow(i))
                    {
                        continue;
                    }
                    // result.total counts only non-empty rows.
                    result.total++;
                    // A rejected row counts as both skipped and filtered. filtered feeds the
                    // single summary message after all sheets are done.
                    if (filterIndex >= 0 && !options.map.acceptRow(sheet.cell(i, filterIndex)))
                    {
                        result.skipped++;
                        result.filtered++;
                        continue;
                    }

                    Dictionary<string, string> values = rowValues(sheet, i, columns);
                    // The row has content, but none of it is in a mapped column.
                    if (values.Count == 0)
                    {
                        result.skipped++;
                        continue;
                    }

                    // Catching here keeps one bad row from ending the import. i + 1 turns the
                    // zero-based index into the 1-based row number shown in the sheet.
                    try
                    {
                        importRow(values, sheet.name, i + 1);
                    }
                    catch (Exception ex)
                    {
                        result.failed++;
                        result.log("سطر " + (i + 1) + " شیت «" + sheet.name + "»: " + ex.Message);
                    }
                }
            }

            // Filter rejections are summed across every sheet into one log line rather than one
            // line per row.
            if (result.filtered > 0)
            {
                result.log(filterMessage(options.map, result.filtered));
            }

            // Forces a final report even when the row count is not a multiple of 20.
            if (onProgress != null)
            {
                onProgress(total, total);
            }

            return result;
        }

        // پیام توضیحی برای ردیف های حذف شده
        // فیلتر هر نگاشت یک سمت از فایل را نگه میدارد و سمت دیگر را کلی رد میکند
        public static string filterMessage(ExcelImportMap map, int count)
        {
            // Builds a phrase describing the dropped rows: filter_exclude picks which of the two
            // wordings is used, followed by the configured filter values.
            string mode = (map.filter_exclude ? " شامل " : " غیر از ") + "«" + map.filter_values + "»";
            string text = count.ToString() + " سطر به خاطر فیلتر نگاشت (ستون «" + map.filter_column + "»" + mode + ") وارد نشد. ";
            // The two mapping keys checked here get a hint pointing to their companion mapping;
            // any other mapping gets a generic hint about clearing the filter.
            if (map.key == "zonken_estate")
            {
                return text + "این سطر ها «متقاضی» هستند نه فایل ملک؛ برای ثبتشان نگاشت «زونکن - متقاضی ها» را انتخاب کنید.";
            }
            if (map.key == "zonken_customer")
            {
                return text + "این سطر ها فایل ملک هستند نه متقاضی؛ برای ثبتشان نگاشت «زونکن - فایل های ملک» را انتخاب کنید.";
            }
            return text + "اگر نمی خواهید این فیلتر اعمال شود، از دکمه «ویرایش نگاشت» آن را خالی کنید.";
        }
        // پیش نمایش بدون ثبت
        public List<ExcelPreviewRow> preview(ExcelImportOptions options, int limit = 100)
        {
            this.options = options;
            result = new ExcelImportResult();
            List<ExcelPreviewRow> list = new List<ExcelPreviewRow>();
            List<ExcelSheet> sheets = ExcelDocument.read(options.filePath);
            if (options.sheets != null && options.sheets.Count > 0)
            {
                sheets = sheets.Where(q => options.sheets.Contains(q.name)).ToList();
            }
            int headerRow = options.map.header_row < 1 ? 1 : options.map.header_row;
            foreach (ExcelSheet sheet in sheets)
            {
                List<string> header = sheet.header(headerRow);
                List<KeyValuePair<int, ExcelField>> columns = mapColumns(header);
                int filterIndex = filterColumnIndex(header);
                if (columns.Count == 0)
                {
                    continue;
                }
                // The limit counts across all sheets. Once it is reached, each remaining sheet's
                // loop exits at once.
                for (int i = headerRow; i < sheet.rows.Count && list.Count < limit; i++)
                {
                    if (sheet.isEmptyRow(i))
                    {
                        continue;
                    }
                    Dictionary<string, string> values = rowValues(sheet, i, columns);
                    if (values.Count == 0)
                    {
                        continue;
                    }
                    bool accepted = filterIndex < 0 || options.map.acceptRow(sheet.cell(i, filterIndex));
                    list.Add(previewRow(values, sheet.name, i + 1, accepted));
                }
            }
            return list;
        }

        /// <summary>
        /// Fills a value for every catalog field of the target, using an empty string when the row
        /// lacks it, so every preview row has the same keys.
        /// </summary>
        protected ExcelPreviewRow previewRow(Dictionary<string, string> values, string sheetName, int rowNumber, bool accepted)
        {
            ExcelPreviewRow row = new ExcelPreviewRow();
            row.sheet = sheetName;
            row.row = rowNumber;
            row.status = accepted ? rowStatus(values) : "رد می شود (فیلتر)";
            foreach (ExcelField field in ExcelFieldCatalog.items(target))
            {
                row.values[field.key] = previewValue(field, value(values, field.key));
            }
            // Mirrors fillTypeFromSheet: when the row has no estate type, the sheet name is shown
            // as the type it would get.
            if (options.map.sheet_name_as_type && string.IsNullOrEmpty(value(values, "estate_type_estate")))
            {
                row.values["estate_type_estate"] = enumPreview("type_estate", sheetName);
            }
            return row;
        }

        /// <summary>
        /// Queries the database with the same matching keys the import uses. Customers match on
        /// trimmed name plus tel; estates match on code. A customer row without tel is always
        /// reported as new, and one without a name is reported as rejected, as in importCustomer.
        /// </summary>
        protected string rowStatus(Dictionary<string, string> values)
        {
            bool exists = false;
            if (target == "customer")
            {
                string name = value(values, "name");
                string tel = value(values, "tel");
                if (string.IsNullOrWhiteSpace(name))
                {
                    return "رد می شود (نام خالی)";
                }
                if (!string.IsNullOrWhiteSpace(tel))
                {
                    exists = new CustomerCommunicationModel().Query().Where("name", name.Trim()).Where("tel", tel.Trim()).FirstOrDefault<CustomerCommunicationModel>() != null;
                }
            }
            else
            {
                string code = value(values, "code");
                if (!string.IsNullOrWhiteSpace(code))
                {
                    exists = new EstateModel().Query().Where("code", code).FirstOrDefault<EstateModel>() != null;
                }
            }
            if (!exists)
            {
                return "ثبت جدید";
            }
            // An existing record is updated or skipped depending on update_existing, as in
            // importEstate and importCustomer.
            return options.map.update_existing ? "به روزرسانی" : "رد می شود (تکراری)";
        }

        /// <summary>
        /// Formats a raw cell the way the import would read it, with lookups done without creating
        /// anything. Values that can't be converted are returned with an annotation rather than
        /// dropped.
        /// </summary>
        protected string previewValue(ExcelField field, string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "";
            }
            switch (field.kind)
            {
                case ExcelFieldKind.Number:
                    return ExcelValue.fromDouble(ExcelValue.toDouble(raw));
                case ExcelFieldKind.Bool:
                    return ExcelValue.fromBool(ExcelValue.toBool(raw));
                case ExcelFieldKind.Date:
                {
                    DateTime? date = ExcelValue.toDate(raw);
                    return date == null ? raw + " (نامعتبر)" : ExcelValue.toPersianDate(date);
                }
                case ExcelFieldKind.Enum:
                    return enumPreview(field.enumGroup, raw);
                case ExcelFieldKind.Cat:
                    // The false argument makes this a lookup only; an unknown category is marked
                    // as new.
                    return lookup.findCat(raw, false) == null ? raw + " (جدید)" : raw;
                case ExcelFieldKind.Zone:
                    return zonePreview(field, raw);
                case ExcelFieldKind.DirectionType:
                {
                    string label = ExcelTypeLabels.directionLabel(ExcelTypeLabels.directionCode(raw));
                    // An empty label means the text matched no known code, which fill would also
                    // ignore.
                    return label.Length == 0 ? raw + " (نامشخص)" : label;
                }
                case ExcelFieldKind.RequestType:
                {
                    string label = ExcelTypeLabels.requestLabel(ExcelTypeLabels.requestCode(raw));
                    return label.Length == 0 ? raw + " (نامشخص)" : label;
                }
                case ExcelFieldKind.RequestType2:
                {
                    string label = ExcelTypeLabels.requestType2Label(ExcelTypeLabels.requestType2Code(raw));
                    return label.Length == 0 ? raw + " (نامشخص)" : label;
                }
                default:
                    return raw;
            }
        }

        /// <summary>
        /// Looks the item up without creating it. When it is missing, the annotation says whether
        /// the import would create it or leave it unset, depending on create.
        /// </summary>
        protected string enumPreview(string group, string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "";
            }
            EstateEnumItemModel item = lookup.enumFind(group, raw, false);
            if (item != null)
            {
                return item.name;
            }
            return create ? raw + " (جدید)" : raw + " (ثبت نمی شود)";
        }

        /// <summary>
        /// States (level 0) and cities (level 1) are only looked up, and the city is looked up
        /// without restricting it to a state. Deeper levels are not checked; they are annotated
        /// based on create, since fillZone may create them under the city.
        /// </summary>
        protected string zonePreview(ExcelField field, string raw)
        {
            if (field.zoneLevel == 0)
            {
                return lookup.findState(raw) == null ? raw + " (پیدا نشد)" : raw;
            }
            if (field.zoneLevel == 1)
            {
                return lookup.findCity(raw, null) == null ? raw + " (پیدا نشد)" : raw;
            }
            return create ? raw : raw + " (در صورت وجود)";
        }

        // ===================== منطق مشترک =====================
        protected List<KeyValuePair<int, ExcelField>> mapColumns(List<string> header)
        {
            // Returns (column index, field) pairs in header order. A header cell is kept only when
            // the mapping names a key for it and the catalog knows that key for the target. Two
            // columns may map to the same field.
            List<KeyValuePair<int, ExcelField>> columns = new List<KeyValuePair<int, ExcelField>>();
            for (int i = 0; i < header.Count; i++)
            {
                string key = options.map.fieldOf(header[i]);
                if (string.IsNullOrEmpty(key))
                {
                    continue;
                }
                ExcelField field = ExcelFieldCatalog.find(target, key);
                if (field == null)
                {
                    continue;
                }
                columns.Add(new KeyValuePair<int, ExcelField>(i, field));
            }
            return columns;
        }

        // ستون فیلتر با سرستون فایل مشخص میشود نه با کلید نگاشت چون همان سرستون را برای یک فیلد دیگر (مثلا نوع آگهی) هم میگیریم
        protected int filterColumnIndex(List<string> header)
        {
            // -1 means no filter: either none is configured or its header was not found. Both run
            // and preview then accept every row.
            if (string.IsNullOrWhiteSpace(options.map.filter_column))
            {
                return -1;
            }
            // Both sides are normalized so the match tolerates the formatting differences that
            // ExcelValue.normalize removes.
            string want = ExcelValue.normalize(options.map.filter_column);
            for (int i = 0; i < header.Count; i++)
            {
                if (ExcelValue.normalize(header[i]) == want)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// For each field key, the first non-blank cell in column order wins, trimmed. If columns 2
        /// and 5 both map to tel and column 2 is blank, column 5's value is used; if both hold
        /// values, column 2's is used.
        /// </summary>
        protected Dictionary<string, string> rowValues(ExcelSheet sheet, int rowIndex, List<KeyValuePair<int, ExcelField>> columns)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (KeyValuePair<int, ExcelField> column in columns)
            {
                string raw = sheet.cell(rowIndex, column.Key);
                if (string.IsNullOrWhiteSpace(raw))
                {
                    continue;
                }
                if (values.ContainsKey(column.Value.key))
                {
                    continue;
                }
                values[column.Value.key] = raw.Trim();
            }
            return values;
        }

        /// <summary>
        /// Returns "" for missing keys, so callers can test with IsNullOrWhiteSpace and never get
        /// null.
        /// </summary>
        protected string value(Dictionary<string, string> values, string key)
        {
            string result;
            return values.TryGetValue(key, out result) ? result : "";
        }

        protected void importRow(Dictionary<string, string> values, string sheetName, int rowNumber)
        {
            if (target == "customer")
            {
                importCustomer(values, sheetName, rowNumber);
            }
            else
            {
                importEstate(values, sheetName, rowNumber);
            }
        }

        /// <summary>
        /// Matches an existing estate by code; a blank code always makes a new record. Owner and
        /// creation time are set before fill, and set again afterwards only if fill left them at
        /// their defaults. A direction of sale and the default category apply only when fill set
        /// neither.
        /// </summary>
        protected void importEstate(Dictionary<string, string> values, string sheetName, int rowNumber)
        {
            string code = value(values, "code");
            EstateModel estate = null;
            bool inserted = true;
            if (!string.IsNullOrWhiteSpace(code))
            {
                estate = new EstateModel().Query().Where("code", code).FirstOrDefault<EstateModel>();
            }
            if (estate != null)
            {
                if (!options.map.update_existing)
                {
                    result.skipped++;
                    return;
                }
                inserted = false;
            }
            else
            {
                estate = new EstateModel();
                estate.user_id = global::Modules.Login.Auth.userId;
                estate.created_at = Carbon.Now();
            }

            fill(estate, values, sheetName);
            if (estate.user_id == 0)
            {
                estate.user_id = global::Modules.Login.Auth.userId;
            }
            // Year 1 or less catches DateTime's default value, for example when fill left the date
            // unset on a model that had none.
            if (estate.created_at.Year <= 1)
            {
                estate.created_at = Carbon.Now();
            }
            if (string.IsNullOrEmpty(estate.estate_direction_type))
            {
                estate.estate_direction_type = "sale";
            }
            if (options.defaultCatId != null && estate.cat_id == null)
            {
                estate.cat_id = options.defaultCatId;
            }
            estate.save<EstateModel>();
            // A zero id after save means no row was written, so features and the inserted or
            // updated counters are skipped.
            if (estate.id == 0)
            {
                // تعداد آگهی در نسخه رایگان سقف دارد و مدل بدون خطا خالی برمی گردد
                result.failed++;
                result.log("سطر " + rowNumber + " شیت «" + sheetName + "»: رکورد ثبت نشد (محدودیت نسخه یا خطای پایگاه داده)");
                return;
            }

            // Features need the saved id as their foreign key, so they are written only after the
            // save.
            saveFeatures("estate_features", "estate_id", estate.id, value(values, "features"));
            if (inserted)
            {
                result.inserted++;
            }
            else
            {
                result.updated++;
            }
        }

        /// <summary>
        /// Matches an existing customer only when both trimmed name and tel are present; otherwise
        /// a new record is made. Unlike estates, no creation time is set here.
        /// </summary>
        protected void importCustomer(Dictionary<string, string> values, string sheetName, int rowNumber)
        {
            string name = value(values, "name");
            string tel = value(values, "tel");
            CustomerCommunicationModel customer = null;
            bool inserted = true;
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(tel))
            {
                customer = new CustomerCommunicationModel().Query().Where("name", name.Trim()).Where("tel", tel.Trim()).FirstOrDefault<CustomerCommunicationModel>();
            }
            if (customer != null)
            {
                if (!options.map.update_existing)
                {
                    result.skipped++;
                    return;
                }
                inserted = false;
            }
            else
            {
                customer = new CustomerCommunicationModel();
                customer.user_id = global::Modules.Login.Auth.userId;
            }

            fill(customer, values, sheetName);
            // Rows whose name is still blank after fill are skipped before saving, so they never
            // reach the database.
            if (string.IsNullOrWhiteSpace(customer.name))
            {
                result.skipped++;
                return;
            }
            if (customer.user_id == 0)
            {
                customer.user_id = global::Modules.Login.Auth.userId;
            }
            if (string.IsNullOrEmpty(customer.request_type))
            {
                customer.request_type = "sale";
            }
            customer.save<CustomerCommunicationModel>();
            if (customer.id == 0)
            {
                // تعداد متقاضی در نسخه رایگان سقف دارد
                result.failed++;
                result.log("سطر " + rowNumber + " شیت «" + sheetName + "»: رکورد ثبت نشد (محدودیت نسخه یا خطای پایگاه داده)");
                return;
            }

            saveFeatures("customer_communiction_features", "customer_communiction_id", customer.id, value(values, "features"));
            if (inserted)
            {
                result.inserted++;
            }
            else
            {
                result.updated++;
            }
        }

        /// <summary>
        /// Writes each value onto the model according to its field kind. State, city and zone names
        /// are collected and resolved together after the loop, because a city is found under its
        /// state and a zone under its city. Owner and feature columns are left for later steps.
        /// </summary>
        protected void fill(BaseModel model, Dictionary<string, string> values, string sheetName)
        {
            string stateName = "";
            string cityName = "";
            string zoneName = "";
            foreach (KeyValuePair<string, string> pair in values)
            {
                ExcelField field = ExcelFieldCatalog.find(target, pair.Key);
                if (field == null)
                {
                    continue;
                }
                string text = pair.Value;
                switch (field.kind)
                {
                    case ExcelFieldKind.Zone:
                        if (field.zoneLevel == 0)
                        {
                            stateName = text;
                        }
                        else if (field.zoneLevel == 1)
                        {
                            cityName = text;
                        }
                        else
                        {
                            zoneName = text;
                        }
                        break;
                    case ExcelFieldKind.Owner:
                    case ExcelFieldKind.Features:
                        // در انتها پردازش می شوند
                        break;
                    case ExcelFieldKind.Number:
                        ExcelModelAccess.set(model, field.propertyName, ExcelValue.toDouble(text));
                        // The floor is stored as a number, and is also matched to a floor enum
                        // item without creating one. That sets estate_floor_id when a match
                        // exists.
                        if (field.key == "estate_floor")
                        {
                            // تبدیل به شناسه پله تا فیلتر پله کار کند
                            EstateEnumItemModel floorItem = lookup.enumFind("floor", text, false);
                            if (floorItem != null)
                            {
                                ExcelModelAccess.set(model, "estate_floor_id", floorItem.id);
                            }
                        }
                        break;
                    case ExcelFieldKind.Bool:
                        ExcelModelAccess.set(model, field.propertyName, ExcelValue.toBool(text));
                        break;
                    case ExcelFieldKind.Date:
                        DateTime? date = ExcelValue.toDate(text);
                        if (date != null)
                        {
                            ExcelModelAccess.set(model, field.propertyName, date.Value);
                        }
                        break;
                    case ExcelFieldKind.Enum:
                        // When the item is not found and not created, the property keeps its
                        // earlier value.
                        EstateEnumItemModel item = lookup.enumFind(field.enumGroup, text, create);
                        if (item != null)
                        {
                            ExcelModelAccess.set(model, field.propertyName, item.id);
                        }
                        break;
                    case ExcelFieldKind.Cat:
                        EstateCatModel cat = lookup.findCat(text, create);
                        if (cat != null)
                        {
                            ExcelModelAccess.set(model, "cat_id", cat.id);
                        }
                        break;
                    case ExcelFieldKind.DirectionType:
                    {
                        // An empty code means the text was not recognized. The property is then
                        // left alone, so defaults applied later in the import can fill it.
                        string directionCode = ExcelTypeLabels.directionCode(text);
                        if (directionCode.Length > 0)
                        {
                            ExcelModelAccess.set(model, "estate_direction_type", directionCode);
                        }
                        break;
                    }
                    case ExcelFieldKind.RequestType:
                    {
                        string requestCode = ExcelTypeLabels.requestCode(text);
                        if (requestCode.Length > 0)
                        {
                            ExcelModelAccess.set(model, "request_type", requestCode);
                        }
                        break;
                    }
                    case ExcelFieldKind.RequestType2:
                    {
                        string requestType2Code = ExcelTypeLabels.requestType2Code(text);
                        if (requestType2Code.Length > 0)
                        {
                            ExcelModelAccess.set(model, "request_type2", requestType2Code);
                        }
                        break;
                    }
                    // Any other kind is stored as the trimmed cell text.
                    default:
                        ExcelModelAccess.set(model, field.propertyName, text);
                        break;
                }
            }

            // The type step runs after the loop, so an estate type given in the row takes
            // precedence over the sheet name.
            fillTypeFromSheet(model, values, sheetName);
            fillZone(model, stateName, cityName, zoneName);
            fillOwner(model, values);
        }

        // اگر فایل نوع ملک نداشت از نام شیت استفاده میشود
        protected void fillTypeFromSheet(BaseModel model, Dictionary<string, string> values, string sheetName)
        {
            // Does nothing when an estate type id is already present, whether from the row or from
            // an existing record being updated.
            if (!options.map.sheet_name_as_type || string.IsNullOrWhiteSpace(sheetName))
            {
                return;
            }
            if (ExcelModelAccess.getId(model, "estate_type_estate_id") != null)
            {
                return;
            }
            EstateEnumItemModel item = lookup.enumFind("type_estate", sheetName, create);
            if (item != null)
            {
                ExcelModelAccess.set(model, "estate_type_estate_id", item.id);
            }
        }

        // زنجیره استان-شهر-منطقه
        // در دیتابیس شهر به استان و منطقه به شهر پدر دارند
        protected void fillZone(BaseModel model, string stateName, string cityName, string zoneName)
        {
            ZoneModel state = lookup.findState(stateName);
            // The city search is limited to the state when a state was found; otherwise no state
            // id is passed.
            ZoneModel city = lookup.findCity(cityName, state == null ? (int?)null : state.id);
            // The configured default city is used only when no city could be resolved from the
            // row.
            if (city == null && options.defaultCityId != null)
            {
                city = lookup.zoneById(options.defaultCityId);
            }
            if (city == null)
            {
                return;
            }
            // The state id comes from the city's parent, not from the state column, so it always
            // agrees with the city; a parent_id of 0 leaves it unset.
            ExcelModelAccess.set(model, "estate_city_id", city.id);
            if (city.parent_id != 0)
            {
                ExcelModelAccess.set(model, "estate_state_id", city.parent_id);
            }
            // The zone is looked up under the resolved city and may be created there when create
            // is on.
            ZoneModel zone = lookup.findZone(zoneName, city.id, create);
            if (zone != null)
            {
                ExcelModelAccess.set(model, "estate_zone_id", zone.id);
            }
        }

        protected void fillOwner(BaseModel model, Dictionary<string, string> values)
        {
            // Only models that have an owner_id property get an owner.
            if (!ExcelModelAccess.has(model, "owner_id"))
            {
                return;
            }
            // The owner is resolved from the five owner columns; any missing column is passed as
            // "".
            EstateOwnerModel owner = lookup.findOwner(value(values, "owner_name"), value(values, "owner_mobile"), value(values, "owner_tel"), value(values, "owner_national_code"), value(values, "owner_address"));
            if (owner != null)
            {
                ExcelModelAccess.set(model, "owner_id", owner.id);
            }
        }

        // فایل اکسل امکانات را با نام می دهد و جدول آن ها کلید خارجی است
        protected void saveFeatures(string table, string foreignKey, int id, string text)
        {
            // Splits on Persian and Latin commas, semicolons, pipes and line breaks, then drops
            // blank pieces. For example, "A، B; C" gives three names.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            List<string> names = text.Split('،', ',', ';', '؛', '|', '\n', '\r').Select(q => q.Trim()).Where(q => q.Length > 0).ToList();
            if (names.Count == 0)
            {
                return;
            }
            EstateFeatureModel helper = new EstateFeatureModel();
            // Loads the item ids already linked to this record once. Each new insert is added to
            // the list too, so a name repeated in the text is linked only once.
            List<int> existing = helper.newDB().Query(table).Where(foreignKey, id).Select("item_id").Get<int>().ToList();
            foreach (string name in names)
            {
                // Names that can't be resolved to a feature item are ignored.
                EstateEnumItemModel item = lookup.enumFind("estate_features", name, create);
                if (item == null)
                {
                    continue;
                }
                if (existing.Contains(item.id))
                {
                    continue;
                }
                Dictionary<string, object> row = new Dictionary<string, object>();
                row[foreignKey] = id;
                row["item_id"] = item.id;
                row["is_checked"] = true;
                helper.newDB().Insert(table, row);
                existing.Add(item.id);
            }
        }
    }
}
