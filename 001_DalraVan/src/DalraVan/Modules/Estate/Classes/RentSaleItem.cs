/*
 * Holds the editable fields of a rent or sale form, grouped under labeled sections. Each field's
 * type string drives the is* flags that the template selector reads, while value keeps its text,
 * which date reads and writes through Carbon.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Estate;
using System;
using System.Collections.Generic;

namespace DalraVan.Modules.Estate.Classes
{

    public class RentSaleGroupItem
    {
        public string label { get; set; }
        public string body { get; set; }
        public int order { get; set; } = 99;
        public List<RentSaleVarItem> items { get; set; } = new List<RentSaleVarItem>();
    }
    public class RentSaleVarItem
    {
        public bool isText { get => type == "text";  }
        /// <summary>
        /// Both "date" and "dateltr" use the date template.
        /// </summary>
        public bool isDate { get => type == "date" || type == "dateltr"; }
        public bool isPrice { get => type == "price";  }
        public bool isNumber { get => type == "number";  }
        public bool isTextarea { get => type == "textarea";  }
        public bool isYesNo { get => type == "YesNo";  }
        public bool isYesNo2 { get => type == "YesNo2";  }
        public string key { get; set; } = "";
        public string label { get; set; } = "";
        public string type { get; set; } = "";
        public string value { get; set; } = "";
        /// <summary>
        /// The date editor's side of value, which keeps the date as "yyyy-MM-dd HH:mm:ss" for the
        /// forms, the preview and the print to read with Carbon.Parse; an empty or unreadable
        /// value gives no date.
        /// </summary>
        public DateTime? date
        {
            // A parse result in year 1, the DateTime minimum, is taken as no date.
            get { var d = Carbon.Parse(value); return d.Year == 1 ? null : d; }
            set => this.value = Carbon.convertObjectStr(value);
        }
        public string keyBefore { get; set; } = "[[";
        public string keyAfter { get; set; } = "]]";
        public int id { get; set; }
        public string id_json { get; set; }
        public int sale_id { get; set; }
        public int width {
            get{
                // Textarea fields and labels of 36 or more characters take 860 units; others take
                // 425, so a 40-character label gets 860.
                if(isTextarea || label.Length >= 36) { return 860; }
                return 425;
        }
        }

        public string gridWidth { get {

                return "Auto, *";

        } }



        public string getKey()
        {
            // With the default markers, key "price" becomes "[[price]]".
            return keyBefore + key + keyAfter;
        }

    }
}
