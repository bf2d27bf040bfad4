/*
 * Turns an object's properties into table data for WPF display. BindPropertyTable reads an
 * instance through ObjectReflector, fills a two-column DataTable with each property name and its
 * value as a string, and binds the table's default view to an ItemsControl. BuildPropertyGridView
 * builds a GridView headed Property and Value for a given type.
 */
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Controls;

namespace PropertyViewer
{
    internal class ObjectPropertyViewer
    {
        public ObjectPropertyViewer()
        {
        }

        /// <summary>
        /// Failures are absorbed: if pTarget is not an ItemsControl, the cast yields null and the
        /// outer handler catches the resulting exception, so nothing is bound.
        /// </summary>
        public static void BindPropertyTable(object pObjectToInspect, object pTarget )
        {
            try
            {
                // The rows follow ObjectReflector's name list and its order.
                ObjectReflector reflector = new ObjectReflector(pObjectToInspect);

                // Retrieve list of properties
                List<string> lListOfProperties = reflector.GetPropertyNames();

                // Retrieve properties 
                PropertyInfo[] lProperties = pObjectToInspect.GetType().GetProperties();

                // Create Dataset, datatable and columns
                DataSet lDataSet = new DataSet();
                DataTable lDatatable = new DataTable("TagViewer");

                lDatatable.Columns.Add(new DataColumn("Property", typeof(string)));
                // Column 0 holds the property name, and column 1, though headed Type, receives the
                // value string.
                lDatatable.Columns.Add(new DataColumn("Type", typeof(string)));

                // Add properties as rows in the datatable.
                foreach (var lProperty in lListOfProperties)
                {
                    DataRow lRow;
                    lRow = lDatatable.NewRow();

                    lRow[0] = lProperty;

                    // A property whose value cannot be read still gets a row, and its second cell
                    // stays DBNull.
                    try
                    {
                        lRow[1] = reflector.GetPropertyValueAsString(lProperty);
                    }
                    catch (Exception)
                    {
                    }

                    lDatatable.Rows.Add(lRow);
                }

                // Add datatable to the dataset
                lDataSet.Tables.Add(lDatatable);

                // Load dataset as ItemSource.
                (pTarget as ItemsControl).ItemsSource = lDataSet.Tables[0].DefaultView;
            }
            catch (Exception)
            { }
        }

        public static GridView BuildPropertyGridView(Type pType)
        {
            GridView lGridView = new GridView();

            // Only public instance properties are read.
            PropertyInfo[] lPropertyInfos = pType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            GridViewColumn column1 = new GridViewColumn();
            column1.Header = "Property";
            // Both columns get a fixed width of 100 device-independent units.
            column1.Width = 100;
            lGridView.Columns.Add(column1);

            GridViewColumn column2 = new GridViewColumn();
            column2.Header = "Value";
            column2.Width = 100;
            lGridView.Columns.Add(column2);

            for (int i = 0; i < lPropertyInfos.Length; i++)
            {
                PropertyInfo propertyItem = lPropertyInfos[i];

                new GridViewRowPresenter();
            }

            return lGridView;
        }
    }
}
