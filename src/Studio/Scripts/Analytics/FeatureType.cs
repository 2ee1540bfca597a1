namespace Studio.Scripts.Analytics
{
    /// <summary>
    /// Premium features the analytics events report on; unlike the license's NorreNix.FeatureType
    /// these are tracked by name only.
    /// </summary>
    public enum FeatureType
    {
        Face,
        VideoReference,
        VirtualProduction,
        CommandApi,
        IpForwardingInternal,
        ExportFps,
        ExportCsvVelocity,
        ExportCsvAngularVelocity,
        ExportCsvAcceleration,
        ExportCsvAngularAcceleration,
        ExportC3dSelected,
    }
}
