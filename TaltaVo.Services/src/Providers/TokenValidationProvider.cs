using Dapper;
using System;

namespace TaltaVo.Services.Providers
{
    /// <summary>
    /// A token is valid while the common database holds it unexpired.
    /// </summary>
    public class TokenValidationProvider
    {
        public static bool IsTokenValid(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return false;
            }

            using (var con = SqlConnectionProvider.GetCommonConnection())
            {
                return con.ExecuteScalar<int>("SELECT COUNT(*) FROM tokens WHERE token = @token AND expires_utc > @now", new { token, now = DateTime.UtcNow }) > 0;
            }
        }
    }
}
