/*
 * Test helpers that write and read rows in the common database, each opening its own connection
 * from SqlConnectionProvider and disposing it after a single statement. The Store methods build a
 * chain: StoreServer returns a recorder id for StoreHardware, whose id feeds StoreDevice, so tests
 * call them in that order. Each row gets a fresh Guid key, and names are built from it, so
 * repeated calls don't collide. Test parallelization is turned off for the whole assembly, so
 * tests using this shared database run one at a time.
 */
using Dapper;
using System;
using System.Linq;
using TaltaVo.Services.Providers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaltaVo.Tests
{
    /// <summary>
    /// Rows the tests store in the common database, as sign-in and the installation would.
    /// </summary>
    public static class TestDb
    {
        public static void Execute(string sql, object values = null)
        {
            using (var con = SqlConnectionProvider.GetCommonConnection())
            {
                con.Execute(sql, values);
            }
        }

        public static T Scalar<T>(string sql, object values = null)
        {
            using (var con = SqlConnectionProvider.GetCommonConnection())
            {
                return con.ExecuteScalar<T>(sql, values);
            }
        }

        /// <summary>
        /// ToArray reads every row before the using block disposes the connection, so the caller's
        /// array doesn't need an open connection.
        /// </summary>
        public static T[] Query<T>(string sql, object values = null)
        {
            using (var con = SqlConnectionProvider.GetCommonConnection())
            {
                return con.Query<T>(sql, values).ToArray();
            }
        }

        public static string StoreToken()
        {
            // The "N" format gives 32 hex digits with no hyphens.
            var token = Guid.NewGuid().ToString("N");
            // The expiry is one hour after the current UTC time, so the token stays valid for
            // tests that finish within that hour.
            Execute("INSERT INTO tokens (token, username, expires_utc) VALUES (@token, 'tester', @expires)", new { token, expires = DateTime.UtcNow.AddHours(1) });
            return token;
        }

        public static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        public static string StoreServer(string hostname = null, string port = null, string uri = null)
        {
            var id = NewId();
            Execute("INSERT INTO recorders (pkid, name, webserver_hostname, webserver_port, webserver_uri) VALUES (@id, @name, @hostname, @port, @uri)", new { id, name = "Recorder " + id, hostname, port, uri });
            return id;
        }

        /// <summary>
        /// serverId goes into the recorderid column, tying this row to a recorder stored earlier.
        /// </summary>
        public static string StoreHardware(string serverId, bool enabled = true)
        {
            var id = NewId();
            Execute("INSERT INTO hardware (pkid, recorderid, name, enabled) VALUES (@id, @serverId, @name, @enabled)", new { id, serverId, name = "Hardware " + id, enabled });
            return id;
        }

        /// <summary>
        /// Every device gets the same MAC address, and its uri ends in its own id.
        /// </summary>
        public static string StoreDevice(string hardwareId, bool enabled = true, string inputType = "network", string settings = null, string streams = null, string settingStream = null, string driverName = "Generic driver")
        {
            var id = NewId();
            Execute("INSERT INTO devices (pkid, hardwareid, name, enable, inputtype, uri, macaddress, drivername, devicesettings, devicestreams, settingStream) VALUES (@id, @hardwareId, @name, @enabled, @inputType, @uri, @mac, @driverName, @settings, @streams, @settingStream)",
                new { id, hardwareId, name = "Device " + id, enabled, inputType, uri = "http://camera/" + id, mac = "00-11-22-33-44-55", driverName, settings, streams, settingStream });
            return id;
        }
    }
}
