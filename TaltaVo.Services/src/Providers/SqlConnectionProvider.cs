using System.Configuration;
using System.Data.Common;

namespace TaltaVo.Services.Providers
{
    /// <summary>
    /// Connections to the common database, made by the provider that the connection string names.
    /// </summary>
    public class SqlConnectionProvider
    {
        public static DbConnection GetCommonConnection()
        {
            var settings = ConfigurationManager.ConnectionStrings["Common"];
            var connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            return connection;
        }
    }
}
