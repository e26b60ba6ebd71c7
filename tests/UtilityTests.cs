/*
 * Checks the helper library's utilities, one test class for each area. They cover CRC-32 checksums
 * in each input form, the Date type's arithmetic and casts, SafeDataCaster's tolerant conversions,
 * key lists, parameter dictionaries and pattern matching. They also cover the Munger path
 * accessor, the sytarexXML attribute and object helpers, file-spec and string helpers, password
 * encryption and named-pipe addresses. Most tests compare input with output; a few create temp
 * files or folders and delete them at the end, and two change the current thread's culture.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using SYTAREX.Services;
using SYTAREX.Services.Types;
using Xunit;

public class Crc32Tests
{
    /// <summary>
    /// Every form of the calculation must give this same value for the nine ASCII digits 1 to 9.
    /// </summary>
    const long Check = 0xCBF43926;

    [Fact]
    public void EveryFormGivesTheStandardCheckValue()
    {
        crc32 crc = new crc32();
        byte[] bytes = Encoding.ASCII.GetBytes("123456789");
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "123456789");

        Assert.Equal(Check, crc.CRC("123456789"));
        Assert.Equal(Check, crc.CRC(bytes));
        // The stream form takes an offset and a length: in "ab123456789cd", offset 2 and length 9
        // select exactly the nine digits.
        Assert.Equal(Check, crc.CRC(new MemoryStream(Encoding.ASCII.GetBytes("ab123456789cd")), 2, 9));
        Assert.Equal(Check, crc.CRCFile(file));
        // Byte-at-a-time use needs StartByteCRC before the first AddByteCRC, and EndByteCRC gives
        // the result.
        crc.StartByteCRC();
        foreach (byte b in bytes)
            crc.AddByteCRC(b);
        Assert.Equal(Check, crc.EndByteCRC());
        File.Delete(file);
    }

    [Fact]
    public void RangePastTheEndOfTheStreamThrows()
    {
        // Offset 2 plus length 3 needs five bytes from a four-byte stream, which throws a plain
        // Exception.
        Assert.Throws<Exception>(() => new crc32().CRC(new MemoryStream(new byte[4]), 2, 3));
    }

    /// <summary>
    /// Its Read always throws, to show that a read error comes out as an IOException instead of
    /// giving a checksum.
    /// </summary>
    class UnreadableStream : MemoryStream
    {
        public UnreadableStream() : base(new byte[16]) { }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new IOException("unreadable");
        }
    }

    [Fact]
    public void AReadErrorThrowsInsteadOfGivingAChecksum()
    {
        Assert.Throws<IOException>(() => new crc32().CRC(new UnreadableStream()));
    }
}

public class DateTests
{
    /// <summary>
    /// A Friday used as the base of the date tests; casting a Date to int gives it as a yyyymmdd
    /// number.
    /// </summary>
    static readonly Date Friday = new Date(2026, 12, 18);

    [Fact]
    public void WeekBoundsAndDifferences()
    {
        // Weeks run Monday to Sunday, so the Friday's week starts four days earlier and ends two
        // days later.
        Assert.Equal(20261214, (int)Friday.FirstDayOfWeek());
        Assert.Equal(20261220, (int)Friday.LastDayOfWeek());
        // DiffDays counts one week ahead as 7, and DiffWeeks gives 2 for the Friday two weeks
        // ahead, here across a year end.
        Assert.Equal(7, Friday.DiffDays(new Date(2026, 12, 25)));
        Assert.Equal(2, Friday.DiffWeeks(new Date(2027, 1, 1)));
        Assert.Equal(20270218, (int)Friday.AddMonths(2));
        Assert.Equal(20270101, (int)Friday.AddWeeks(2));
        Assert.Equal(20251218, (int)Friday.AddYears(-1));
    }

    [Fact]
    public void AddWeekDaysSkipsWeekends()
    {
        // AddWeekDays counts only Monday to Friday: one working day after the Friday or the
        // Saturday is the next Monday, one before a Monday is the Friday, and five after a Monday
        // is the next Monday.
        Assert.Equal(20261221, (int)Friday.AddWeekDays(1));
        Assert.Equal(20261221, (int)new Date(2026, 12, 19).AddWeekDays(1));
        Assert.Equal(20261218, (int)new Date(2026, 12, 21).AddWeekDays(-1));
        Assert.Equal(20261228, (int)new Date(2026, 12, 21).AddWeekDays(5));
    }

    [Fact]
    public void CastsAndMonthNames()
    {
        Assert.Equal(20261218, (int)Friday);
        // Casting back from the yyyymmdd number, or from a DateTime with a time of day, gives an
        // equal Date, so the time is dropped.
        Assert.True((Date)20261218 == Friday);
        Assert.Equal(new DateTime(2026, 12, 18), (DateTime)Friday);
        Assert.True((Date)new DateTime(2026, 12, 18, 15, 30, 0) == Friday);
        Assert.Equal("February", Date.MonthString(2));
        // A month number out of range gives an empty string, not an exception.
        Assert.Equal("", Date.MonthString(13));
    }

    [Fact]
    public void SqlStringKeepsItsSlashesInEveryCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // German culture writes dates with dots, so this checks that ToSQLString's month/day/year
        // slashes do not come from the current culture.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("12/18/2026", Friday.ToSQLString());
        }
        finally
        {
            // Restores the caller's culture so that later tests are not affected.
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}

public class SafeDataCasterTests
{
    [Fact]
    public void NumbersStringsAndBooleans()
    {
        // ToString trims, gives the default for DBNull, and gives an empty string for null.
        Assert.Equal("a", SafeDataCaster.ToString(" a "));
        Assert.Equal("d", SafeDataCaster.ToString(DBNull.Value, "d"));
        Assert.Equal("", SafeDataCaster.ToString(null));

        // Unparseable text, DBNull and null all become 0 instead of throwing, while other integer
        // types are converted.
        Assert.Equal(new[] { 42, 7, 3, 0, 0, 0 }, new[] { SafeDataCaster.ToInt("42"), SafeDataCaster.ToInt(7L), SafeDataCaster.ToInt((short)3),
            SafeDataCaster.ToInt("junk"), SafeDataCaster.ToInt(DBNull.Value), SafeDataCaster.ToInt(null) });
        Assert.Equal(new[] { 9000000000L, 2L, 0L, 0L }, new[] { SafeDataCaster.ToLong("9000000000"), SafeDataCaster.ToLong((short)2),
            SafeDataCaster.ToLong("junk"), SafeDataCaster.ToLong(DBNull.Value) });
        Assert.Equal(new[] { 1.5f, 0f, 0f }, new[] { SafeDataCaster.ToFloat("1.5"), SafeDataCaster.ToFloat("junk"), SafeDataCaster.ToFloat(null) });
        Assert.Equal(new[] { 2.5, 0.25, 0, 0 }, new[] { SafeDataCaster.ToDouble(2.5), SafeDataCaster.ToDouble("0.25"),
            SafeDataCaster.ToDouble(""), SafeDataCaster.ToDouble(DBNull.Value) });

        // ToBool accepts "1", "True" and any non-zero number; the second argument is a default
        // used for DBNull and blank text, but unparseable text still gives false.
        Assert.True(SafeDataCaster.ToBool("1"));
        Assert.True(SafeDataCaster.ToBool("True"));
        Assert.True(SafeDataCaster.ToBool(5));
        Assert.False(SafeDataCaster.ToBool("0"));
        Assert.False(SafeDataCaster.ToBool("junk", true));
        Assert.True(SafeDataCaster.ToBool(DBNull.Value, true));
        Assert.True(SafeDataCaster.ToBool(" ", true));
    }

    [Fact]
    public void ColoursAndDates()
    {
        Color colour = Color.FromArgb(0x80, 0x10, 0x20, 0x30);

        // The UInt pair round-trips alpha as well; the VB int form drops alpha, so the colour
        // comes back opaque.
        Assert.Equal(colour, SafeDataCaster.UIntToColor(SafeDataCaster.ColorToUInt(colour)));
        Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30), SafeDataCaster.ToColorVB(SafeDataCaster.ColorToVBInt(colour)));
        // An int is read as 0xRRGGBB: 0x102030 gives red 0x10, green 0x20 and blue 0x30.
        Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30), SafeDataCaster.ToColor(0x102030));
        Assert.Equal(Color.Red, SafeDataCaster.ToColor(Color.Red));
        // A colour name given as text is not parsed and gives Color.Empty.
        Assert.Equal(Color.Empty, SafeDataCaster.ToColor("red"));

        // ToDateTime reads an int as yyyymmdd; a date string, zero, or a zero month and day all
        // give DateTime.MinValue.
        Assert.Equal(new DateTime(2026, 12, 18), SafeDataCaster.ToDateTime(20261218));
        Assert.Equal(DateTime.MinValue, SafeDataCaster.ToDateTime("2026-12-18"));
        Assert.Equal(DateTime.MinValue, SafeDataCaster.ToDateTime(0));
        Assert.Equal(DateTime.MinValue, SafeDataCaster.ToDateTime(20260000));
        Assert.True(SafeDataCaster.ToDate(20261218) == new Date(2026, 12, 18));
    }

    [Fact]
    public void ColumnValuesOfRowsAndViews()
    {
        DataTable table = new DataTable();
        table.Columns.Add("Flow", typeof(int));
        table.Rows.Add(12);

        // GetColumnValue works on a DataRow and a DataRowView alike, and gives null for a missing
        // column instead of throwing.
        Assert.Equal(12, SafeDataCaster.GetColumnValue(table.Rows[0], "Flow"));
        Assert.Null(SafeDataCaster.GetColumnValue(table.Rows[0], "Pressure"));
        Assert.Equal(12, SafeDataCaster.GetColumnValue(table.DefaultView[0], "Flow"));
        Assert.Null(SafeDataCaster.GetColumnValue(table.DefaultView[0], "Pressure"));
    }
}

public class CollectionTypesTests
{
    [Fact]
    public void KeyListParsesAndQuotes()
    {
        KeyList keys = new KeyList();
        // The leading comma, the empty entries and a key with an apostrophe test parsing; the
        // empty entries are dropped.
        keys.KeyListString = ",P1,,O'Neil";

        Assert.Equal(new[] { "P1", "O'Neil" }, keys);
        // Writing the list back puts a comma before each key.
        Assert.Equal(",P1,O'Neil", keys.KeyListString);
        // SQLIN wraps each key in single quotes and doubles an embedded quote, as SQL string
        // literals require.
        Assert.Equal("('P1','O''Neil')", keys.SQLIN());

        // Text without the leading comma yields no keys at all, and SQLIN of an empty list is ().
        keys.KeyListString = "P1,P2";
        Assert.Empty(keys);
        Assert.Equal("()", keys.SQLIN());
    }

    [Fact]
    public void ParameterDictionaryRoundTripsThroughXml()
    {
        ParameterDictionary parameters = new ParameterDictionary();
        parameters["Pump"] = "P1";
        parameters["Running"] = "0";

        ParameterDictionary copy = new ParameterDictionary(parameters.Xml);
        Assert.Equal("P1", copy.GetParameterValue("Pump"));
        Assert.Equal("none", copy.GetParameterValue("Missing", "none"));
        // GetParameterValuesBool reads "0" as false and gives true for a name that is missing.
        Assert.False(copy.GetParameterValuesBool("Running"));
        Assert.True(copy.GetParameterValuesBool("Missing"));

        // Malformed XML leaves the dictionary empty instead of throwing.
        copy.LoadXml("<ParameterDictionary Pump=");
        Assert.Empty(copy);
    }

    [Fact]
    public void PatternMatcherPullsValuesOut()
    {
        // Each {name} captures text up to the literal that follows it, and the last one takes the
        // rest of the input, spaces included.
        PatternMatcherDictionary values = new PatternMatcherDictionary("{pump}: {flow} l/s at {time}", "P1: 12.5 l/s at 10:00 today");

        Assert.Equal("P1", values["pump"]);
        Assert.Equal("12.5", values["flow"]);
        Assert.Equal("10:00 today", values["time"]);

        // Setting Input runs the match again with the same pattern.
        values.Input = "P2: 7 l/s at noon";
        Assert.Equal("P2", values["pump"]);

        // The dots and parentheses in the pattern are matched as plain text, so file stops at the
        // first dot and size stops before the closing parenthesis.
        values = new PatternMatcherDictionary("{file}.{extn} ({size})", "report1.txt (12 KB)");
        Assert.Equal(new[] { "report1", "txt", "12 KB" }, new[] { values["file"], values["extn"], values["size"] });
    }
}

public class MungerTests
{
    public class Plant
    {
        public Pump Main = new Pump();
        public Dictionary<string, string> Tags = new Dictionary<string, string> { { "area", "north" } };
    }

    public class Pump
    {
        public string Name { get; set; }
    }

    [Fact]
    public void GetsAndSetsDottedPaths()
    {
        Plant plant = new Plant();

        // A dotted path walks fields and properties; on a dictionary the segment is used as the
        // key.
        Munger.SetValue(plant, "Main.Name", "P1");
        Munger.SetValue(plant, "Tags.area", "south");

        Assert.Equal("P1", Munger.GetValue(plant, "Main.Name"));
        Assert.Equal("south", Munger.GetValue(plant, "Tags.area"));
        // Tags.Count gives the dictionary's Count property, which is 1.
        Assert.Equal(1, Munger.GetValue(plant, "Tags.Count"));
        // An unknown member gives this error text as the value instead of throwing; the type name
        // uses + for the nested class.
        Assert.Equal("'Nothing' is not a parameter-less method, property or field of type 'MungerTests+Pump'", Munger.GetValue(plant, "Main.Nothing"));
        // An empty path gives null.
        Assert.Null(Munger.GetValue(plant, ""));
    }
}

public class XmlTests
{
    public class Settings
    {
        public bool Visible;
        public int Count;
        public double Scale;
        public Color Colour;
        public Point Location;
        public string Title;
        public Size Size { get; set; }
    }

    static XmlElement NewElement()
    {
        XmlDocument document = new XmlDocument();
        return sytarexXML.AddElement(document, "Settings");
    }

    [Fact]
    public void TypedAttributesRoundTripAndFallBackToDefaults()
    {
        XmlElement element = NewElement();
        sytarexXML.AddAttribute(element, "Visible", true);
        sytarexXML.AddAttribute(element, "Count", 12);
        sytarexXML.AddAttribute(element, "Scale", 1.25);
        sytarexXML.AddAttribute(element, "Colour", Color.FromArgb(10, 20, 30));
        sytarexXML.AddAttribute(element, "Location", new Point(3, -4));
        sytarexXML.AddAttribute(element, "Size", new Size(640, 480));
        // Bad holds text that none of the typed getters can read, so each of them falls back.
        sytarexXML.AddAttribute(element, "Bad", "x,y");

        Assert.True(sytarexXML.GetAttributeBool(element, "Visible"));
        Assert.Equal(12, sytarexXML.GetAttributeInt(element, "Count"));
        Assert.Equal(1.25, sytarexXML.GetAttributeDouble(element, "Scale"));
        // Colours are compared by ToArgb, which ignores how each Color was created.
        Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), sytarexXML.GetAttributeColor(element, "Colour").ToArgb());
        Assert.Equal(new Point(3, -4), sytarexXML.GetAttributePoint(element, "Location", Point.Empty));
        Assert.Equal(new Size(640, 480), sytarexXML.GetAttributeSize(element, "Size", Size.Empty));

        Assert.True(sytarexXML.GetAttributeBool(element, "Missing", true));
        Assert.Equal(5, sytarexXML.GetAttributeInt(element, "Bad", 5));
        Assert.Equal(0.5, sytarexXML.GetAttributeDouble(element, "Bad", 0.5));
        // Without a default argument, GetAttributeColor gives Color.Black for unreadable text.
        Assert.Equal(Color.Black, sytarexXML.GetAttributeColor(element, "Bad"));
        Assert.Equal(new Point(1, 1), sytarexXML.GetAttributePoint(element, "Bad", new Point(1, 1)));
        Assert.Equal("fallback", sytarexXML.GetAttribute(element, "Missing", "fallback"));
    }

    [Fact]
    public void AddElementWithTextAndAttributes()
    {
        // After the element's text, the remaining arguments pair up as attribute name and value.
        XmlElement element = sytarexXML.AddElement(NewElement(), "Pump", "P1", "Flow", "12", "Unit", "l/s");

        Assert.Equal("<Settings><Pump Flow=\"12\" Unit=\"l/s\">P1</Pump></Settings>", element.OwnerDocument.OuterXml);
        // FindNode matches element names without regard to case.
        Assert.Same(element, sytarexXML.FindNode(element.ParentNode, "pump"));
    }

    [Fact]
    public void FindNodePassesOverNodesThatAreNotElements()
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml("<?xml version=\"1.0\"?><Settings><!-- pumps --><Pump /></Settings>");

        // FindNode passes over the XML declaration and the comment and matches only elements,
        // giving null when none matches.
        XmlElement settings = sytarexXML.FindNode(document, "settings");

        Assert.Same(document.DocumentElement, settings);
        Assert.Same(settings.LastChild, sytarexXML.FindNode(settings, "pump"));
        Assert.Null(sytarexXML.FindNode(settings, "valve"));
    }

    [Fact]
    public void ObjectFieldsAndPropertiesSaveAndLoad()
    {
        Settings saved = new Settings { Visible = true, Count = 3, Scale = 0.75, Colour = Color.FromArgb(1, 2, 3), Location = new Point(5, 6), Title = "Main", Size = new Size(7, 8) };
        Settings loaded = new Settings();
        XmlElement element = NewElement();

        // Public fields and properties of each type used here are saved and then loaded into a
        // fresh object.
        sytarexXML.ElementObjectSave(element, saved);
        sytarexXML.ElementObjectLoad(element, loaded);

        Assert.True(loaded.Visible);
        Assert.Equal(3, loaded.Count);
        Assert.Equal(0.75, loaded.Scale);
        Assert.Equal(saved.Colour.ToArgb(), loaded.Colour.ToArgb());
        Assert.Equal(new Point(5, 6), loaded.Location);
        Assert.Equal("Main", loaded.Title);
        Assert.Equal(new Size(7, 8), loaded.Size);
    }

    [Fact]
    public void BitmapThroughBase64()
    {
        Bitmap bitmap = new Bitmap(2, 2);
        bitmap.SetPixel(1, 0, Color.FromArgb(255, 200, 100, 50));

        // The Base64 round trip returns an Image that is cast back to Bitmap, and the pixel keeps
        // its full ARGB value.
        Bitmap copy = (Bitmap)sytarexXML.BitmapFromBase64(sytarexXML.BitmapToBase64(bitmap));

        Assert.Equal(Color.FromArgb(255, 200, 100, 50).ToArgb(), copy.GetPixel(1, 0).ToArgb());
        // Empty text gives null, and so does the second string, which is not read as an image.
        Assert.Null(sytarexXML.BitmapFromBase64(""));
        Assert.Null(sytarexXML.BitmapFromBase64("bm90IGFuIGltYWdl"));
    }
}

public class FilesAndStringsTests
{
    [Fact]
    public void FileSpecPartsAndUniqueNames()
    {
        sytarexFileSpec spec = new sytarexFileSpec(@"C:\Data\report.final.txt");
        Assert.Equal(@"C:\Data\", spec.Path);
        // The name keeps every dot except the last one, Path keeps its trailing backslash, and
        // Extn has no dot.
        Assert.Equal("report.final", spec.Name);
        Assert.Equal("txt", spec.Extn);
        Assert.Equal(@"C:\Data\report.final.txt", spec.FileSpec);
        // Forward slashes come back as backslashes.
        Assert.Equal(@"\tmp\", sytarexFileSpec.ExtractPath("/tmp/a.b"));
        Assert.Equal("notes.md", sytarexFileSpec.ExtractFullName("notes.md"));
        Assert.Equal("md", sytarexFileSpec.ExtractExtn("notes.md"));

        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string file = Path.Combine(folder, "report.txt");
        // A name that is not yet taken comes back unchanged.
        Assert.Equal(file, sytarexFileSpec.UniqueFileName(file));
        File.WriteAllText(file, "");
        File.WriteAllText(Path.Combine(folder, "report 2.txt"), "");
        // With the name and its " 2" form both taken, the next one is " 3"; the expected path uses
        // backslashes because the result does.
        Assert.Equal((folder + "/report 3.txt").Replace('/', '\\'), sytarexFileSpec.UniqueFileName(file));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void FileSizesAtEachUnit()
    {
        // Invariant culture fixes the decimal point used in the expected texts; the culture is not
        // restored afterwards.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        // 1024 is still shown in bytes, while the larger values are exact multiples shown with two
        // decimals in their unit.
        long[] sizes = { 1024, 2048, 5L << 20, 3L << 30, 2L << 40 };
        string[] texts = { "1024 Bytes", "2.00 KB", "5.00 MB", "3.00 GB", "2.00 TB" };

        for (int i = 0; i < sizes.Length; i++)
        {
            Assert.Equal(texts[i], Utility.FormatFileSize(sizes[i]));
            // Utility and sytarexFileSpec must format every size the same way.
            Assert.Equal(texts[i], sytarexFileSpec.FormatFileSize(sizes[i]));
        }
    }

    [Fact]
    public void StringHelpers()
    {
        string key, value;

        // A dot is added only when the extension lacks one, and nothing is added when no extension
        // is given.
        Assert.Equal(Path.GetTempPath() + "export.csv", Utility.FormatTempFileName("export", "csv"));
        Assert.Equal(Path.GetTempPath() + "export.log", Utility.FormatTempFileName("export", ".log"));
        Assert.Equal(Path.GetTempPath() + "export", Utility.FormatTempFileName("export"));
        // The text splits at the ":=" separator, and the colon left in the value is not a
        // separator.
        Assert.True(Utility.ParseKey("flow:=12:5", ":=", out key, out value));
        Assert.Equal(new[] { "flow", "12:5" }, new[] { key, value });
        Assert.False(Utility.ParseKey("flow", ":=", out key, out value));
        // On failure both outputs are empty or null.
        Assert.Equal("", key + value);
        Assert.Equal(10020030004, Utility.VersionNumber("1.2.3.4"));
        Assert.Equal(1002003, Utility.VersionNumber("1.2.3.4", Utility.UpdateCompareLevel.Patch));
        Assert.Equal(1002, Utility.VersionNumber("1.2.3.4", Utility.UpdateCompareLevel.Minor));
        Assert.Equal(1, Utility.VersionNumber("1.2.3.4", Utility.UpdateCompareLevel.Major));
        Assert.Equal(2, Utility.CountWords("pump<br /> running"));
        // By default the <br /> tag is ignored and the count is 2; passing false counts 3 for the
        // same text.
        Assert.Equal(3, Utility.CountWords("pump<br /> running", false));
        Assert.True(Utility.IsValidEmail("ops@plant.com"));
        // An address whose domain has no dot is rejected, and so is an empty string.
        Assert.False(Utility.IsValidEmail("ops@plant"));
        Assert.False(Utility.IsValidEmail(""));
        DateTime noon = new DateTime(2026, 12, 18, 12, 0, 0);
        Assert.Equal(noon.ToLongDateString() + " @ " + noon.ToLongTimeString(), Utility.FormatLongDateTime(noon));
    }

    [Fact]
    public void FoldersAndExportedResources()
    {
        string folder = Utility.AppDataFolder;
        string file = Utility.FormatTempFileName(Guid.NewGuid().ToString("N"), "bin");

        Utility.ExportResoruceBinary(new byte[] { 1, 2, 3 }, file);

        // AppDataFolder ends with a backslash and exists, and ApplicationPath is the executable's
        // folder with a trailing separator.
        Assert.EndsWith(@"\", folder);
        Assert.Equal(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + Path.DirectorySeparatorChar, Utility.ApplicationPath);
        Assert.True(Directory.Exists(folder));
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
        File.Delete(file);
    }

    [Fact]
    public void EncryptionRoundTripsOnlyWithThePassword()
    {
        string cipher = Utility.Encrypt("Pump P1 at 12.5 l/s", "secret");
        Assert.NotEqual("Pump P1 at 12.5 l/s", cipher);
        Assert.Equal("Pump P1 at 12.5 l/s", Utility.Decrypt(cipher, "secret"));
        // A wrong password may throw CryptographicException or return other text; the test accepts
        // either, as long as it is not the original.
        string wrong = null;
        try
        {
            wrong = Utility.Decrypt(cipher, "guess");
        }
        catch (CryptographicException)
        {
        }
        Assert.NotEqual("Pump P1 at 12.5 l/s", wrong);

        byte[] data = { 0, 1, 2, 250 };
        // The byte-array overload round-trips the same way, including a byte above 127.
        Assert.Equal(data, Utility.Decrypt(Utility.Encrypt(data, "secret"), "secret"));

        string clear = Path.GetTempFileName(), encrypted = Path.GetTempFileName(), decrypted = Path.GetTempFileName();
        File.WriteAllText(clear, "file contents");
        // The path overloads read one file and write the other.
        Utility.Encrypt(clear, encrypted, "secret");
        Utility.Decrypt(encrypted, decrypted, "secret");
        Assert.NotEqual("file contents", File.ReadAllText(encrypted));
        Assert.Equal("file contents", File.ReadAllText(decrypted));
        foreach (string f in new[] { clear, encrypted, decrypted })
            File.Delete(f);
    }
}

public class InterProcessTests
{
    /// <summary>
    /// Echoes the query back; it serves only as the service type given to CreateNetServiceHost.
    /// </summary>
    class Listener : INetPipeMessage
    {
        public string SendMessage(string query)
        {
            return query;
        }
    }

    [Fact]
    public void PipeAddressesHostAndMissingListener()
    {
        // The second name and the host come out in lower case, localhost is used when no host is
        // given, and NetPipeUri appends PipeScanBankMessage.
        Assert.Equal("net.pipe://localhost/escdb.plant/scada", InterProcess.NetPipeBase("ESKW.Plant", "SCADA"));
        Assert.Equal("net.pipe://server1/escdb.plant/scada/PipeScanBankMessage", InterProcess.NetPipeUri("eskw.plant", "scada", "Server1"));

        // The host has one endpoint, for INetPipeMessage at the NetPipeUri address, and it is
        // never opened here.
        ServiceHost host = InterProcess.CreateNetServiceHost("ESKW.Plant", "SCADA", typeof(Listener));
        Assert.Equal(typeof(INetPipeMessage), host.Description.Endpoints[0].Contract.ContractType);
        Assert.Equal(new Uri(InterProcess.NetPipeUri("ESKW.Plant", "SCADA")), host.Description.Endpoints[0].Address.Uri);

        // No service host was opened, so NetPipeExists is expected to find no listener for these
        // names.
        Assert.False(InterProcess.NetPipeExists("ESKW.Plant", "SCADA"));
    }
}
