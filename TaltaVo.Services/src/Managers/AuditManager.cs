/*
 * Reports the overflows recorded in the common database for a date window by writing one log line
 * per overflow. The caller gets back only a Success or Failure status. A token that fails
 * validation throws AccessViolationException before the try block, so it reaches the caller
 * instead of becoming a Failure status.
 */
using TaltaVo.Models.Request;
using TaltaVo.Models.Response;
using TaltaVo.Services.Providers;
using Dapper;
using log4net;
using System;
using Enum = TaltaVo.Models.Enum;

namespace TaltaVo.Services.Managers
{
    public class AuditManager
    {
        protected static readonly ILog Logger = LogManager.GetLogger("AuditManager");

        /// <summary>
        /// Writes each overflow of the date window to the service log, which is the audit.
        /// </summary>
        public static AuditResponse GetOverflowAudit(AuditRequest request)
        {
            if (!TokenValidationProvider.IsTokenValid(request.Token))
            {
                throw new AccessViolationException("Access denied");
            }

            var response = new AuditResponse();

            try
            {
                Logger.InfoFormat("Overflow audit from {0:yyyy-MM-dd HH:mm:ss} to {1:yyyy-MM-dd HH:mm:ss}", request.StartDate, request.EndDate);

                using (var con = SqlConnectionProvider.GetCommonConnection())
                {
                    // Only overflows lying wholly inside the window match, so one that started
                    // before StartDate or ended after EndDate is left out. The LEFT JOIN keeps
                    // overflows whose device row is gone, with a null name.
                    var entries = con.Query("SELECT o.deviceid, d.name, o.started, o.ended FROM overflows o LEFT JOIN devices d ON d.pkid = o.deviceid WHERE o.started >= @StartDate AND o.ended <= @EndDate ORDER BY o.started", new { request.StartDate, request.EndDate });
                    foreach (var entry in entries)
                    {
                        Logger.InfoFormat("Overflow on device {0} ({1}) from {2:yyyy-MM-dd HH:mm:ss} to {3:yyyy-MM-dd HH:mm:ss}", entry.deviceid, entry.name, entry.started, entry.ended);
                    }
                }

                response.Status = Enum.StatusCode.Success;
            }
            catch (Exception ex)
            {
                // A database or logging error is logged and reported as Failure rather than
                // thrown.
                Logger.Error(ex);
                response.Status = Enum.StatusCode.Failure;
            }

            return response;
        }
    }
}
