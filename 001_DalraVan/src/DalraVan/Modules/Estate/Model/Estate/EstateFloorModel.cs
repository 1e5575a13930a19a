/*
 * Maps one floor of an estate in estate_floors with its areas, sleeping count, parking and storage
 * flags and a description. Six nullable foreign keys (floor, commercial, water, power, gas, tel)
 * each point at an EstateEnumItemModel. Each key has a companion property that loads its item
 * through getRelation under the property's own name and passes an assigned item to setProperty.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;

namespace DalraVan.Modules.Estate.Model.Estate
{
    public class EstateFloorModel : BaseModel
    {
        #region property 
        [SqlKata.Ignore]
        public int id { get; set; }

        public int estate_id { get; set; }

        public double foundation { get; set; }

        public double size_terrace { get; set; }

        public double number_sleeps { get; set; }

        public bool has_parking { get; set; }

        public bool has_store { get; set; }

        public string description { get; set; }

        /// <summary>
        /// Nullable, so the column can stay empty when no item is chosen; the five ids below follow
        /// the same rule.
        /// </summary>
        public int? floor_id { get; set; }

        [SqlKata.Ignore]
        public EstateEnumItemModel floor { get => getRelation<EstateEnumItemModel>(nameof(floor), floor_id);
            set => setProperty(nameof(floor), value);
        }

        public int? commercial_id { get; set; }

        [SqlKata.Ignore]
        public EstateEnumItemModel commercial
        {
            // Same pattern as floor: only the relation name and the id column change.
            get => getRelation<EstateEnumItemModel>(nameof(commercial), commercial_id);
            set => setProperty(nameof(commercial), value);
        }

        public int? water_id { get; set; }

        [SqlKata.Ignore]
        public EstateEnumItemModel water
        {
            get => getRelation<EstateEnumItemModel>(nameof(water), water_id);
            set => setProperty(nameof(water), value);
        }

        public int? power_id { get; set; }

        [SqlKata.Ignore]
        public EstateEnumItemModel power
        {
            get => getRelation<EstateEnumItemModel>(nameof(power), power_id);
            set => setProperty(nameof(power), value);
        }

        public int? gas_id { get; set; }

        [SqlKata.Ignore]
        public EstateEnumItemModel gas
        {
            get => getRelation<EstateEnumItemModel>(nameof(gas), gas_id);
            set => setProperty(nameof(gas), value);
        }

        public int? tel_id { get; set; }

        [SqlKata.Ignore]
        public EstateEnumItemModel tel
        {
            get => getRelation<EstateEnumItemModel>(nameof(tel), tel_id);
            set => setProperty(nameof(tel), value);
        }
        #endregion

        public EstateFloorModel()
        {
            table = "estate_floors";
        }
    }
}
