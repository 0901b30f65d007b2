/*
 * Finds the snag-list layout for a property, and loads layouts together with their areas and area
 * items. GetPropertySnagListLayout walks from the property's item record to its snag-list property
 * category and from there to the layout; if a link is missing, the returned layout's Response
 * names it. GetSnagListLayoutByID reads the layout row and by default fills its areas and each
 * area's items through helper tables. These helpers share this table's data set or data set code.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    public class SnagListLayoutTable : ZalvoviaTable
    {
        private readonly SnagListPropCategoriesTable _snagListPropCategoriesTable;
        private readonly SnagListAreasTable _snagListAreasTable;
        private readonly SnagListAreaItemsTable _snagListAreaItemsTable;
        private readonly ItemTable _itemTable;

        public SnagListLayoutTable(string dataSetCode) : base(dataSetCode)
        {
            _itemTable = new ItemTable(dataSetCode);
            _snagListPropCategoriesTable = new SnagListPropCategoriesTable(dataSetCode);
            _snagListAreasTable = new SnagListAreasTable(dataSetCode);
            _snagListAreaItemsTable = new SnagListAreaItemsTable(dataSetCode);
        }

        public SnagListLayoutTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _itemTable = new ItemTable(zalvoviaDataSet);
            _snagListPropCategoriesTable = new SnagListPropCategoriesTable(zalvoviaDataSet);
            _snagListAreasTable = new SnagListAreasTable(zalvoviaDataSet);
            _snagListAreaItemsTable = new SnagListAreaItemsTable(zalvoviaDataSet);
        }

        /// <summary>
        /// Turns a failed lookup into null, so GetPropertySnagListLayout needs only a null test for
        /// a missing item.
        /// </summary>
        private Item GetPropertyByCode(string code)
        {
            var item = _itemTable.GetItemByCode(code);

            if(item != null && item.Response.RequestSuccessful == false)
            {
                item = null;
            }

            return item;
        }

        /// <summary>
        /// Works like GetPropertyByCode: a category whose read failed comes back as null.
        /// </summary>
        private SnagListPropertyCategory GetSnagListPropCategoryByID(int id)
        {
            var snagListPropCategory = _snagListPropCategoriesTable.GetSnagListPropCategoryByID(id);

            if (snagListPropCategory != null && snagListPropCategory.Response.RequestSuccessful == false)
            {
                snagListPropCategory = null;
            }

            return snagListPropCategory;
        }

        private SnagListLayout GetInstanceFromRow(DataRow row)
        {
            return new SnagListLayout
            {
                SLLayoutID = TryParseHelper.TryParseInt(row["SLLayoutID"]),
                HeaderText = TryParseHelper.TryParseString(row["HeaderText"]),
                OptionOneTitle = TryParseHelper.TryParseString(row["OptionOneTitle"]),
                OptionTwoTitle = TryParseHelper.TryParseString(row["OptionTwoTitle"])
            };
        }

        /// <summary>
        /// Loads the areas in one query, then each area's items with one query per area, so a
        /// layout with five areas costs six reads.
        /// </summary>
        private void LoadSnagListLayoutAreas(SnagListLayout snagListLayout)
        {
            snagListLayout.SnagListAreas = _snagListAreasTable.GetSnagListAreasByLayoutID(snagListLayout.SLLayoutID);

            if(snagListLayout.SnagListAreas.Count > 0)
            {
                foreach(var area in snagListLayout.SnagListAreas)
                {
                    area.SnagListAreaItems = _snagListAreaItemsTable.GetSnagListAreaItemsByAreaID(area.SLAreaID);
                }
            }
        }

        /// <summary>
        /// If the read fails, it returns an empty layout that carries the failure in Response. With
        /// loadAreas true, the layout holds the areas and items that GenerateNewInspection copies
        /// into lines.
        /// </summary>
        public SnagListLayout GetSnagListLayoutByID(int id, bool loadAreas = true)
        {
            var queryString = "SELECT * FROM SnagListLayouts WHERE SLLayoutID = @id";
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(newParameter);

            var dt = GetRows(queryString, parameters, out ResponseStatus responseStatus);
            var snagListLayout = new SnagListLayout();

            if(responseStatus.RequestSuccessful)
            {
                snagListLayout = GetInstanceFromRow(dt.Rows[0]);

                if(loadAreas)
                {
                    LoadSnagListLayoutAreas(snagListLayout);
                }
            }

            snagListLayout.Response = responseStatus;
            return snagListLayout;
        }

        /// <summary>
        /// Any step can end the chain: an unknown item, an item whose category is 0, a category
        /// that is not found, or a category whose SLLayoutID is 0. Each of these gives an empty
        /// layout with only ResponseError set. Otherwise the result is whatever
        /// GetSnagListLayoutByID returns, areas included.
        /// </summary>
        public SnagListLayout GetPropertySnagListLayout(string propertyCode)
        {
            var snagListLayout = new SnagListLayout();
            var property = GetPropertyByCode(propertyCode);

            if(property != null)
            {
                if(property.SnagListPropertyCategory != 0)
                {
                    var snagListPropertyCategory = GetSnagListPropCategoryByID(property.SnagListPropertyCategory);

                    if(snagListPropertyCategory != null)
                    {
                        if(snagListPropertyCategory.SLLayoutID != 0)
                        {
                            snagListLayout = GetSnagListLayoutByID(snagListPropertyCategory.SLLayoutID);
                        }
                        else
                        {
                            snagListLayout.Response = new ResponseStatus { ResponseError = $"Snag List Property Category with ID '{property.SnagListPropertyCategory.ToString()}' is not linked to a valid Snag List Layout." };
                        }
                    }
                    else
                    {
                        snagListLayout.Response = new ResponseStatus { ResponseError = $"Snag List Property Category with ID '{property.SnagListPropertyCategory.ToString()}' not found." };
                    }
                }
                else
                {
                    snagListLayout.Response = new ResponseStatus { ResponseError = $"Item with code '{propertyCode}' does not belong to a Snag List Property Category." };
                }
            }
            else
            {
                snagListLayout.Response = new ResponseStatus { ResponseError = $"Item with code '{propertyCode}' not found." };
            }

            return snagListLayout;
        }
    }
}
