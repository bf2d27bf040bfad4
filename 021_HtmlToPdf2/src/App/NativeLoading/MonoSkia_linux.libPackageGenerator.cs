/*
 * Loads a native library from a file kept in a temp folder that is specific to the assembly
 * version and process bitness. NativeLibraryLoader.Create wraps a lazily created TempFileResource
 * and loads it at once, which forces the resource to be created. Creating the resource calls the
 * bytes provider, compares the existing file with those bytes by SHA-256, and rewrites the file
 * only when it is missing or differs. ZipExtensions returns the bytes of one named zip entry.
 */
using App.TempResources;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;

namespace App.NativeLoading
{
	internal sealed class NativeLibraryLoader
	{
		private readonly Lazy<TempFileResource> resource;

		private IntPtr libraryHandle;

		private NativeLibraryLoader(string libraryName, Func<byte[]> bytesProvider)
		{
			// Lazy defers creating the temp file until Resource is first read, which Load does.
			this.resource = new Lazy<TempFileResource>(() => TempFileResource.Create(libraryName, bytesProvider));
		}

		public static NativeLibraryLoader Create(object libraryName, Func<byte[]> bytesProvider)
		{
			NativeLibraryLoader nativeLibraryLoader = new NativeLibraryLoader((string)libraryName, bytesProvider);
			// Load runs before returning, so a loader returned by Create already holds a handle or
			// has thrown.
			nativeLibraryLoader.Load();
			return nativeLibraryLoader;
		}

		private void Unload()
		{
			if (this.libraryHandle != IntPtr.Zero)
			{
				NativeLibrary.Free(this.libraryHandle);
			}
			this.libraryHandle = IntPtr.Zero;
		}

		private void Load()
		{
			// A nonzero handle means the library is already loaded, so a repeated Load call does
			// nothing.
			bool flag = this.libraryHandle != IntPtr.Zero;
			if (!flag)
			{
				this.libraryHandle = NativeLibrary.Load(this.Resource.FilePath);
				if (this.libraryHandle == IntPtr.Zero)
				{
					throw new InvalidOperationException(string.Format("Failed to load {0}", this.Resource.FilePath));
				}
			}
		}

		private TempFileResource Resource
		{
			get
			{
				return this.resource.Value;
			}
		}
	}
}

namespace App.Archives
{
	internal static class ZipExtensions
	{
		public static byte[] ExtractEntry(this object archive, object entryName)
		{
			string fullEntryName = (string)entryName;
			// Single throws if no entry, or more than one entry, has exactly this full name,
			// including its path.
			return (from e in ((ZipArchive)archive).Entries
					where e.FullName == fullEntryName
					select e).Select(new Func<ZipArchiveEntry, byte[]>(ReadEntry)).Single<byte[]>();
		}

		private static byte[] ReadEntry(this object entry)
		{
			byte[] result;
			using (Stream stream = ((ZipArchiveEntry)entry).Open())
			{
				// Length is the entry's uncompressed size, so the buffer holds the whole entry.
				result = stream.ReadBytes(((ZipArchiveEntry)entry).Length);
			}
			return result;
		}

		private static byte[] ReadBytes(this object stream, long length)
		{
			byte[] array = new byte[length];
			int total = 0;
			// Read may return fewer bytes than requested, so it loops. A zero read ends the loop
			// early and leaves the rest of the array zero.
			while (total < (int)length)
			{
				int read = ((Stream)stream).Read(array, total, (int)length - total);
				if (read == 0)
				{
					break;
				}
				total += read;
			}
			return array;
		}
	}
}

namespace App.TempResources
{
	internal sealed class TempFileResource
	{
		private readonly object fileName;

		private readonly Func<byte[]> bytesProvider;

		private TempFileResource(string fileName, Func<byte[]> bytesProvider)
		{
			this.fileName = fileName;
			this.bytesProvider = bytesProvider;
		}

		public static TempFileResource Create(object fileName, Func<byte[]> bytesProvider)
		{
			TempFileResource tempFileResource = new TempFileResource((string)fileName, bytesProvider);
			tempFileResource.EnsureFile();
			return tempFileResource;
		}

		public string FilePath
		{
			get
			{
				return this.BuildFilePath();
			}
		}

		private void EnsureFile()
		{
			byte[] content = this.bytesProvider();
			// The file is written only when it is missing, unreadable or has a different hash. A
			// later run with the same version and bitness finds a matching file and skips the
			// write.
			bool flag = !this.HasContent(content);
			if (flag)
			{
				this.WriteFile(content);
				// WriteFile swallows IOException, so this re-check turns a failed write into an
				// exception.
				if (!this.HasContent(content))
				{
					throw new InvalidOperationException(string.Format("Failed to write {0}", this.FilePath));
				}
			}
		}

		private bool HasContent(byte[] content)
		{
			try
			{
				if (!File.Exists(this.FilePath))
				{
					return false;
				}
				byte[] existing = File.ReadAllBytes(this.FilePath);
				return SHA256.HashData(existing).AsSpan().SequenceEqual(SHA256.HashData(content));
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		private void WriteFile(byte[] content)
		{
			try
			{
				if (!Directory.Exists(DirectoryPath()))
				{
					Directory.CreateDirectory(DirectoryPath());
				}
				// FileMode.Create truncates an existing file before the new bytes are written.
				using (FileStream fileStream = File.Open(this.FilePath, FileMode.Create))
				{
					fileStream.Write(content, 0, content.Length);
				}
			}
			catch (IOException)
			{
			}
		}

		private string BuildFilePath()
		{
			return Path.Combine(DirectoryPath(), (string)this.fileName);
		}

		private static string DirectoryPath()
		{
			return Path.Combine(Path.GetTempPath(), "HtmlToPdf", VersionFolderName());
		}

		private static string VersionFolderName()
		{
			return string.Format("{0}_{1}", Assembly.GetExecutingAssembly().GetName().Version, Environment.Is64BitProcess ? 64 : 32);
		}
	}
}
