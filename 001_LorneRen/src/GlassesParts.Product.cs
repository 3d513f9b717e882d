public partial class PartsProduct {
    /// <summary>
    /// There are always four slots, and each stays null until assigned.
    /// </summary>
    public GlassesPart[] Parts = new GlassesPart[4];
}
