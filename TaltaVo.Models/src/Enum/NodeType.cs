namespace TaltaVo.Models.Enum
{
    /// <summary>
    /// Kind of node: plain hardware or one of the device models.
    /// </summary>
    public enum NodeType
    {
        Hardware,
        HB120,
        BHD120,
        BHD200,
        S3000,
        D2000,
        DSA4000
    }
}
