/// <summary>
/// Something sold, as analytics and the shop see it.
/// </summary>
public interface IProduct
{
    string GetAnalyticsName();
    float GetPrice();
    string GetActionUrl();
}

/// <summary>
/// A catalogue entry whose asset is loaded from an asset bundle.
/// </summary>
public interface IAssetBundleEntry
{
    string AssetBundleUrl { get; }
    int AssetBundleVersion { get; }
    string AssetBundleId { get; }
}

/// <summary>
/// Which field of a SpecValue a SpecKey's values use.
/// </summary>
public enum SpecKeyType
{
    String,
    Color,
}
