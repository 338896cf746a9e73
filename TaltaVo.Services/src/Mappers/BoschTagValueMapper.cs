using System;
using System.Globalization;

namespace TaltaVo.Services.Mappers
{
    /// <summary>
    /// Bosch drivers name stream types by hex tags such as 0xe; this gives their values.
    /// </summary>
    public class BoschTagValueMapper
    {
        public static string GetStreamTypeValueByTag(string tag, string driverName)
        {
            int value;
            if (tag != null && tag.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase)
                && int.TryParse(tag.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            return tag;
        }
    }
}
