namespace NorreNix {
public enum FeatureValueType {
    /// <summary>
    /// BOOL is zero, the value of any unset field of this type.
    /// </summary>
    BOOL,
    INT,
    STRING,
    // The names InteractableByLicenseFeature uses.
    Bool = BOOL,
    Int = INT,
    String = STRING,
}
}
