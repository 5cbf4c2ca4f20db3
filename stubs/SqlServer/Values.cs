// Stand-in for SQL Server: how values are kept in SQLite (GUIDs and dates as text, bits as 0/1)
// and the SQL Server functions that the updater's statements and defaults call.
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

static class Values
{
    public static string Text(Guid g) => g.ToString("D").ToUpperInvariant();
    public static string Text(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static Guid ToGuid(object v) => v is byte[] b ? new Guid(b) : Guid.Parse(Convert.ToString(v, CultureInfo.InvariantCulture));

    public static DateTime ToDateTime(object v)
    {
        if (v is long or double) return new DateTime(1900, 1, 1).AddDays(Convert.ToDouble(v, CultureInfo.InvariantCulture));
        return DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    public static bool ToBool(object v)
    {
        if (v is string s) return s.Equals("true", StringComparison.OrdinalIgnoreCase) || s == "1";
        return Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
    }

    public static string ToText(object v) => v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);

    /// <summary>A value as it is stored in a column of the given SQL Server type.</summary>
    public static object Store(SqlType t, object v)
    {
        if (v == null || v is DBNull) return null;
        switch (t.Name)
        {
            case "uniqueidentifier": return Text(ToGuid(v));
            case "bit": return ToBool(v) ? 1L : 0L;
            case "datetime": case "smalldatetime": case "date": return Text(ToDateTime(v));
            default: return v;
        }
    }
}

static class Functions
{
    public static void Register(SqliteConnection conn)
    {
        conn.CreateFunction("getdate", () => Values.Text(DateTime.Now), isDeterministic: false);
        conn.CreateFunction("newid", () => Values.Text(Guid.NewGuid()), isDeterministic: false);
    }
}
