/*
 * Fills the cascading state, city and sub-type combo boxes of a subscription search form and
 * passes search and reset clicks on to its owning page. A deferred call fetches every zone from
 * the page's API address and keeps them in a static list on EstateSubscriptionIndex. Zones with no
 * parent become the states. Picking a state lists its child zones as cities, and picking a listing
 * type loads a matching sub-type list from the static form model. pageIndex must be set before
 * that call runs and before any button is clicked.
 */
using System.Linq;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.ModelView;
using DalraVan.Modules.Estate.Views.EstateSubscription;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.EstateSubscription.UserControls;

/// <summary>
/// Interaction logic for SubscribeSearchForm.xaml
/// </summary>
public partial class SubscribeSearchForm : UserControl
{
    public EstateSubscriptionIndex pageIndex { set; get; }

    public SubscribeSearchForm()
    {
        InitializeComponent();

        // apiZone reads pageIndex.apiUrl, which cannot be set yet while the constructor runs, so
        // the fetch is deferred instead of run here.
        CoreHelper.timerOneRun(1000, apiZone);
    }

    public void apiZone()
    {
        var _res = Api.get<ApiZone>(this.pageIndex.apiUrl + "/api/zone-all");

        // When the response has no items, the shared zone list and the state box keep their
        // previous contents.
        if(_res.items == null) return;

        EstateSubscriptionIndex.zoneItems = _res.items;

        CoreHelper.ui(() =>
        {
            input_state.ItemsSource = EstateSubscriptionIndex
                        .zoneItems.Where(i => !i.parent_id.HasValue);
        });
    }

    private void state_change(object sender, SelectionChangedEventArgs e)
    {
        var state = this.input_state.SelectedItem as ApiZoneItem;

        if(state == null)
        {
            this.input_city.ItemsSource = null;
            return;
        }

        // parent_id is nullable, so top-level zones never match. For a state with id 5, only zones
        // whose parent_id is 5 are listed.
        this.input_city.ItemsSource = EstateSubscriptionIndex
                                    .zoneItems.Where(i => i.parent_id == state.id);
    }

    private void type_change(object sender, SelectionChangedEventArgs e)
    {
        var _box = sender as HandyControl.Controls.ComboBox;

        ListOption _item = (ListOption)_box.SelectedItem;
        if(_item == null)
        {
            _box.SelectedItem = null;
            this.input_type2.ItemsSource = null;
            return;
        }

        var __form = EstateSubscriptionIndexModel.form;

        switch (_item.id)
        {
            case "sale-residential":
                this.input_type2.ItemsSource = __form.typeSaleResidential;
                break;
            
            case "rent-temporary":
                this.input_type2.ItemsSource = __form.typeRentTemporary;
                break;
                
            case "sale-commercial-property":
                this.input_type2.ItemsSource = __form.typeSaleCommercialProperty;
                break;
                    
            case "rent-residential":
                this.input_type2.ItemsSource = __form.typeRentResidential;
                break;

            case "rent-commercial-property":
                this.input_type2.ItemsSource = __form.typeRentCommercialProperty;
                break;

            case "estate-services":
                this.input_type2.ItemsSource = __form.typeEstateServices;
                break;
                        
            // An unknown id leaves input_type2 showing whatever list it had before.
            default: break;
        }
    }

    private void btn_search(object sender, System.Windows.RoutedEventArgs e)
    {
        pageIndex.btn_search(sender, e);
    }

    private void btn_reset_filters(object sender, System.Windows.RoutedEventArgs e)
    {
        pageIndex.btn_reset_filters(sender, e);
    }
}
