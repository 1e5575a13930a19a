/*
 * Builds a one-sheet Excel export for a target (the customer target or any other). The header row
 * comes from the target's field-catalog labels. Each model then becomes one row, with every cell
 * turned into text according to its field kind. save builds and writes the sheet and returns the
 * number of data rows, while saveTemplate writes only the header row. A single lookup helper is
 * shared by every cell of a build.
 */
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.ExcelTransfer.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes
{
    public static class ExcelExportService
    {
        public static int save(string path, string target, IEnumerable<BaseModel> items, string sheetName = null)
        {
            var sheet = build(target, items, sheetName);
            ExcelDocument.write(path, new List<ExcelSheet>() { sheet });
            // Subtracts the header row that build always adds, so 3 items give 4 rows and a return
            // value of 3.
            return sheet.rows.Count - 1;
        }
        public static void saveTemplate(string path, string target)
        {
            var sheet = new ExcelSheet(sheetTitle(target));
            sheet.addRow(ExcelFieldCatalog.items(target).Select(f => f.label));
            ExcelDocument.write(path, new List<ExcelSheet>() { sheet });
        }
        public static string sheetTitle(string target)
        {
            // Any target other than customer, including null or an unknown value, gets the estate
            // title.
            return target == ExcelTarget.customer ? "درخواست ها" : "املاک";
        }

        public static ExcelSheet build(string target, IEnumerable<BaseModel> items, string sheetName = null)
        {
            var fields = ExcelFieldCatalog.items(target);
            // A null or empty sheetName falls back to the target's own title.
            var sheet = new ExcelSheet(string.IsNullOrEmpty(sheetName) ? sheetTitle(target) : sheetName);
            sheet.addRow(fields.Select(f => f.label));
            // One ExcelLookup is created per build and passed to every value call for this sheet.
            var helper = new ExcelLookup();
            foreach (var item in items)
            {
                // Cells follow the same field order as the header row, so each value lands under
                // its label.
                sheet.addRow(fields.Select(f => value(target, item, f, helper)));
            }
            return sheet;
        }

        public static string value(string target, BaseModel model, ExcelField field, ExcelLookup helper)
        {
            switch (field.kind)
            {
                case ExcelFieldKind.Number:
                    return ExcelValue.fromDouble(ExcelModelAccess.getDouble(model, field.propertyName));
                case ExcelFieldKind.Bool:
                    return ExcelValue.fromBool(ExcelModelAccess.getBool(model, field.propertyName));
                case ExcelFieldKind.Date:
                    return ExcelValue.toPersianDate(ExcelModelAccess.getDate(model, field.propertyName));
                case ExcelFieldKind.Enum:
                    return helper.enumName(ExcelModelAccess.getId(model, field.propertyName));
                case ExcelFieldKind.Zone:
                    return helper.zoneName(ExcelModelAccess.getId(model, field.propertyName));
                case ExcelFieldKind.Cat:
                    // Cat, Owner and Features read fixed property names ("cat_id", "owner_id",
                    // "id") instead of field.propertyName.
                    return helper.catName(ExcelModelAccess.getId(model, "cat_id"));
                case ExcelFieldKind.Owner:
                    // A missing owner_id becomes 0 before the lookup, and when no owner comes back
                    // the cell is left empty.
                    var owner = helper.ownerById(ExcelModelAccess.getId(model, "owner_id") ?? 0);
                    return owner == null ? "" : ExcelModelAccess.getText(owner, field.ownerField);
                case ExcelFieldKind.Features:
                    var indicator = ExcelModelAccess.getId(model, "id") ?? 0;
                    // A missing or zero id gives an empty cell without calling the feature lookup.
                    if (indicator == 0) return "";
                    // Customer rows take their features from customer_communiction_features by
                    // customer_communiction_id, while all other targets use estate_features by
                    // estate_id.
                    return target == ExcelTarget.customer
                        ? helper.featureNames("customer_communiction_features", "customer_communiction_id", indicator)
                        : helper.featureNames("estate_features", "estate_id", indicator);
                case ExcelFieldKind.DirectionType:
                    return ExcelTypeLabels.directionLabel(ExcelModelAccess.getText(model, "estate_direction_type"));
                case ExcelFieldKind.RequestType:
                    return ExcelTypeLabels.requestLabel(ExcelModelAccess.getText(model, "request_type"));
                case ExcelFieldKind.RequestType2:
                    return ExcelTypeLabels.requestType2Label(ExcelModelAccess.getText(model, "request_type2"));
                default:
                    // Text and any kind not handled above are read as plain text from
                    // propertyName, which is property or, when that is empty, key.
                    return ExcelModelAccess.getText(model, field.propertyName);
            }
        }
    }
}
