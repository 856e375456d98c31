/*
 * Tests file name helpers, file operations, the delimited and fixed-width readers, and the Excel
 * XML workbook writer and reader. xUnit creates a new FileTests object for each test, so the
 * constructor gives every test its own empty temp folder and Dispose deletes it with all its
 * contents. Write creates a file in that folder and returns its full path. Several tests hold a
 * file open with FileShare.Read while a reader opens it, to check that the readers only need read
 * access.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Klasses.Excel;
using Xunit;

namespace Klasses.Tests
{
    public class FileTests : IDisposable
    {
        private readonly string _folder;

        public FileTests()
        {
            _folder = Path.Combine(Path.GetTempPath(), "klasses-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string Write(string name, string text)
        {
            string fileName = Path.Combine(_folder, name);
            File.WriteAllText(fileName, text);
            return fileName;
        }

        /// <summary>
        /// Both / and \ count as separators, and the last one splits path from name. The last dot
        /// splits base name from extension, so c.tar.gz gives c.tar and .gz. The path keeps its
        /// trailing separator unless false is passed.
        /// </summary>
        [Theory]
        [InlineData("C:\\my.docs\\readme", "C:\\my.docs\\", "C:\\my.docs", "readme", "readme", "")]
        [InlineData("a/b\\c.tar.gz", "a/b\\", "a/b", "c.tar.gz", "c.tar", ".gz")]
        [InlineData("plain.txt", "", "", "plain.txt", "plain", ".txt")]
        [InlineData("dir/", "dir/", "dir", "", "", "")]
        public void FileNameParts(string fileName, string path, string pathNoSlash, string name, string baseName, string extension)
        {
            Assert.Equal(path, FileRoutines.GetFilePath(fileName));
            Assert.Equal(pathNoSlash, FileRoutines.GetFilePath(fileName, false));
            Assert.Equal(name, FileRoutines.GetFileName(fileName));
            Assert.Equal(baseName, FileRoutines.GetFileBaseName(fileName));
            Assert.Equal(extension, FileRoutines.GetFileExtension(fileName));
        }

        /// <summary>
        /// With hasSlash true a missing slash is appended, with false a present one is removed; an
        /// empty value gets no slash.
        /// </summary>
        [Theory]
        [InlineData("a", '/', true, "a/")]
        [InlineData("a/", '/', true, "a/")]
        [InlineData("a/", '/', false, "a")]
        [InlineData("", '/', true, "")]
        public void EnsureTrailingSlashRules(string value, char slash, bool hasSlash, string expected)
        {
            Assert.Equal(expected, FileRoutines.EnsureTrailingSlash(value, slash, hasSlash));
        }

        /// <summary>
        /// Sizes under 1024 print as plain bytes. Larger sizes are divided by 1024 for each unit
        /// and printed with two decimals: 1536 / 1024 = 1.50K, 3221225472 / 1024³ = 3.00G. The
        /// comma is replaced because the decimal separator follows the current culture.
        /// </summary>
        [Theory]
        [InlineData(512, "512")]
        [InlineData(1536, "1.50K")]
        [InlineData(1048576, "1.00M")]
        [InlineData(3221225472, "3.00G")]
        public void FormatFileSizeUnits(long size, string expected)
        {
            Assert.Equal(expected, FileRoutines.FormatFileSize(size).Replace(',', '.'));
        }

        [Fact]
        public void FileOperations()
        {
            string baseName = "klasses-temp-" + Guid.NewGuid().ToString("N");
            // GetTempFileName accepts the extension with or without its dot. Once the base name
            // with .txt exists, it returns the name with (1) before the extension.
            string first = FileRoutines.GetTempFileName(baseName, "txt");
            Assert.EndsWith(baseName + ".txt", first);
            File.WriteAllText(first, "x");
            try
            {
                Assert.EndsWith(baseName + "(1).txt", FileRoutines.GetTempFileName(baseName, ".txt"));
            }
            finally
            {
                File.Delete(first);
            }

            string log = Write("seq.log", "a\nb\nc");
            // Three lines with no final newline count as 3, and an empty file counts as 0.
            Assert.Equal(3, FileRoutines.CountLines(log));
            Assert.Equal(0, FileRoutines.CountLines(Write("empty.log", "")));
            // SequenceFileName puts the separator and a 3-digit number before the extension and
            // takes the first name that does not exist: seq_001.log, then seq_002.log once
            // seq_001.log is written. When the given file does not exist, its own name comes back.
            Assert.EndsWith("seq_001.log", FileRoutines.SequenceFileName(log, "_", 3));
            Write("seq_001.log", "");
            Assert.EndsWith("seq_002.log", FileRoutines.SequenceFileName(log, "_", 3));
            Assert.EndsWith("new.log", FileRoutines.SequenceFileName(Path.Combine(_folder, "new.log"), "_", 3));

            string moved = Path.Combine(_folder, "moved.log");
            // RenameFile and DeleteFile return false instead of throwing: after the first rename
            // the source is gone, empty.log already exists as a target, and the second delete
            // finds nothing.
            Assert.True(FileRoutines.RenameFile(log, moved));
            Assert.False(FileRoutines.RenameFile(log, moved));
            Assert.False(FileRoutines.RenameFile(moved, Path.Combine(_folder, "empty.log")));
            Assert.True(FileRoutines.DeleteFile(moved));
            Assert.False(FileRoutines.DeleteFile(moved));
        }

        [Fact]
        public void ArchiveFileRotatesTheArchives()
        {
            string current = Write("app.log", "new");
            Write("app.1.log", "one");
            Write("app.2.log", "two");
            Write("app.3.log", "three");

            // With 3 archives and separator '.', the old app.3.log is dropped, app.2.log becomes
            // app.3.log, app.1.log becomes app.2.log, and app.log becomes app.1.log, so no app.log
            // is left.
            FileRoutines.ArchiveFile(current, "", 3, ".");

            Assert.False(File.Exists(current));
            Assert.Equal("new", File.ReadAllText(Path.Combine(_folder, "app.1.log")));
            Assert.Equal("one", File.ReadAllText(Path.Combine(_folder, "app.2.log")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(_folder, "app.3.log")));

            string archive = Path.Combine(_folder, "old");
            Directory.CreateDirectory(archive);
            // When a folder is given, the archives go there: app.log becomes old/app-1.log with
            // separator -.
            FileRoutines.ArchiveFile(Write("app.log", "newer"), archive, 2, "-");
            Assert.Equal("newer", File.ReadAllText(Path.Combine(archive, "app-1.log")));
        }

        [Fact]
        public void DelimitedFileReaderReadsLines()
        {
            string fileName = Write("data.tsv", "a\tb\t\n\nc\n");
            // Another reader holds the file and lets it only be read.
            using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (DelimitedFileReader reader = new DelimitedFileReader(fileName, DelimitedFileReader.DefaultDelimiter))
            {
                // Each tab splits, so a trailing tab gives a final empty field. An empty line
                // gives an empty array, and end of file gives null.
                Assert.Equal(new[] { "a", "b", "" }, reader.GetDelimitedLine());
                Assert.Empty(reader.GetDelimitedLine());
                Assert.Equal(new[] { "c" }, reader.GetDelimitedLine());
                Assert.Null(reader.GetDelimitedLine());
            }
            using (MemoryStream stream = new MemoryStream(Encoding.Unicode.GetBytes("x;\"y;z\"")))
            using (DelimitedFileReader reader = new DelimitedFileReader(stream, Encoding.Unicode, ';'))
            {
                // Quotes are not special: the ; inside "y;z" still splits, and the quote marks
                // stay in the fields. The stream constructor takes the encoding used to decode the
                // bytes.
                Assert.Equal(new[] { "x", "\"y", "z\"" }, reader.GetDelimitedLine());
            }
            // The static form splits one string: two delimiters in a row give an empty field, and
            // null gives null.
            Assert.Equal(new[] { "a", "", "b" }, DelimitedFileReader.GetDelimitedLine("a,,b", ','));
            Assert.Null(DelimitedFileReader.GetDelimitedLine(null, ','));
        }

        [Theory]
        [InlineData(false, new[] { 3, 2, 4 }, new[] { "ABC", "DE" })]
        [InlineData(true, new[] { 3, 2, 4 }, new[] { "ABC", "DE", "FG" })]
        [InlineData(true, new[] { 3, 2, 4, 1 }, new[] { "ABC", "DE", "FG", "" })]
        [InlineData(true, new[] { 3 }, new[] { "ABC" })]
        public void FixedFieldReaderSplitsFields(bool force, int[] lengths, string[] expected)
        {
            // ABCDEFG is cut by the lengths in order. Without ForceNumberOfFields, only fields
            // that fit wholly are returned: 3 and 2 fit, 4 does not. With it, a short field keeps
            // what is left (FG) and fields past the end are empty, giving one entry per length in
            // these cases. The line is split directly and then read from the stream, and a second
            // read hits the end and returns null.
            using (FixedFieldReader reader = new FixedFieldReader(new MemoryStream(Encoding.ASCII.GetBytes("ABCDEFG\n"))))
            {
                reader.ForceNumberOfFields = force;
                Assert.Equal(expected, reader.GetFixedFields("ABCDEFG", lengths));
                Assert.Equal(expected, reader.ReadFixedFieldLine(lengths));
                Assert.Null(reader.ReadFixedFieldLine(lengths));
            }
        }

        [Fact]
        public void FixedFieldReaderReadsLinesAndHashes()
        {
            string fileName = Write("fixed.txt", "ABCDEFG\n\nXYZ12\nHIJKL\n");
            int[] lengths = { 3, 2 };
            string[] names = { "code", "num" };
            using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FixedFieldReader reader = new FixedFieldReader(fileName))
            {
                // ReadFixedFieldLineData keeps the raw line with its fields; when names are given,
                // they key the fields in FieldHash.
                FixedFieldLineData line = reader.ReadFixedFieldLineData(lengths);
                Assert.Equal("ABCDEFG", line.Line);
                Assert.Equal(new[] { "ABC", "DE" }, line.GetFieldsArray());
                Assert.True(line.HasFields());

                // An empty line comes back as data with an empty hash, not as null.
                FixedFieldLineData empty = reader.ReadFixedFieldLineData(lengths, names);
                Assert.Equal("", empty.Line);
                Assert.Empty(empty.FieldHash);

                Hashtable hash = reader.ReadFixedFieldLineData(lengths, names).FieldHash;
                Assert.Equal("XYZ", hash["code"]);
                Assert.Equal("12", hash["num"]);

                // HIJKL splits into HIJ and KL. At end of file the hash reader returns null, while
                // the data reader still returns an object that has no fields.
                Assert.Equal("KL", reader.ReadFixedFieldLineHash(lengths, names)["num"]);
                Assert.Null(reader.ReadFixedFieldLineHash(lengths, names));
                Assert.False(reader.ReadFixedFieldLineData(lengths).HasFields());
            }
            // ABCD leaves only 1 of the 2 characters num needs, so num is left out of the hash;
            // null input gives null.
            Hashtable fields = FixedFieldReader.GetFixedFieldsHash("ABCD", lengths, names);
            Assert.Equal("ABC", fields["code"]);
            Assert.False(fields.ContainsKey("num"));
            Assert.Null(FixedFieldReader.GetFixedFieldsHash(null, lengths, names));
        }

        [Fact]
        public void ExcelWorkbookSerializesAndReadsBack()
        {
            ExcelXml excel = new ExcelXml();
            // The bold style is built without an id; the serialized text expects it to be written
            // as s8, after the named s7.
            Style bold = new Style(new Klasses.Excel.Font(12, "#FF0000", true, "Swiss"));
            Style named = new Style("s7", null, Alignment.Right, new Interior("#FFFF00", "Solid"), new NumberFormat("0.00"));
            excel.Workbook.Styles.AddStyle(named);
            excel.Workbook.Styles.DefaultStyle = new Style(Alignment.Left);
            Worksheet sheet = new Worksheet();
            sheet.Name = "People";
            sheet.Table.Columns.Add(new Column(80));
            sheet.Table.Rows.Add(new Row(new Cell("Name", bold), new Cell("Age", bold), new Cell("Member", bold)));
            sheet.Table.Rows.Add(new Row(Cell.FromObject("Ada"), Cell.FromObject(36, named), Cell.FromObject(true)));
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // The third row is built under de-DE, where the decimal separator is a comma. The
            // output must still read 2.5 and give an ISO date, so the written values do not depend
            // on the culture the cells were made in. A decimal gives a Number cell and a long
            // gives a String cell.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            sheet.Table.Rows.Add(new Row(Cell.FromObject(new DateTime(2020, 1, 2)), Cell.FromObject(2.5m), Cell.FromObject(5L), Cell.FromObject("Zoë")));
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            sheet.FreezeTopRow();
            excel.Workbook.Worksheets.Add(sheet);

            // With no argument, Serialize writes one line that starts with the XML declaration and
            // the Excel processing instruction. The indented form differs from it only in line
            // breaks and double spaces.
            string text = excel.Serialize();
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?><?mso-application progid=\"Excel.Sheet\"?><Workbook", text);
            Assert.Contains("<Row><Cell><Data ss:Type=\"DateTime\">2020-01-02T00:00:00.000</Data></Cell><Cell><Data ss:Type=\"Number\">2.5</Data></Cell><Cell><Data ss:Type=\"String\">5</Data></Cell><Cell><Data ss:Type=\"String\">Zoë</Data>", text);
            Assert.Contains("<Style ss:ID=\"s8\">", text);
            Assert.Contains("<Style ss:ID=\"Default\">", text);
            Assert.Contains("<Cell ss:StyleID=\"s7\"><Data ss:Type=\"Number\">36</Data>", text);
            Assert.Contains("<Data ss:Type=\"Boolean\">1</Data>", text);
            Assert.Contains("<FreezePanes />", text);
            Assert.DoesNotContain("\n", text);
            string indented = excel.Serialize(true);
            Assert.Contains("\n      <Row>\n        <Cell", indented.Replace("\r", ""));
            Assert.Equal(text, indented.Replace("\r", "").Replace("\n", "").Replace("  ", ""));

            string fileName = Path.Combine(_folder, "book.xml");
            // A workbook written to a file and loaded back keeps the sheet name, the rows, and
            // each cell's type, value and style id; three styles are read back.
            excel.Serialize(fileName);
            ExcelXml loaded = ExcelXml.Deserialize(fileName);
            Worksheet back = Assert.Single(loaded.Workbook.Worksheets);
            Assert.Equal("People", back.Name);
            Assert.Equal(3, back.Table.Rows.Count);
            Assert.Equal("36", back.Table.Rows[1].Cells[1].Data.Value);
            Assert.Equal("Number", back.Table.Rows[1].Cells[1].Data.Type);
            Assert.Equal("s7", back.Table.Rows[1].Cells[1].StyleId);
            Assert.Contains("<Cell ss:StyleID=\"s7\"><Data ss:Type=\"Number\">36</Data>", loaded.Serialize());
            Assert.Equal("Ada", back.Table.Rows[1].Cells[0].Data.Value);
            Assert.Equal(3, loaded.Workbook.Styles.Styles.Count);
            // FreezeTopRow writes an empty FreezePanes element, which reads back as an empty
            // string through FreePanes.
            Assert.Equal(string.Empty, back.WorksheetOptions.FreePanes);
        }
    }
}
