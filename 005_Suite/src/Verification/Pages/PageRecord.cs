/*
 * Mutable name, size and number of one page, appended by VerificationTrace.AddPage and written out
 * under the Phases key.
 */
namespace Verification.Pages;

internal sealed class PageRecord {
  private string name;
  private long size;
  private int pageNumber;

  public string Name { get { return name; } set { name = value; } }

  public long Size { get { return size; } set { size = value; } }

  public int PageNumber { get { return pageNumber; } set { pageNumber = value; } }

  public PageRecord() {
    name = string.Empty;
  }
}
