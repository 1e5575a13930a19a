/*
 * Builds a printable view of a single estate from the model passed in. The estate becomes the data
 * context, and two header texts are read from settings. Features and transfer options are stored
 * as enum item ids, so each one is matched to its display name in the enum group loaded for that
 * key. A price list is then filled according to the estate's direction type.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using System.Linq;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Estate.Views.Estate.UserControls
{
    /// <summary>
    /// A display row with a label and an optional value. The features and transfer lists set only
    /// the name. The price list sets both.
    /// </summary>
    public class CheckBoxItem
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public partial class PrintEstateSingle : UserControl
    {
        public PrintEstateSingle(EstateModel estate)
        {
            InitializeComponent();
            this.DataContext = estate;
            estate_name.Text = SettingModel.get("EmailTemplate_estate_name");
            estate_phone.Text = SettingModel.get("EmailTemplate_union_phone_number");

            // The whole enum group is loaded once, and each selected item is matched against it in
            // memory. An id with no match gives a row with a null name instead of an error.
            var enum_0 = new EstateEnumGroupModel().findByKey("estate_features").items();

            foreach (var item in estate.features())
            {
                input_features.Items.Add(new CheckBoxItem()
                {
                    name = enum_0.Where(a => a.id == item.item_id).Select(a => a.name).FirstOrDefault(),
                });
            }
            var enum_1 = new EstateEnumGroupModel().findByKey("mortgagerent_rent_transfer").items();

            foreach (var item in estate.mortgagerentRentTransferModel())
            {
                input_mortgagerent_rent_transfer.Items.Add(new CheckBoxItem()
                {
                    name = enum_1.Where(a => a.id == item.item_id).Select(a => a.name).FirstOrDefault(),
                });
            }



            // The type is compared to exact strings. Any other type adds no price rows, and the
            // list stays empty.
            if (estate.estate_direction_type == "sale")
            {
                // The N0 format rounds to a whole number and adds group separators from the
                // current culture, so 2500000.4 prints as 2,500,000 under a comma culture.
                input_prices.Items.Add(new CheckBoxItem()
                {
                    name = "قیمت متری:",
                    value = estate.sale_price_per_meter_based_on_amount.ToString("N0"),
                });
                input_prices.Items.Add(new CheckBoxItem()
                {
                    name = "قیمت کل:",
                    value = estate.sale_selling_price.ToString("N0"),
                });
            }
            if (estate.estate_direction_type == "mortgage_rent")
            {
                input_prices.Items.Add(new CheckBoxItem()
                {
                    name = "رهن:",
                    value = estate.mortgagerent_mortgage_amount.ToString("N0"),
                });
                input_prices.Items.Add(new CheckBoxItem()
                {
                    name = "اجاره:",
                    value = estate.mortgagerent_rent_amount.ToString("N0"),
                });
            }
        }
    }
}
