/*
 * Carries a hardware unit's driver, model, product, firmware and MAC strings; unlike the setters
 * in DeviceModel, these do not trim input.
 */
namespace TaltaVo.Models
{
    public class HardwareSettingsModel
    {
        public string DriverName { get; set; }
        public string DetectedModelName { get; set; }
        public string ProductId { get; set; }
        public string FirmwareVersion { get; set; }
        public string MacAddress { get; set; }
    }
}
