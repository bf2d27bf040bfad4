/*
 * Gathers a verification run's counters, text, pages and documents in memory and writes them as
 * one indented JSON file. Callers set the properties and call AddPage and AddDocument, then call
 * SaveSnapshot, which stamps a finish time if none is set and serializes everything.
 */
using Verification.Pages;
using Verification.Documents;

namespace Verification.Traces;

internal sealed class VerificationTrace {
  /// <summary>
  /// Built once in the static constructor and shared by every instance, so each snapshot is
  /// indented the same way.
  /// </summary>
  private static readonly System.Text.Json.JsonSerializerOptions SerializerOptions;
  private System.DateTimeOffset startedAt;
  private System.DateTimeOffset lastDumpedAt;
  private string title;
  private int passedCount;
  private int failedCount;
  private bool passed;
  private string description;
  private readonly System.Collections.Generic.List<PageRecord> pages;
  private readonly System.Collections.Generic.List<DocumentRecord> documents;

  public System.DateTimeOffset StartedAt { get { return startedAt; } set { startedAt = value; } }

  public System.DateTimeOffset LastDumpedAt { get { return lastDumpedAt; } set { lastDumpedAt = value; } }

  public string Title { get { return title; } set { title = value; } }

  public int PassedCount { get { return passedCount; } set { passedCount = value; } }

  public int FailedCount { get { return failedCount; } set { failedCount = value; } }

  public bool Passed { get { return passed; } set { passed = value; } }

  public string Description { get { return description; } set { description = value; } }

  /// <summary>
  /// Returns the live list, so items a caller adds or removes here show up in the next snapshot.
  /// </summary>
  public System.Collections.Generic.List<PageRecord> GetPages() { return pages; }

  public System.Collections.Generic.List<DocumentRecord> Documents { get { return documents; } }

  /// <summary>
  /// Null names become empty strings; size and page number are stored as given, with no range or
  /// duplicate checks.
  /// </summary>
  public void AddPage(string name, long size, int pageNumber) {
    System.Collections.Generic.List<PageRecord> pageList = GetPages();
    PageRecord page = new PageRecord();
    page.Name = name ?? string.Empty;
    page.Size = size;
    page.PageNumber = pageNumber;
    pageList.Add(page);
  }

  public void AddDocument(string documentName, string relativePath, bool verified, int pageCount, long size) {
    System.Collections.Generic.List<DocumentRecord> documentList = Documents;
    DocumentRecord document = new DocumentRecord();
    document.DocumentName = documentName ?? string.Empty;
    document.RelativePath = relativePath ?? string.Empty;
    document.Verified = verified;
    document.PageCount = pageCount;
    document.Size = size;
    documentList.Add(document);
  }

  public string SaveSnapshot() {
    string folder = System.IO.Path.Combine(Kernel.Helpers.Paths.DefaultLogFolderPath, "Verify");
    System.IO.Directory.CreateDirectory(folder);
    // Only the first snapshot stamps the finish time; later calls reuse it, so the duration stays
    // fixed unless a caller resets LastDumpedAt.
    LastDumpedAt = LastDumpedAt == default ? System.DateTimeOffset.UtcNow : LastDumpedAt;
    // The name comes from the start time to the second, so repeated snapshots of one trace
    // overwrite the same file.
    string fileName = "verify-trace-" + StartedAt.UtcDateTime.ToString("yyyyMMdd-HHmmss") + ".json";
    string path = System.IO.Path.Combine(folder, fileName);
    // Output keys differ from property names: Title is written as GlobalFingerprint, Description
    // as CachePath, PassedCount as ValidatedDocumentCount, FailedCount as SkippedDocumentCount and
    // Passed as WasCanceled. SlowestDocuments keeps at most 15 by descending Size, with ties in
    // insertion order, and the duration is truncated, so 1.9 ms is written as 1.
    string json = System.Text.Json.JsonSerializer.Serialize(
        new {
          StartedAtUtc = StartedAt,
          FinishedAtUtc = LastDumpedAt,
          DurationMilliseconds =
              (long)(LastDumpedAt -
                     StartedAt).TotalMilliseconds,
          GlobalFingerprint = Title,
          CachePath = Description, ValidatedDocumentCount = PassedCount,
          SkippedDocumentCount = FailedCount, WasCanceled = Passed,
          Phases = GetPages(),
          SlowestDocuments =
              System.Linq.Enumerable.ToList(
                  System.Linq.Enumerable.Take(
                      System.Linq.Enumerable.OrderByDescending(
                          Documents, static item =>
                                         item.Size),
                      15)),
          Documents
        },
        SerializerOptions);
    System.IO.File.WriteAllText(path, json, System.Text.Encoding.UTF8);
    return path;
  }

  public VerificationTrace() {
    startedAt = System.DateTimeOffset.UtcNow;
    title = string.Empty;
    description = string.Empty;
    pages = new System.Collections.Generic.List<PageRecord>();
    documents = new System.Collections.Generic.List<DocumentRecord>();
  }

  static VerificationTrace() {
    SerializerOptions = new System.Text.Json.JsonSerializerOptions { WriteIndented = true };
  }
}
