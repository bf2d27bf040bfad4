/*
 * Lets the user pick a database connection in a dialog and then reads sys.Tables through it, with
 * the dialog's configuration loaded before it is shown and saved afterwards.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Microsoft.Data.ConnectionUI;

namespace Sample;

public class Sample
{
    [STAThread]
    static void ShowDialog(object o)
    {
        var dialog = new DataConnectionDialog();
        var configuration = new DataConnectionConfiguration(null);

        configuration.LoadConfiguration(dialog);

        if (DataConnectionDialog.Show(dialog) == DialogResult.OK)
        {
            using var connection = new SqlConnection(dialog.ConnectionString);
            connection.Open();
            var reader = new SqlCommand("SELECT * FROM sys.Tables", connection).ExecuteReader();
            try
            {
                while (reader.Read())
                {
                    // Inside this loop HasRows is always true, so the output is one True line per
                    // table.
                    Console.WriteLine(reader.HasRows);
                }
            }
            finally
            {
                reader?.Dispose();
            }
        }

        // Runs whatever the dialog result, but an exception from opening or querying skips it.
        configuration.SaveConfiguration(dialog);
    }
}
