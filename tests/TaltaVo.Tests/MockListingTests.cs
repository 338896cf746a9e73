/*
 * Runs HardwareManager and DeviceGroupManager in a second application domain whose configuration
 * turns mock data on. It checks that the listings come back filled and still demand a valid token.
 * The test copies the current configuration file with the UseMock switch flipped, creates the
 * domain on that copy, and calls into it through a MarshalByRefObject proxy. Results are flattened
 * to string arrays before they come back.
 */
using System;
using System.IO;
using System.Linq;
using TaltaVo.Models.Enum;
using TaltaVo.Models.Request;
using TaltaVo.Services.Managers;
using Xunit;

namespace TaltaVo.Tests
{
    public class MockListingTests
    {
        /// <summary>
        /// Runs the listings in an application domain whose App.config says UseMock = "true".
        /// </summary>
        public class MockRunner : MarshalByRefObject
        {
            /// <summary>
            /// Returns the status, the device count and whether every device's ServerId names a
            /// listed server, followed by all server names.
            /// </summary>
            public string[] ListHardware(string token)
            {
                var response = HardwareManager.GetHardware(new HardwareListingRequest { Token = token });
                var linked = response.DeviceModels.All(item => response.ServerModels.Any(server => server.Id == item.ServerId));
                return new[] { response.Status.ToString(), response.DeviceModels.Count.ToString(), linked.ToString() }
                    .Concat(response.ServerModels.Select(item => item.Name)).ToArray();
            }

            /// <summary>
            /// Returns the status followed by all group names.
            /// </summary>
            public string[] ListGroups(string token)
            {
                var response = DeviceGroupManager.GetDeviceGroups(new DeviceGroupsRequest { Token = token });
                return new[] { response.Status.ToString() }.Concat(response.DeviceGroupModels.Select(item => item.Name)).ToArray();
            }
        }

        [Fact]
        public void Listings_WithUseMockAnswerWithGeneratedData()
        {
            var token = TestDb.StoreToken();
            var configFile = Path.Combine(Path.GetTempPath(), "TaltaVo.Tests.mock.config");
            // This is a plain text replacement, so the copy turns mock mode on only if the
            // original holds the attribute text exactly as written here.
            File.WriteAllText(configFile, File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile).Replace("\"UseMock\" value=\"false\"", "\"UseMock\" value=\"true\""));
            // The new domain shares this domain's base directory, so it loads the same assemblies;
            // only its configuration file differs.
            var domain = AppDomain.CreateDomain("mock", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = configFile });
            try
            {
                // Creates the runner inside the mock domain and hands back a proxy, so each call
                // below runs there.
                var runner = (MockRunner)domain.CreateInstanceAndUnwrap(typeof(MockRunner).Assembly.FullName, typeof(MockRunner).FullName);

                var answer = runner.ListHardware(token);

                Assert.Equal(StatusCode.Success.ToString(), answer[0]);
                Assert.True(int.Parse(answer[1]) > 0);
                Assert.Equal(bool.TrueString, answer[2]);
                // Entries after the first three are server names, each expected to start with
                // "Server #".
                Assert.All(answer.Skip(3), name => Assert.StartsWith("Server #", name));
                // Mock mode still checks the token, and the exception comes back across the domain
                // boundary.
                Assert.Throws<AccessViolationException>(() => runner.ListHardware("unknown"));

                var groups = runner.ListGroups(token);
                Assert.Equal(StatusCode.Success.ToString(), groups[0]);
                Assert.Contains("Group-1", groups);
                // Group names are either Group-N or ChildGroup-N.
                Assert.All(groups.Skip(1), name => Assert.Matches("^(Child)?Group-[0-9]+$", name));
            }
            finally
            {
                // Unloading in finally removes the mock domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
