/*
 * Backfills the vars column of every rent and sale row by gathering its child var rows into a JSON
 * array of key/value objects. Rows whose vars is already non-empty are skipped, so rerunning does
 * not overwrite earlier results. Rows still holding a default created_at get the migration's start
 * time before being saved one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using FluentMigrator;
using SqlKata.Execution;
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;

namespace Modules.Estate.Migrations
{
    [Migration(20260317114301)]
    public class SeedAddVarRentSaleTable : Migration
    {
        public override void Up()
        {
            renderVars();
        }

        public void renderVars()
        {
            DateTime now = Carbon.Now();

            IEnumerable<RentModel> rents = new RentModel().Query().Get<RentModel>();

            foreach (RentModel rent in rents)
            {
                if (!String.IsNullOrEmpty(rent.vars)) continue;

                IEnumerable<RentVarModel> rentVars = new RentVarModel().Query().Where("rent_id", rent.id).Get<RentVarModel>();

                // A rent with no var rows still gets "[]" rather than null, so a later run skips
                // it too.
                List<object> newVar = new List<object>();
                foreach (RentVarModel rv in rentVars)
                {
                    newVar.Add(new
                    {
                        key = rv.key,
                        value = rv.value
                    });
                }

                // The anonymous objects serialize with the property names key and value, so each
                // entry looks like {"key":…,"value":…}, and an empty list becomes [].
                rent.vars = JsonSerializer.Serialize(newVar);

                // Year 1 means created_at still holds DateTime's default value, so it is replaced
                // with the time captured once at the top.
                if (rent.created_at.Year == 1)
                {
                    rent.created_at = now;
                }

                rent.save<RentModel>();

            }



            // Sales repeat the rent steps, reading SaleVarModel rows keyed by sale_id.
            IEnumerable<SaleModel> sales = new SaleModel().Query().Get<SaleModel>();
            foreach (SaleModel sale in sales)
            {
                if (!String.IsNullOrEmpty(sale.vars)) continue;


                IEnumerable<SaleVarModel> saleVars = new SaleVarModel().Query().Where("sale_id", sale.id).Get<SaleVarModel>();

                List<object> newVar = new List<object>();
                foreach (SaleVarModel sv in saleVars)
                {
                    newVar.Add(new
                    {
                        key = sv.key,
                        value = sv.value
                    });
                }

                sale.vars = JsonSerializer.Serialize(newVar);

                if (sale.created_at.Year==1)
                {
                    sale.created_at = now;
                }
                sale.save<SaleModel>();
            }
        }

        public override void Down()
        {
            
        }
    }
}
