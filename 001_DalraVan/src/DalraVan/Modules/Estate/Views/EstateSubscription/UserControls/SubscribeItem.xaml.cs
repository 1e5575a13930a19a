/*
 * Shows one bound DivarModel listing and lets the user open its link or copy it into a new local
 * estate record. Adding first looks for an estate whose code is the listing token, then loads the
 * enum groups and items into the shared fields so that getEnumItemId can resolve, or create,
 * lookup ids while the listing fields are mapped. City, zone and a shared owner record are found
 * or inserted, then the estate is inserted. On request, the listing's gallery images are
 * downloaded, stored as PNG files and recorded against the new estate.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Zone.Model;
using HandyControl.Controls;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace DalraVan.Modules.Estate.Views.EstateSubscription.UserControls;

/// <summary>
/// Interaction logic for SubscribeItem.xaml
/// </summary>
public partial class SubscribeItem : UserControl
{
    /// <summary>
    /// Cached enum groups and items; getEnumItemId reads them, and btn_item_add_click reloads both
    /// from the database before any mapping call.
    /// </summary>
    protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
    protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();
    /// <summary>
    /// Only serves as the starting point for querying the enum group table.
    /// </summary>
    protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();

    public SubscribeItem()
    {
        InitializeComponent();
        Loaded += SubscribeItem_Loaded;
    }

    private void SubscribeItem_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void btn_item_view_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        // The button's DataContext is expected to be the listing model bound to this item.
        var item = btn.DataContext as DivarModel;
        CoreHelper.openLink(item.url());
    }
    /// <summary>
    /// Maps the listing's type2 text to an enum item id in the "type_estate" group, creating the
    /// item if it is missing. For example, "temporary-villa" shares the branch with "villa", and
    /// any unlisted value falls through to the final default name. The enum caches must already be
    /// loaded, so it is only called after the reload in btn_item_add_click.
    /// </summary>
    public int getEstateType(DivarModel item)
    {
        switch (item.type2)
        {
            case "apartment":
            case "temporary-suite-apartment":
                return getEnumItemId("type_estate", "آپارتمان");
            case "villa":
            case "temporary-villa":
                return getEnumItemId("type_estate", "ویلایی");
            case "office":
                return getEnumItemId("type_estate", "اداری");
            case "store":
                return getEnumItemId("type_estate", "تجاری");
            case "old-house":
                return getEnumItemId("type_estate", "تجاری");
        }
        return getEnumItemId("type_estate", "نامشخص");

    }
    private void btn_item_add_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var divar = btn.DataContext as DivarModel;

        EstateModel newEstate = new EstateModel();

        // The listing token is stored as the estate code, so adding the same listing again finds
        // this row and only offers to open it instead of inserting a duplicate.
        EstateModel find = newEstate.Query().Where("code", divar.token).FirstOrDefault<EstateModel>();
        if (find != null)
        {
            var q = HandyControl.Controls.MessageBox.Show("این ملک قبلاً ثبت شده است. آیا می‌خواهید آن را مشاهده کنید؟", "مشاهده ملک", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (q == MessageBoxResult.Yes)
            {
                Router.Navigate(new EstateForm(find));
            }
            return;
        }

        // Loaded here, before getEstateType and every other getEnumItemId call below, since those
        // look groups and items up in these fields.
        estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();

        estateEnumItems = new EstateEnumItemModel().Query().Get<EstateEnumItemModel>();

        newEstate.estate_direction_type = divar.type_final;
        newEstate.estate_type_estate_id = getEstateType(divar);
        if (divar.parking == true)
        {
            newEstate.estate_has_parking = true;
            newEstate.estate_parking_value = 1;
        }
        if (divar.asansor == true)
        {
            newEstate.estate_has_elevator = true;
        }
        newEstate.estate_total_area_type_id = getEnumItemId("total_area_type", "متر");

        // The exact deposit wins over the range maximum; for example, vadie null and vadie_max
        // 500000000 gives a mortgage amount of 500000000.
        if (divar.vadie != null)
            newEstate.mortgagerent_mortgage_amount = (long)divar.vadie;
        else if (divar.vadie_max != null)
            newEstate.mortgagerent_mortgage_amount = (long)divar.vadie_max;

        if (divar.monthly_rent != null)
            newEstate.mortgagerent_rent_amount = (long)divar.monthly_rent;
        else if (divar.monthly_rent_max != null)
            newEstate.mortgagerent_rent_amount = (long)divar.monthly_rent_max;

        if (divar.moterazh_zamin != null)
            newEstate.estate_estate_area = (int)divar.moterazh_zamin;
        // Runs after the land-area step, so when both are present the building area overwrites
        // estate_estate_area; for example, land 200 and building 120 leaves both area fields at
        // 120.
        if (divar.moterazh != null)
        {
            newEstate.estate_commercial_area = (int)divar.moterazh;
            newEstate.estate_estate_area = (int)divar.moterazh;
        }

        if (divar.tabagheh != null)
            newEstate.estate_floor = (int)divar.tabagheh;

        if (divar.otagh != null)
            newEstate.estate_number_sleeps = (int)divar.otagh;

        if (divar.year != null)
            newEstate.estate_age = (int)divar.year;

        if (divar.ghimet_npar_moter != null)
        {
            newEstate.sale_price_per_meter_based_on_id = getEnumItemId("selling_price_per_meter_based_on", "متر");
            newEstate.sale_price_per_meter_based_on_amount = (long)divar.ghimet_npar_moter;
        }
        if (divar.year != null)
            newEstate.estate_age = (int)divar.year;

        if (divar.vadie != null)
            newEstate.mortgagerent_mortgage_amount = (long)divar.vadie;

        if (divar.ghimet_kel != null)
            newEstate.sale_selling_price = (long)divar.ghimet_kel;

        if (divar.jens_kof != null)
            newEstate.estate_floor_covering_id = getEnumItemId("floor_covering", divar.jens_kof);

        if (divar.johat_sakhtaman != null)
            newEstate.estate_direction_id = getEnumItemId("direction", divar.johat_sakhtaman);

        if (divar.balekan == true)
        {
            newEstate.estate_has_balcony = true;
        }
        if (divar.anbari == true)
        {
            newEstate.estate_has_store = true;
        }

        ZoneModel city = null, zone = null;

        if (divar.state_id != null)
        {
            newEstate.estate_state_id = (int?)divar.state_id;
        }
        if (divar.city_id != null)
        {
            // The city is matched on either its own id or wp_term_id. If there is no match, it is
            // inserted under the listing's state id with the listing's label and term id.
            city = new ZoneModel().Query().Where("id", (int)((Int64)divar.city_id)).OrWhere("wp_term_id", (int)((Int64)divar.city_id)).FirstOrDefault<ZoneModel>();
            if (city == null)
            {
                city = new ZoneModel().InsertGet<ZoneModel>(new { parent_id = divar.state_id, name = divar.city_label, wp_term_id = divar.city_id });
            }
            newEstate.estate_city_id = city.id;
        }

        if (divar.zone_id != null)
        {

            zone = new ZoneModel().Query().Where("id", (int)((Int64)divar.zone_id)).FirstOrDefault<ZoneModel>();
            // Zones are matched on id only, and a new zone is inserted only when a city was
            // resolved and the zone id is non-zero, so it gets the city as parent.
            if (zone == null && city != null && (int)((Int64)divar.zone_id) != 0)
            {
                zone = new ZoneModel().InsertGet<ZoneModel>(new { parent_id = city.id, name = divar.zone_label, wp_term_id = divar.zone_id });
            }
            if (zone != null)
                newEstate.estate_zone_id = zone.id;
        }

        // Every imported estate points to one owner row found by this fixed name, created once
        // with the logged-in user's id.
        var owner = new EstateOwnerModel().Query().Where("name", "مشتری دیوار").FirstOrDefault();
        if (owner == null)
        {
            owner = new EstateOwnerModel().InsertGet<EstateOwnerModel>(new { user_id = global::Modules.Login.Auth.userId, name = "مشتری دیوار" });
        }
        newEstate.owner_id = (int)owner.id;

        newEstate.code = divar.token;

        // InsertGet returns the stored row, and its id names the image folder in onSaveFiles.
        var insert = new EstateModel().InsertGet<EstateModel>(newEstate);
        var q1 = HandyControl.Controls.MessageBox.Show("آیا می‌خواهید عکس های این ملک را ذخیره کنید؟", "ذخیره عکس های این ملک", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (q1 == MessageBoxResult.Yes)
        {
            // onSaveFiles is not awaited, so the next prompt can appear while images are still
            // downloading.
            onSaveFiles(insert, divar);
        }

        var q2 = HandyControl.Controls.MessageBox.Show("آیا می‌خواهید ملک اضافه‌شده را مشاهده کنید؟", "مشاهده ملک", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (q2 == MessageBoxResult.Yes)
        {
            Router.Navigate(new EstateForm(insert));
        }


    }
    /// <summary>
    /// Saves each gallery image under a folder named after the estate id and adds a file record for
    /// each image that is written. Each image runs in its own try block, so a failed download or
    /// write is logged and the loop moves on to the next image.
    /// </summary>
    protected async void onSaveFiles(EstateModel estateModel, DivarModel divar)
    {
        foreach (var file in divar.gallery_items)
        {
            try
            {
                // For example, estate id 42 and URL ending ".../photo.jpg" give the path
                // assets\estate\42\photo.jpg, name photo.jpg and type jpg.
                var basePath = "assets\\estate\\" + estateModel.id.ToString();

                EstateFileModel fileModel = new EstateFileModel();
                fileModel.name = file.url.Split('/').Last();
                fileModel.type = fileModel.name.Split('.').Last();
                fileModel.path = basePath + "\\" + fileModel.name;
                fileModel.estate_id = estateModel.id;

                // The callback is shared on FileSystemNetwork and replaced on each iteration, so
                // progress updates write the speed text into the current image's record.
                FileSystemNetwork.callbackProcess = (p, processed) =>
                {
                    fileModel.server = p.TransferSpeedToString();
                };

                BitmapImage bitmap = await ImageCacheManager.GetOrDownloadImageAsync(file.url);
                // The image is re-encoded as PNG whatever its source format, while the stored name
                // and type keep the URL's extension.
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                byte[] bytes;
                using (MemoryStream ms = new MemoryStream())
                {
                    encoder.Save(ms);
                    bytes = ms.ToArray();
                }
                bool stat = FileSystem.putContentsByte(fileModel.path, bytes);
                // The database record is saved only when the file write reports success.
                if (stat)
                {
                    fileModel.save<EstateFileModel>();
                }

            }
            catch (Exception e)
            {
                // Logging here lets the remaining gallery items still be processed.
                BugReport.LogError(e);
            }

        }
    }
    /// <summary>
    /// Finds the group by key in the cached groups, then the item by group id and exact name. If
    /// the item is missing, it is inserted into the database and its new id is returned.
    /// </summary>
    protected int getEnumItemId(string key, string name)
    {
        var group = estateEnumGroups.FirstOrDefault(i => i.key == key);
        var item = estateEnumItems.Where(i => i.group_id == group.id && i.name == name).FirstOrDefault();
        if (item != null)
            return item.id;
        // A name not yet in the group, such as a new floor-covering label from the listing,
        // becomes a new enum item here.
        var insert = new EstateEnumItemModel().InsertGet<EstateEnumItemModel>(new { group_id = group.id, name = name });
        estateEnumItems.Append(insert);
        return insert.id;
    }
    public int getZoneId(string name)
    {

        return 0;
    }
}
