// Stand-in for the host program's dnData library.
using System.Data.SqlClient;
using System.IO;

namespace dnData
{
    public static class DsPathDecrypter
    {
        /// <summary>
        /// Reads the connection of the file dspath.dbf in the given folder, or returns null when
        /// there is no such file. This stand-in reads the file as a plain SQL Server connection
        /// string; it decrypts nothing.
        /// </summary>
        public static SqlConnectionStringBuilder GetDataFromdspath(string folder)
        {
            var dsPath = Path.Combine(folder, "dspath.dbf");
            if (!File.Exists(dsPath))
            {
                return null;
            }
            return new SqlConnectionStringBuilder(File.ReadAllText(dsPath).Trim());
        }
    }
}
