namespace TabTale
{
    /// <summary>
    /// Whether a popup darkens what is behind it.
    /// </summary>
    public enum IModalMaskType
    {
        Masked,
        NonMasked
    }
}
