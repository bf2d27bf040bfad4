// Stands in for IWshRuntimeLibrary (Windows Script Host Object Model): the shortcut object that
// WshShell.CreateShortcut returns. Save writes a Shell Link file (.lnk, [MS-SHLLINK]): the header,
// the target as LinkInfo (local base path), the description, working folder, arguments and icon as
// Unicode strings, and the target again in an EnvironmentVariableDataBlock.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShortcut : IWshShortcut
    {
        private const uint HasLinkInfo = 0x2;
        private const uint HasName = 0x4;
        private const uint HasWorkingDir = 0x10;
        private const uint HasArguments = 0x20;
        private const uint HasIconLocation = 0x40;
        private const uint IsUnicode = 0x80;
        private const uint HasExpString = 0x200;

        private static readonly Guid LinkClsid = new Guid("00021401-0000-0000-C000-000000000046");

        public WshShortcut(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }

        public string Arguments { get; set; } = "";

        public string Description { get; set; } = "";

        public string IconLocation { get; set; } = "";

        public string TargetPath { get; set; } = "";

        public string WorkingDirectory { get; set; } = "";

        public void Save()
        {
            string iconPath = IconLocation ?? "";
            int iconIndex = 0;
            int comma = iconPath.LastIndexOf(',');
            if (comma >= 0 && int.TryParse(iconPath.Substring(comma + 1).Trim(), out int index))
            {
                iconIndex = index;
                iconPath = iconPath.Substring(0, comma).Trim();
            }

            string target = TargetPath ?? "";
            // No LinkTargetIDList is ever written here; links the shell saves for a file target
            // carry one.
            uint flags = IsUnicode;
            // The environment block is added for every target here; the shell writes it only when
            // the path holds environment variables.
            if (target.Length > 0) flags |= HasLinkInfo | HasExpString;
            if (!string.IsNullOrEmpty(Description)) flags |= HasName;
            if (!string.IsNullOrEmpty(WorkingDirectory)) flags |= HasWorkingDir;
            if (!string.IsNullOrEmpty(Arguments)) flags |= HasArguments;
            if (iconPath.Length > 0) flags |= HasIconLocation;

            FileInfo targetFile = target.Length > 0 ? new FileInfo(target) : null;
            bool targetExists = targetFile != null && targetFile.Exists;

            using (FileStream stream = new FileStream(FullName, FileMode.Create, FileAccess.Write))
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.Unicode))
            {
                // ShellLinkHeader
                writer.Write(0x4C);
                writer.Write(LinkClsid.ToByteArray());
                writer.Write(flags);
                writer.Write(targetExists ? (uint)targetFile.Attributes : 0u);
                writer.Write(targetExists ? targetFile.CreationTimeUtc.ToFileTimeUtc() : 0L);
                writer.Write(targetExists ? targetFile.LastAccessTimeUtc.ToFileTimeUtc() : 0L);
                writer.Write(targetExists ? targetFile.LastWriteTimeUtc.ToFileTimeUtc() : 0L);
                writer.Write(targetExists ? (uint)targetFile.Length : 0u);
                writer.Write(iconIndex);
                writer.Write(1u); // SW_SHOWNORMAL
                writer.Write((ushort)0); // no hot key
                writer.Write((ushort)0);
                writer.Write(0u);
                writer.Write(0u);

                if ((flags & HasLinkInfo) != 0) WriteLinkInfo(writer, target);

                if ((flags & HasName) != 0) WriteString(writer, Description);
                if ((flags & HasWorkingDir) != 0) WriteString(writer, WorkingDirectory);
                if ((flags & HasArguments) != 0) WriteString(writer, Arguments);
                if ((flags & HasIconLocation) != 0) WriteString(writer, iconPath);

                if ((flags & HasExpString) != 0) WriteEnvironmentBlock(writer, target);
                writer.Write(0u); // TerminalBlock
            }
        }

        private static void WriteLinkInfo(BinaryWriter writer, string target)
        {
            byte[] basePath = Ansi(target);
            const int headerSize = 0x1C;
            const int volumeIdSize = 0x11; // the fixed fields and an empty label
            int localBasePathOffset = headerSize + volumeIdSize;
            int commonPathSuffixOffset = localBasePathOffset + basePath.Length + 1;
            int size = commonPathSuffixOffset + 1;

            writer.Write(size);
            writer.Write(headerSize);
            writer.Write(1); // VolumeIDAndLocalBasePath
            writer.Write(headerSize); // VolumeIDOffset
            writer.Write(localBasePathOffset);
            writer.Write(0); // no CommonNetworkRelativeLink
            writer.Write(commonPathSuffixOffset);

            // VolumeID
            writer.Write(volumeIdSize);
            // Fixed here, where the shell writes the drive type, serial number and label of the
            // target's volume.
            writer.Write(3); // DRIVE_FIXED
            writer.Write(0); // serial number
            writer.Write(0x10); // VolumeLabelOffset
            writer.Write((byte)0);

            writer.Write(basePath);
            writer.Write((byte)0);
            writer.Write((byte)0); // empty CommonPathSuffix
        }

        private static void WriteString(BinaryWriter writer, string value)
        {
            writer.Write((ushort)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }

        private static void WriteEnvironmentBlock(BinaryWriter writer, string target)
        {
            writer.Write(0x314);
            writer.Write(0xA0000001);
            writer.Write(Fixed(Ansi(target), 260));
            writer.Write(Fixed(Encoding.Unicode.GetBytes(target), 520));
        }

        /// <summary>
        /// The bytes in a field of the given size, cut to leave room for the terminating zeros.
        /// </summary>
        private static byte[] Fixed(byte[] value, int size)
        {
            byte[] field = new byte[size];
            Array.Copy(value, field, Math.Min(value.Length, size - 2));
            return field;
        }

        private static byte[] Ansi(string value)
        {
            // Latin-1 here; the shell writes these fields in the system's ANSI code page.
            return Encoding.Latin1.GetBytes(value);
        }
    }
}
