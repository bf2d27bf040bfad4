/*
 * Holds one document's name, path, verification flag, page count and size as a mutable record.
 * VerificationTrace.AddDocument creates one per document and serializes the list.
 */
namespace Verification.Documents;

internal sealed class DocumentRecord {
  private string documentName;
  private string relativePath;
  private bool verified;
  private int pageCount;
  private long size;

  public string DocumentName {
    get { return documentName; }
    set { documentName = value; }
  }

  public string RelativePath { get { return relativePath; } set { relativePath = value; } }

  public bool Verified { get { return verified; } set { verified = value; } }

  public int PageCount { get { return pageCount; } set { pageCount = value; } }

  public long Size { get { return size; } set { size = value; } }

  /// <summary>
  /// Strings start empty so a fresh record serializes without nulls, while the other fields keep
  /// their zero defaults.
  /// </summary>
  public DocumentRecord() {
    documentName = string.Empty;
    relativePath = string.Empty;
  }
}
