/*
 * Builds and loads spreadsheet XML by mapping a Workbook object graph onto XmlSerializer
 * attributes: properties, window settings, styles, and worksheets with tables of columns, rows and
 * cells. Each list lives in a Collection field hidden from the serializer. An array property
 * exposes it, copying it on get and replacing it on set, as loading does. Before every write,
 * Workbook.PrepareSerialization gathers the styles cells reference into the style list and numbers
 * those lacking an ID, so each cell can write its style's ID. Loading uses a reader that drops the
 * default namespace from unprefixed elements so they match the namespace-less mappings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Klasses.Excel {
    /// <summary>
    /// Owns one Workbook, replaceable through the property, and converts it to XML text, writes it
    /// to a file, or builds a new instance from a file.
    /// </summary>
    public class ExcelXml {
        /// <summary>
        /// Namespace and NamespaceSS hold the same URI, so the default namespace and the ss prefix
        /// name one namespace in the output.
        /// </summary>
        public const string Namespace = "urn:schemas-microsoft-com:office:spreadsheet";
        public const string NamespaceO = "urn:schemas-microsoft-com:office:office";
        public const string NamespaceSS = "urn:schemas-microsoft-com:office:spreadsheet";
        public const string NamespaceX = "urn:schemas-microsoft-com:office:excel";
        public const string NamespaceHtml = "http://www.w3.org/TR/REC-html40";

        private Workbook _workbook = new Workbook();

        public Workbook Workbook {
            get { return (_workbook); }
            set { _workbook = value; }
        }

        public string Serialize()
        {
            return Serialize(false);
        }

        /// <summary>
        /// Serializes into memory, then reparses the text into an XmlDocument to insert the
        /// mso-application processing instruction after the first node before returning the whole
        /// document as a string.
        /// </summary>
        public string Serialize(Boolean indented)
        {
            String serialization = string.Empty;
            // A new XmlSerializer for Workbook is built on each call; no instance is kept between
            // calls.
            XmlSerializer serializer = new XmlSerializer(typeof(Workbook));
            using (MemoryStream oStream = new MemoryStream())
            {
                // UTF8Encoding(false) writes no byte-order mark, so GetString below yields text
                // with no leading U+FEFF character.
                XmlTextWriter oWriter = new XmlTextWriter(oStream, new UTF8Encoding(false));
                if(indented)
                    oWriter.Formatting = Formatting.Indented;
                // PrepareSerialization changes the workbook itself: it may add styles to the style
                // list and assign IDs to them, and these changes remain after the call.
                Workbook.PrepareSerialization();
                serializer.Serialize(oWriter, Workbook);
                oWriter.Flush();

                XmlDocument xd = new XmlDocument();
                // Whitespace is kept on loading, so indentation requested above stays in the
                // returned text.
                xd.PreserveWhitespace = true;
                xd.LoadXml(Encoding.UTF8.GetString(oStream.ToArray()));
                xd.InsertAfter(xd.CreateProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""), xd.FirstChild);
                serialization = xd.InnerXml;
                oWriter.Close();
            }
            return serialization;
        }
        public void Serialize(string fn)
        {
            Serialize(fn, false);
        }

        /// <summary>
        /// Opens the file read-only and fails if it is missing; the result's Workbook comes
        /// entirely from the file, and loaded cells have no linked Style, only the StyleID text
        /// they were read with.
        /// </summary>
        public static ExcelXml Deserialize(string fileName)
        {
            ExcelXml xml = new ExcelXml();
            XmlSerializer serializer = new XmlSerializer(typeof(Workbook));
            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // The reader wraps the file stream so namespace lookups go through its override
                // while the serializer reads.
                xml.Workbook = (Workbook)serializer.Deserialize(new WorkbookReader(stream));
            }
            return xml;
        }

        /// <summary>
        /// Reads unprefixed elements without a namespace, as the serializer writes them, although
        /// the file declares default namespaces for them; prefixed attributes keep theirs.
        /// </summary>
        private class WorkbookReader : XmlTextReader
        {
            public WorkbookReader(Stream stream) : base(stream) { }

            public override string NamespaceURI
            {
                get
                {
                    // Unprefixed attributes are never in a default namespace in XML, so only
                    // element and end-element nodes need rewriting.
                    return (NodeType == XmlNodeType.Element || NodeType == XmlNodeType.EndElement)
                        && Prefix.Length == 0 ? string.Empty : base.NamespaceURI;
                }
            }
        }

        /// <summary>
        /// Unlike the string overload, this writes no mso-application instruction and uses the
        /// system default encoding rather than UTF-8.
        /// </summary>
        public void Serialize(string fileName, Boolean indented)
        {
            XmlSerializer oSerializer = new XmlSerializer(typeof(Workbook));
            // FileMode.Create overwrites any existing file of that name.
            using (FileStream oFileStream = new FileStream(fileName, FileMode.Create))
            {
                XmlTextWriter oWriter = new XmlTextWriter(oFileStream, Encoding.Default);
                if (indented)
                    oWriter.Formatting = Formatting.Indented;
                // Styles are prepared here too, so the file and the string forms carry the same
                // style IDs.
                Workbook.PrepareSerialization();
                oSerializer.Serialize(oWriter, Workbook);
            }
        }
    }

    /// <summary>
    /// The root is mapped without a namespace; the XmlNS declarations, set up in the constructor,
    /// add the spreadsheet namespace as default and the o, x, ss and html prefixes to it.
    /// </summary>
    [XmlRoot("Workbook")]
    public class Workbook {
        public Workbook()
        {
            XmlNS.Add(string.Empty, ExcelXml.Namespace);
            XmlNS.Add("o", ExcelXml.NamespaceO);
            XmlNS.Add("x", ExcelXml.NamespaceX);
            XmlNS.Add("ss", ExcelXml.NamespaceSS);
            XmlNS.Add("html", ExcelXml.NamespaceHtml);
        }

        /// <summary>
        /// Gets or sets XML Namespaces.
        /// </summary>
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces XmlNS
        {
            get { return (_xmlNS); }
            set { _xmlNS = value; }
        }

        private XmlSerializerNamespaces _xmlNS = new XmlSerializerNamespaces();

        private DocumentProperties _documentProperties = new DocumentProperties();

        /// <summary>
        /// Gets or sets Document Properties.
        /// </summary>
        [XmlElement("DocumentProperties")]
        public DocumentProperties DocumentProperties
        {
            get { return (_documentProperties); }
            set { _documentProperties = value; }
        }

        private ExcelWorkbook _excelWorkbook = new ExcelWorkbook();

        /// <summary>
        /// Gets or sets Excel Workbook.
        /// </summary>
        [XmlElement("ExcelWorkbook")]
        public ExcelWorkbook ExcelWorkbook
        {
            get { return (_excelWorkbook); }
            set { _excelWorkbook = value; }
        }

        private StylesXml _styles = new StylesXml();

        /// <summary>
        /// Gets or sets Styles.
        /// </summary>
        [XmlElement("Styles")]
        public StylesXml Styles
        {
            get { return (_styles); }
            set { _styles = value; }
        }

        [XmlIgnore]
        public Collection<Worksheet> Worksheets = new Collection<Worksheet>();

        /// <summary>
        /// Each get copies the collection into a new array, so changing that array leaves
        /// Worksheets untouched.
        /// </summary>
        [XmlElement("Worksheet")]
        public Worksheet[] WorksheetArray
        {
            get
            {
                Worksheet[] array = new Worksheet[Worksheets.Count];
                Worksheets.CopyTo(array, 0);
                return (array);
            }
            set
            {
                // Assigning replaces the whole collection, which is how deserialization fills it;
                // the serializer hands in null for a section without items.
                Worksheets = new Collection<Worksheet>(value ?? new Worksheet[0]);
            }
        }

        /// <summary>
        /// Scans all cells for a Style and if put in the style list.
        /// </summary>
        private void populateStyleList()
        {
            // Walks worksheets, rows and cells in order, so styles are appended in the order cells
            // first use them; null tables, row lists, cell lists and cell styles are skipped.
            if (Styles == null)
                return;

            foreach (Worksheet worksheet in Worksheets)
            {
                if (worksheet.Table == null || worksheet.Table.Rows == null)
                    continue;

                foreach (Row row in worksheet.Table.Rows)
                {
                    if (row.Cells == null)
                        continue;

                    foreach (Cell cell in row.Cells)
                    {
                        if (cell.Style == null)
                            continue;
                        // Contains compares by reference, as Style does not override Equals, so
                        // two separate Style objects with identical settings are both added and
                        // get separate IDs.
                        if (!Styles.Styles.Contains(cell.Style))
                            Styles.Styles.Add(cell.Style);
                    }
                }
            }
        }

        /// <summary>
        /// Ensures classes that require look-ahead processing perform that processing. Can safely be called multiple times, in case
        /// you call it by mistake.
        /// </summary>
        public void PrepareSerialization()
        {
            // Without a styles section nothing is prepared, and cells then write whatever IDs
            // their styles already hold.
            if (Styles != null)
            {
                // The list is filled before IDs are applied so that styles found only on cells
                // also receive an ID before the cells write it as StyleID.
                populateStyleList();
                Styles.ApplyStyleIds();
            }
        }
    }

    /// <summary>
    /// Declares the office namespace as the default on this element, in place of the root's
    /// spreadsheet default.
    /// </summary>
    public class DocumentProperties {
        // Namespace.
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces XmlNs = new XmlSerializerNamespaces();

        // Variables.
        [XmlElement("Author")]
        public String Author;

        [XmlElement("LastAuthor")]
        public String LastAuthor;

        [XmlElement("Created")]
        public String Created;

        [XmlElement("Version")]
        public String Version;

        public DocumentProperties()
        {
            XmlNs.Add(string.Empty, ExcelXml.NamespaceO);
        }
    }

    /// <summary>
    /// Declares the excel namespace as the default on this element; the window fields are integers
    /// and are written even when left at zero.
    /// </summary>
    public class ExcelWorkbook {
        // Namespace.
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces XmlNs = new XmlSerializerNamespaces();

        // Variables.
        [XmlElement("WindowHeight")]
        public Int32 WindowHeight;

        [XmlElement("WindowWidth")]
        public Int32 WindowWidth;

        [XmlElement("WindowTopX")]
        public Int32 WindowTopX;

        [XmlElement("WindowTopY")]
        public Int32 WindowTopY;

        [XmlElement("ProtectStructure")]
        public String ProtectStructure = "False";

        [XmlElement("ProtectWindows")]
        public String ProtectWindows = "False";

        public ExcelWorkbook()
        {
            XmlNs.Add(string.Empty, ExcelXml.NamespaceX);
        }
    }

    public class StylesXml {
        [XmlIgnore]
        public Collection<Style> Styles = new Collection<Style>();

        [XmlElement("Style")]
        public Style[]  StyleArray
        {
            get {
                Style[] styles = new Style[Styles.Count];
                for (int ix = 0; ix < styles.Length; ++ix)
                    styles[ix] = Styles[ix];
                return(styles);
            }
            set {
                Styles = new Collection<Style>(value ?? new Style[0]);
            }
        }

        /// <summary>
        /// Returns or sets the style with ID Default.
        /// </summary>
        [XmlIgnore]
        public Style DefaultStyle
        {
            get
            {
                Style style = null;
                // Returns the first style whose ID is exactly Default, case-sensitive, or null if
                // none; the loop stops as soon as one is found.
                for (int ix = 0; Styles.Count > ix && style == null; ++ix)
                {
                    if (Styles[ix].Id != null && Styles[ix].Id.Equals("Default"))
                        style = Styles[ix];
                }
                return (style);
            }
            set
            {
                // The value is added if not already present by reference, every style holding
                // Default loses its ID, then value takes it. Example: with styles A (Default) and
                // B (s2), assigning C adds C, clears A's ID and names C Default; the next
                // ApplyStyleIds gives A s3.
                if (!Styles.Contains(value))
                    Styles.Add(value);
                foreach (Style style in Styles)
                {
                    if (style.Id == null)
                        continue;
                    if (style.Id.Equals("Default"))
                        style.Id = null;
                }
                value.Id = "Default";
            }
        }
        public void ApplyStyleIds()
        {
            // The first pass finds the highest ID made of s or S plus a number that
            // StringRoutines.IsNumeric accepts and Int32.TryParse parses. The second numbers every
            // style with a null or empty ID, in list order, from one above that. Example: with no
            // such IDs, styles with IDs Default, null and empty end as Default, s1 and s2.
            Int32 nextStyleId = 1;
            foreach (Style style in Styles) {
                if (style.Id == null)
                    continue;
                if (style.Id.Length == 0)
                    continue;
                if (style.Id.Length < 2)
                    continue;
                if (style.Id[0] != 's' && style.Id[0] != 'S')
                    continue;
                if (!StringRoutines.IsNumeric(style.Id.Substring(1)))
                    continue;
                Int32 currentId;
                // TryParse also rejects digit runs too large for Int32, which are then ignored.
                if (!Int32.TryParse(style.Id.Substring(1), out currentId))
                    continue;
                if (currentId >= nextStyleId)
                    nextStyleId = currentId + 1;
            }
            foreach (Style style in Styles) {
                if (style.Id != null && style.Id.Length != 0)
                    continue;
                // The invariant number format keeps the digits plain regardless of the current
                // culture.
                style.Id = "s" + nextStyleId.ToString(CultureInfo.InvariantCulture.NumberFormat);
                ++nextStyleId;
            }
        }
        /// <summary>
        /// Adds a style to the style list, but only if the style isn't already in the list.
        /// </summary>
        /// <param name="style"></param>
        public void AddStyle(Style style)
        {
            // Contains compares references, so a distinct but identical Style is still added.
            if (!Styles.Contains(style))
                Styles.Add(style);
        }
    }

    public class Style {
        public Style() { }
        public Style(Font font, Alignment alignment, Interior interior, NumberFormat numberFormat) : this(null, font, alignment, interior, numberFormat) {}
        public Style(Font font) : this(null, font, null, null, null) {}
        public Style(Alignment alignment) : this(null, null, alignment, null, null) {}
        public Style(Interior interior) : this(null, null, null, interior, null) { }
        public Style(NumberFormat numberFormat) : this(null, null, null, null, numberFormat) { }
        /// <summary>
        /// Every shorter constructor forwards here with null for what it omits; the ID normally
        /// stays null until ApplyStyleIds assigns one, and Borders is set only through the field.
        /// </summary>
        public Style(string id, Font font, Alignment alignment, Interior interior, NumberFormat numberFormat)
        {
            Id = id;
            Font = font;
            Alignment = alignment;
            Interior = interior;
            NumberFormat = numberFormat;
        }
        // Variables.
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "ID")]
        public String Id;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Name")]
        public String Name;

        [XmlElement("Font")]
        public Font Font;

        [XmlElement("Alignment")]
        public Alignment Alignment;

        [XmlElement("Interior")]
        public Interior Interior;

        [XmlElement("Borders")]
        public BordersXml Borders;

        [XmlElement("NumberFormat")]
        public NumberFormat NumberFormat;

        /// <summary>
        /// Unlike the DefaultStyle setter, this neither clears Default from other styles nor adds
        /// the style to any list.
        /// </summary>
        public void SetAsDefaultStyle()
        {
            Id = "Default";
        }
    }

    public class Interior {
        public Interior() { }
        public Interior(String color) : this(color, null) { }
        /// <summary>
        /// A null color or pattern leaves that attribute out of the output.
        /// </summary>
        public Interior(String color, String pattern)
        {
            Color = color;
            Pattern = pattern;
        }
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Color")]
        public String Color;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Pattern")]
        public String Pattern;
    }

    public class BordersXml {
        [XmlIgnore]
        public Collection<Border> Borders = new Collection<Border>();

        [XmlElement("Border")]
        public Border[] BorderArray
        {
            get {
                Border[] borders = new Border[Borders.Count];
                for (int ix = 0; ix < borders.Length; ++ix)
                    borders[ix] = Borders[ix];
                return(borders);
            }
            set {
                Borders = new Collection<Border>(value ?? new Border[0]);
            }
        }
    }

    public class Border {
        // Variables.
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Position")]
        public String Position;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "LineStyle")]
        public String LineStyle;

        /// <summary>
        /// Weight defaults to 1 and, being an integer, is always written, even for borders built
        /// with the parameterless constructor.
        /// </summary>
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Weight")]
        public Int32 Weight = 1;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Color")]
        public String Color;

        public Border() { }
        public Border(String position, String lineStyle, Int32 weight, String color)
        {
            Position = position;
            LineStyle = lineStyle;
            Weight = weight;
            Color = color;
        }
    }

    public class Font {
        // Variables.
        [XmlAttribute(Namespace = ExcelXml.NamespaceX, AttributeName = "Family")]
        public String Family;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "FontName")]
        public String FontName;

        /// <summary>
        /// Bold is stored as 0 or 1; it and Size, which defaults to 10, are written for every font,
        /// while null string attributes are left out.
        /// </summary>
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Bold")]
        public Int32 Bold;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Size")]
        public Int32 Size = 10;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Color")]
        public String Color;

        public Font() { }
        public Font(Int32 size) : this(size, null, false, null) { }
        public Font(Int32 size, String color, Boolean bold, String family)
        {
            Size = size;
            Color = color;
            Bold = bold ? 1 : 0;
            Family = family;
        }
    }

    public class Alignment {
        // Variables.
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Horizontal")]
        public String Horizontal;
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Vertical")]
        public String Vertical;

        public Alignment() { }
        public Alignment(String horizontalAlignment) : this(horizontalAlignment, null) { }
        public Alignment(String horizontalAlignment, String verticalAlignment)
        {
            Horizontal = horizontalAlignment;
            Vertical = verticalAlignment;
        }

        /// <summary>
        /// Each of these returns a new Alignment on every read, so styles using Alignment.Right
        /// hold separate objects that can be changed independently.
        /// </summary>
        static public Alignment Right { get { return (new Alignment("Right")); } }
        static public Alignment Left { get { return (new Alignment("Left")); } }
        static public Alignment Center { get { return (new Alignment("Center")); } }
    }

    public class Worksheet {
        /// <summary>
        /// New worksheets all start named Sheet1.
        /// </summary>
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName="Name")]
        public String Name = "Sheet1";

        [XmlElement("Table")]
        public Table Table = new Table();

        [XmlElement("WorksheetOptions")]
        public WorksheetOptions WorksheetOptions = new WorksheetOptions();

        /// <summary>
        /// Writes the split and pane settings: existing Panes are replaced by pane 3 and pane 2
        /// selecting R1, pane 2 is made active, and empty strings make FreezePanes and
        /// FrozenNoSplit appear as empty elements, whereas null would omit them.
        /// </summary>
        public void FreezeTopRow()
        {
            WorksheetOptions.SplitHorizontal = "1";
            WorksheetOptions.TopRowBottomPane = "1";
            WorksheetOptions.ActivePane = "2";
            WorksheetOptions.Panes = new PanesXml();
            WorksheetOptions.Panes.Panes.Add(new Pane("3"));
            WorksheetOptions.Panes.Panes.Add(new Pane("2", "R1"));
            // FreePanes is the field mapped to the FreezePanes element.
            WorksheetOptions.FreePanes = String.Empty;
            WorksheetOptions.FrozenNoSplit = String.Empty;
        }
    }

    public class Table { 
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName="ExpandedColumnCount")]
        public Int32 ExpandedColumnCount
        {
            // Derived from the widest row by cell count: rows of 3, 5 and 2 cells give 5. The
            // empty setter exists because XmlSerializer only writes read-write properties; values
            // read from a file are discarded and recomputed from the loaded rows.
            get
            {
                Int32 maxColumns = 0;
                foreach (Row row in Rows)
                {
                    if (row.Cells.Count > maxColumns)
                        maxColumns = row.Cells.Count;
                }
                return(maxColumns);
            }
            set { }
        }

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName="ExpandedRowCount")]
        public Int32 ExpandedRowCount
        {
            get
            {
                // Likewise derived: the number of Row objects, with a setter that ignores incoming
                // values.
                return (Rows.Count);
            }
            set { }
        }

        [XmlAttribute(Namespace = ExcelXml.NamespaceX, AttributeName = "FullColumns")]
        public Int32 FullColumns = 0;

        [XmlAttribute(Namespace = ExcelXml.NamespaceX, AttributeName = "FullRows")]
        public Int32 FullRows = 0;

        // Namespace.
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces XmlNs = new XmlSerializerNamespaces();

        // Element Shells.
        [XmlIgnore]
        public Collection<Column> Columns = new Collection<Column>();

        [XmlIgnore]
        public Collection<Row> Rows = new Collection<Row>();

        // Element Arrays.
        [XmlElement("Column")]
        public Column[] ColumnsArray
        {
            get
            {
                Column[] array = new Column[Columns.Count];
                Columns.CopyTo(array, 0);
                return (array);
            }
            set
            {
                Columns = new Collection<Column>(value ?? new Column[0]);
            }
        }

        [XmlElement("Row")]
        public Row[] RowsArray
        {
            get
            {
                Row[] array = new Row[Rows.Count];
                Rows.CopyTo(array, 0);
                return (array);
            }
            set
            {
                Rows = new Collection<Row>(value ?? new Row[0]);
            }
        }
    }

    public class Column {
        /// <summary>
        /// Width and AutoFitWidth are doubles and always written, as 0 when unset; Hidden and
        /// StyleID are written only when non-null.
        /// </summary>
        [XmlAttribute(Namespace= ExcelXml.NamespaceSS, AttributeName="AutoFitWidth")]
        public Double AutoFitWidth;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Width")]
        public Double Width;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "StyleID")]
        public String StyleID;

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Hidden")]
        public String Hidden;

        public Column() { }
        public Column(Double width) : this(width, 0, null) { }
        public Column(Double width, Double autoFitWidth) : this(width, autoFitWidth, null) { }
        /// <summary>
        /// Hidden stays null when no value is given, leaving the attribute out; true and false
        /// become 1 and 0.
        /// </summary>
        public Column(Double width, Double autoFitWidth, Boolean? hidden)
        {
            Width = width;
            AutoFitWidth = autoFitWidth;
            if(hidden.HasValue)
                Hidden = hidden.Value ? "1" : "0";
        }
    }

    public class Row {
        [XmlIgnore]
        public Collection<Cell> Cells = new Collection<Cell>();

        [XmlElement("Cell")]
        public Cell[] CellArray
        {
            get {
                Cell[] cells = new Cell[Cells.Count];
                for (int ixCells = 0; ixCells < Cells.Count; ++ixCells)
                    cells[ixCells] = Cells[ixCells];
                return (cells);
            }
            set
            {
                Cells = new Collection<Cell>(value ?? new Cell[0]);
            }
        }

        public Row() {}
        /// <summary>
        /// Goes through the CellArray setter, which copies the given cells into a new collection; a
        /// null array gives an empty row.
        /// </summary>
        public Row(params Cell[] cells)
        {
            CellArray = cells;
        }
    }

    public class Cell {
        public Cell() { }
        public Cell(string data) : this(data, (Style)null) { }
        public Cell(string data, Style style) : this(data, "String", style) { }
        /// <summary>
        /// Data.Type takes dataType as given, so a null dataType drops the String default the
        /// DataXml field starts with.
        /// </summary>
        public Cell(string data, string dataType, Style style)
        {
            Data.Value = data;
            Data.Type = dataType;
            Style = style;
        }

        /// <summary>
        /// The linked Style is not written itself; only its ID appears, through StyleId.
        /// </summary>
        [XmlIgnore]
        public Style Style;

        private string styleId;

        /// <summary>
        /// StyleID comes from the linked Style at serialization time; a cell without one, such as
        /// a loaded cell, keeps the StyleID that it was read with.
        /// </summary>
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "StyleID")]
        public string StyleId
        {
            get
            {
                // Example: a cell linked to a style that ApplyStyleIds named s4 writes StyleID s4
                // even if a different StyleID was set earlier.
                if (Style == null)
                    return (styleId);
                return (Style.Id);
            }
            set { styleId = value; }
        }

        [XmlElement("Data")]
        public DataXml Data = new DataXml();

        public static Cell FromObject(object value)
        {
            return(FromObject(value, null, null));
        }
        public static Cell FromObject(object value, string dataType)
        {
            return (FromObject(value, dataType, null));
        }
        public static Cell FromObject(object value, Style style)
        {
            return (FromObject(value, null, style));
        }
        /// <summary>
        /// An explicit dataType replaces only the type, not the value's formatting:
        /// FromObject(true, "String") yields text 1 of type String. Only Int32, double and decimal
        /// count as Number; long, float and other numerics are converted to invariant text but
        /// typed String.
        /// </summary>
        public static Cell FromObject(object value, string dataType, Style style)
        {
            Cell cell = new Cell();
            cell.Style = style;
            // Booleans are written as 1 and 0, dates and numbers in the spreadsheet's own
            // culture-independent forms; a null value leaves Data.Value null but still gets a type.
            Boolean isBool = value is bool;
            if (value != null)
            {
                // Dates keep milliseconds and carry no time-zone suffix; numbers use invariant
                // text, so 3.5 stays 3.5 under any current culture.
                if (isBool)
                    cell.Data.Value = (bool)value ? "1" : "0";
                else if (value is DateTime)
                    cell.Data.Value = ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                else
                    cell.Data.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (dataType != null)
                cell.Data.Type = dataType;
            else if (isBool)
                cell.Data.Type = "Boolean";
            else if (value is Int32 || value is double || value is decimal)
                cell.Data.Type = "Number";
            else if (value is DateTime)
                cell.Data.Type = "DateTime";
            else
                cell.Data.Type = "String";
            return (cell);
        }
    }

    public class DataXml {
        /// <summary>
        /// Type starts as String for cells made without a type; Value becomes the element's text
        /// content.
        /// </summary>
        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName="Type")]
        public String Type = "String";

        [XmlText]
        public string Value;
    }

    public class NumberFormat {
        public NumberFormat() {}
        public NumberFormat(string format)
        {
            Format = format;
        }

        [XmlAttribute(Namespace = ExcelXml.NamespaceSS, AttributeName = "Format")]
        public string Format;
    }

    /// <summary>
    /// Declares the excel namespace as the default on this element; the string fields below are
    /// left out while null, and an empty string writes an empty element.
    /// </summary>
    public class WorksheetOptions {
        public WorksheetOptions()
        {
            XmlNs.Add(string.Empty, ExcelXml.NamespaceX);
        }

        // Namespace.
        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces XmlNs = new XmlSerializerNamespaces();

        // Variables.
        [XmlElement("ProtectObjects")]
        public String ProtectObjects = "False";

        [XmlElement("ProtectScenarios")]
        public String ProtectScenarios = "False";

        [XmlElement("SplitHorizontal")]
        public string SplitHorizontal;

        [XmlElement("TopRowBottomPane")]
        public string TopRowBottomPane;

        [XmlElement("ActivePane")]
        public string ActivePane;

        [XmlElement("FreezePanes")]
        public string FreePanes;

        [XmlElement("FrozenNoSplit")]
        public string FrozenNoSplit;

        [XmlElement("Panes")]
        public PanesXml Panes;
    }

    public class PanesXml {
        [XmlIgnore]
        public Collection<Pane> Panes = new Collection<Pane>();

        [XmlElement("Pane")]
        public Pane[] PaneArray
        {
            get {
                Pane[] panes = new Pane[Panes.Count];
                for (int ixPanes = 0; ixPanes < panes.Length; ++ixPanes)
                    panes[ixPanes] = Panes[ixPanes];
                return (panes);
            }
            set {
                Panes = new Collection<Pane>(value ?? new Pane[0]);
            }
        }
    }

    /// <summary>
    /// Number and RangeSelection are written as child elements only when non-null, so pane 3 from
    /// FreezeTopRow has no RangeSelection element.
    /// </summary>
    public class Pane {
        public Pane() : this(null, null) { }
        public Pane(string number) : this(number, null) { }
        public Pane(string number, string rangeSelection)
        {
            Number = number;
            RangeSelection = rangeSelection;
        }

        [XmlElement("Number")]
        public string Number;

        [XmlElement("RangeSelection")]
        public string RangeSelection;
    }
}
