/*
 * Maps one form field of a rent in estate_rent_vars: a key, its label, a type string and the
 * entered value. The is* flags compare type against fixed strings so a view can choose an editor,
 * and width sizes the field from the type and the label length. getKey wraps the key in the
 * keyBefore and keyAfter markers.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Estate.Model.Rent
{
    public class RentVarModel : BaseModel
    {
        #region property 

        [SqlKata.Ignore]
        public int id { get; set; }

        [SqlKata.Ignore]
        public string id_json { get; set; }

        public int rent_id { get; set; }

        /// <summary>
        /// These four start as empty strings so the label length check in width and the
        /// concatenation in getKey begin from non-null values.
        /// </summary>
        public string key { get; set; } = "";

        public string label { get; set; } = "";

        public string type { get; set; } = "";

        public string value { get; set; } = "";

        // Read Only
        [SqlKata.Ignore]
        public bool isText
        {
            get { return type == "text"; }
        }
        // Read Only
        [SqlKata.Ignore]
        public bool isDate
        {
            // Two type strings, "date" and "dateltr", both count as dates.
            get { return type == "date" || type == "dateltr"; }
        }

        // Read Only
        [SqlKata.Ignore]
        public bool isPrice
        {
            get { return type == "price"; }
        }

        // Read Only
        [SqlKata.Ignore]
        public bool isNumber
        {
            get { return type == "number"; }
        }

        // Read Only
        [SqlKata.Ignore]
        public bool isTextarea
        {
            get { return type == "textarea"; }
        }

        // Read Only
        [SqlKata.Ignore]
        public bool isYesNo
        {
            // The comparison is ordinal and case-sensitive, so "yesno" matches neither YesNo flag.
            get { return type == "YesNo"; }
        }

        [SqlKata.Ignore]
        public bool isYesNo2
        {
            get { return type == "YesNo2"; }
        }

        // Read Only
        [SqlKata.Ignore]
        public int width
        {
            get
            {
                // Textareas and labels of 36 or more characters get the double width 880; e.g. a
                // 40-character label gives 880 and a 20-character text field gives 440.
                if (isTextarea || label.ToString().Length >= 36)
                {
                    return 880;
                }
                else
                {
                    return 440;
                }
            }
        }

        // Read Only
        [SqlKata.Ignore]
        public string gridWidth
        {
            get
            {
                return "Auto, *";
            }
        }

        /// <summary>
        /// The markers are settable per instance, so getKey can produce other wrappings than the
        /// default brackets.
        /// </summary>
        [SqlKata.Ignore]
        public string keyBefore { get; set; } = "[[";

        [SqlKata.Ignore]
        public string keyAfter { get; set; } = "]]";

        #endregion
        // ------------------------------------------------

        public RentVarModel()
        {
            table = "estate_rent_vars";
        }

        /// <summary>
        /// [[key]] دریافت کلید به همراه براکت
        /// </summary>
        /// <returns></returns>
        public string getKey()
        {
            // With the default markers, the key "tenant" gives "[[tenant]]".
            return keyBefore + key + keyAfter;
        }
    }
}
