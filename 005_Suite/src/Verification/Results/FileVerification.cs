/*
 * Mutable record of one file check: its absolute and relative paths, checksum, outcome flag, error
 * text and check time.
 */
namespace Verification.Results;

internal sealed class FileVerification {
  private string absolutePath;
  private string relativePath;
  private string checksum;
  private string errorMessage;
  private bool success;
  private System.DateTimeOffset verifiedAt;

  public string AbsolutePath { get { return absolutePath; } set { absolutePath = value; } }

  public string RelativePath { get { return relativePath; } set { relativePath = value; } }

  public string Checksum { get { return checksum; } set { checksum = value; } }

  public string ErrorMessage { get { return errorMessage; } set { errorMessage = value; } }

  public bool Success { get { return success; } set { success = value; } }

  public System.DateTimeOffset VerifiedAt { get { return verifiedAt; } set { verifiedAt = value; } }

  /// <summary>
  /// All four strings start empty rather than null; Success stays false and VerifiedAt holds the
  /// default DateTimeOffset until a caller sets them.
  /// </summary>
  public FileVerification() {
    absolutePath = string.Empty;
    relativePath = string.Empty;
    checksum = string.Empty;
    errorMessage = string.Empty;
  }
}
