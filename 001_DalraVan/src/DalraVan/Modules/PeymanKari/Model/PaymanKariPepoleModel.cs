/*
 * Maps a person row in peyman_kari_pepole that belongs to a project and a floor. The floor
 * relation is read through peyman_kari_floor_id, and setting it writes the floor's id back into
 * that field. An optional start date is formatted as a date only for display.
 */
using DalraVan.Modules.Core.Database;
using FluentMigrator;
using HandyControl.Tools.Extension;
using System;

namespace DalraVan.Modules.PeymanKari.Model
{
    public class PaymanKariPepoleModel: BaseModel
    {
        [SqlKata.Ignore]
        public int id { get; set; }
        public string name { get; set; }
        public int peyman_kari_id { get; set; }
        public string national_code { get; set; }
        public string mobile { get; set; }
        public string mobile_2 { get; set; }
        /// <summary>
        /// Nullable, so a person can be stored without a start date.
        /// </summary>
        public DateTime? date_start { get; set; }
        public string dic { get; set; }
        public int peyman_kari_floor_id { get; set; }


        [SqlKata.Ignore]
        public PaymanKariFloorModel floor
        {
            get => getRelationDefualt<PaymanKariFloorModel>("floor", peyman_kari_floor_id);
            set => setPropertyId("floor", value, id => peyman_kari_floor_id = id);
        }


        public PaymanKariPepoleModel()
        {
            table = "peyman_kari_pepole";
        }

        [SqlKata.Ignore]
        public string date_start_format
        {
            get
            {
                // A missing date gives an empty string; otherwise only the date part is converted
                // and the time is dropped.
                return date_start == null ? "": Core.Carbon.convertToPersionOnlyDate(date_start.Value);
            }
        }
    }
}
