/// <summary>
/// Holds compile-time constants for the product name and title, its beta status and its supported
/// database engines.
/// </summary>
internal static class ApplicationEx {

    public const bool IsBeta = true;
    public const string ProductName = "DbStudio";
    public const string ProductTitle = "DbStudio (Beta)";
    public const string TargetDatabase = "PostgreSql, SqlServer";

}
