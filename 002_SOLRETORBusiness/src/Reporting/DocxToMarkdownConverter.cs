/*
 * Converts a Word .docx package into GitHub-Flavored Markdown text. Both public entry points open
 * the package read-only and pass it to ConvertDocument, which stores the document, numbering,
 * footnote and endnote parts in fields, resets the note buffers and image counter, and then walks
 * the body blocks. Paragraphs become headings, list items, code fences, rules or plain blocks, and
 * ConvertRun formats each run with emphasis, strike, underline and colour. Footnote and endnote
 * references fill buffers that are written after the body, and images are resolved through
 * relationship ids and can be copied to disk. Because all of this state lives in instance fields,
 * one instance can convert only one document at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace SOLRETOR.Business.Reporting
{
    /// <summary>
    /// Converts an OpenXML .docx document to GitHub-Flavored Markdown (GFM).
    ///
    /// GFM extensions emitted (safe for .NET/GitHub renderers):
    ///   • Standard paragraphs, runs (bold, italic, strikethrough)
    ///   • ATX headings driven by Word Heading styles
    ///   • Bulleted / numbered lists (single + nested)
    ///   • GFM tables  |col|col|
    ///   • Code spans  `inline`  and block ```fences```
    ///   • Hyperlinks  [text](url)
    ///   • Footnotes / Endnotes  [^1]  (GFM footnote extension)
    ///   • Horizontal rules  ---
    ///   • Image placeholders  ![alt](image1.png)  — the image file is optionally extracted to disk
    ///   • HTML extensions for capabilities GFM lacks (opt-in):
    ///       - Color spans  &lt;span style="color:#RRGGBB"&gt;
    ///       - Underline    &lt;u&gt;text&lt;/u&gt;
    /// </summary>
    public partial class DocxToMarkdownConverter
    {
        // ── State ─────────────────────────────────────────────────────────────────
        private WordprocessingDocument _doc;
        /// <summary>
        /// Set per conversion by ConvertDocument; list detection is skipped while this is null.
        /// </summary>
        private NumberingDefinitionsPart _numbering;
        private FootnotesPart _footnotesPart;
        private EndnotesPart _endnotesPart;
        /// <summary>
        /// Counts only images whose relationship resolved, so file names run image1, image2 and so
        /// on in document order.
        /// </summary>
        private int _imageCounter;

        // Emitted at end of document as GFM footnote / endnote definitions
        private readonly List<string> _footnoteBuffer = new List<string>();
        /// <summary>
        /// Filled while the body is converted and written after it, so these must be cleared before
        /// each new conversion.
        /// </summary>
        private readonly List<string> _endnoteBuffer = new List<string>();

        // ── Options ───────────────────────────────────────────────────────────────
        /// <summary>Emit raw HTML &lt;span style="color:..."&gt; for coloured text. Default = true.</summary>
        public bool EmitColorSpans { get; set; } = true;
        /// <summary>Emit &lt;u&gt; for underlined text. Default = true.</summary>
        public bool EmitUnderline { get; set; } = true;
        /// <summary>
        /// Directory to extract embedded images into. If null, only the Markdown image link is emitted.
        /// The directory is created if it doesn't exist.
        /// </summary>
        public string ExtractImagesDirectory { get; set; }
        /// <summary>Emit Markdown image placeholders. Default = true.</summary>
        public bool EmitImagePlaceholders { get; set; } = true;

        // ── Public API ────────────────────────────────────────────────────────────
        public string Convert(string docxPath)
        {
            // Opened read-only; the package is disposed as soon as ConvertDocument returns.
            using (var doc = WordprocessingDocument.Open(docxPath, false))
                return ConvertDocument(doc);
        }

        public string ConvertFromStream(Stream stream)
        {
            // Read-only open, as in Convert; the stream is handed straight to the OpenXML package.
            using (var doc = WordprocessingDocument.Open(stream, false))
                return ConvertDocument(doc);
        }

        // ── Core conversion ───────────────────────────────────────────────────────
        private string ConvertDocument(WordprocessingDocument doc)
        {
            // Every field is reset here, so one instance can be reused for another document
            // without carrying over notes or image numbering.
            _doc = doc;
            _numbering = doc.MainDocumentPart?.NumberingDefinitionsPart;
            _footnotesPart = doc.MainDocumentPart?.FootnotesPart;
            _endnotesPart = doc.MainDocumentPart?.EndnotesPart;
            _footnoteBuffer.Clear();
            _endnoteBuffer.Clear();
            // Restarting at zero makes the first resolved image of each document image1.
            _imageCounter = 0;

            // A package without a main part, document or body cannot be converted, so this fails
            // early instead of returning empty Markdown.
            if (doc.MainDocumentPart?.Document?.Body == null)
                throw new InvalidOperationException("Document body not found.");

            var body = doc.MainDocumentPart.Document.Body;
            var sb = new StringBuilder();

            // Body-level recursion starts outside any table, so tableDepth begins at zero.
            ConvertBodyElements(body.Elements(), sb, tableDepth: 0);

            // Append footnote / endnote definitions at document end (GFM convention)
            if (_footnoteBuffer.Count > 0)
            {
                sb.AppendLine();
                // A rule and a bold label set the footnote definitions apart from the body text
                // that came before them.
                sb.AppendLine("---");
                sb.AppendLine();
                sb.AppendLine("**Footnotes**");
                sb.AppendLine();
                foreach (var fn in _footnoteBuffer)
                    sb.AppendLine(fn);
            }

            // Endnotes follow footnotes, each in its own section, and each section appears only
            // when at least one reference was found.
            if (_endnoteBuffer.Count > 0)
            {
                sb.AppendLine();
                sb.AppendLine("---");
                sb.AppendLine();
                sb.AppendLine("**Endnotes**");
                sb.AppendLine();
                foreach (var en in _endnoteBuffer)
                    sb.AppendLine(en);
            }

            // The final pass collapses runs of blank lines and trims the text so the output ends
            // with exactly one newline.
            return NormalizeBlankLines(sb.ToString());
        }

        // Recursively walk Body children so content inside container elements
        // is not skipped.
        private void ConvertBodyElements(IEnumerable<OpenXmlElement> elements, StringBuilder sb, int tableDepth)
        {
            foreach (var element in elements)
            {
                // Only paragraphs and tables produce output directly; other block content is
                // reached through the default branch.
                switch (element)
                {
                    case Paragraph paragraph:
                        ConvertParagraph(paragraph, sb, tableDepth);
                        break;

                    case Table table:
                        ConvertTable(table, sb, tableDepth);
                        break;

                    // Section properties carry page layout only and have no Markdown form.
                    case SectionProperties _:   // skip section props (sectPr)
                        break;

                    default:
                        // Any other container, such as a content control, is descended into so
                        // that paragraphs and tables inside it still appear; leaf elements that
                        // are not paragraphs or tables are dropped.
                        if (element is OpenXmlCompositeElement composite)
                            ConvertBodyElements(composite.Elements(), sb, tableDepth);
                        break;
                }
            }
        }

        // ── Paragraph → GFM ───────────────────────────────────────────────────────
        private void ConvertParagraph(Paragraph para, StringBuilder sb, int tableDepth)
        {
            var props = para.ParagraphProperties;
            // An empty style id means no heading and no code style below.
            string styleId = props?.ParagraphStyleId?.Val?.Value ?? string.Empty;

            // Horizontal rule — check before heading/list detection
            if (IsHorizontalRule(props) && string.IsNullOrWhiteSpace(para.InnerText))
            {
                // A bordered paragraph counts as a rule only when its text is blank, so a bordered
                // heading or body line still keeps its text.
                sb.AppendLine();
                sb.AppendLine("---");
                sb.AppendLine();
                return;
            }

            int headingLevel = GetHeadingLevel(styleId);
            string listPrefix = GetListPrefix(props);
            // Heading level and list prefix are worked out before the inline text, but the order
            // of the checks below decides precedence: heading, then list, then code style, then
            // plain paragraph.
            string inner = ConvertInlineContent(para);

            // Blank paragraphs add one empty line; NormalizeBlankLines later collapses any long
            // runs of them.
            if (string.IsNullOrWhiteSpace(inner))
            {
                sb.AppendLine();
                return;
            }

            if (headingLevel > 0)
            {
                sb.AppendLine();
                // A level of 2 gives "## " before the trimmed text, with blank lines on both sides
                // so the heading stands as its own block.
                sb.Append(new string('#', headingLevel)).Append(' ');
                sb.AppendLine(inner.Trim());
                sb.AppendLine();
            }
            else if (!string.IsNullOrEmpty(listPrefix))
            {
                // List items get no surrounding blank lines, so consecutive items stay in one
                // Markdown list.
                sb.AppendLine(listPrefix + inner.Trim());
            }
            else if (IsCodeStyle(styleId))
            {
                // Block code (fenced). GFM supports fenced without language tag.
                sb.AppendLine("```");
                // Code paragraphs take the raw Text nodes rather than the converted inline text,
                // so no escaping or emphasis markers get inside the fence.
                sb.AppendLine(string.Concat(para.Descendants<Text>().Select(t => t.Text)));
                sb.AppendLine("```");
                sb.AppendLine();
            }
            else
            {
                sb.AppendLine();
                sb.AppendLine(inner.Trim());
                sb.AppendLine();
            }
        }

        // ── Runs / inline content ─────────────────────────────────────────────────
        private string ConvertRun(Run run)
        {
            // Builds the Markdown for one run: images first, then note references, then either a
            // code span or the formatted text.
            var runProps = run.RunProperties;

            // Drawings / images
            var sb = new StringBuilder();
            // When image placeholders are off, drawings and legacy pictures in the run produce
            // nothing.
            if (EmitImagePlaceholders)
            {
                foreach (var drawing in run.Elements<Drawing>())
                    sb.Append(ConvertDrawing(drawing));
                foreach (var pict in run.Elements<DocumentFormat.OpenXml.Wordprocessing.Picture>())
                    sb.Append(ConvertLegacyPicture(pict));
            }

            // Footnote / endnote references in the body
            string fnRef = string.Empty;
            // Only the first footnote and the first endnote reference in a run are converted; the
            // footnote marker comes before the endnote marker.
            var footnoteRef = run.Elements<FootnoteReference>().FirstOrDefault();
            if (footnoteRef != null) fnRef += ConvertFootnoteRef(footnoteRef);
            var endnoteRef = run.Elements<EndnoteReference>().FirstOrDefault();
            if (endnoteRef != null) fnRef += ConvertEndnoteRef(endnoteRef);

            // Text content
            string text = string.Join(string.Empty, run.Elements<Text>().Select(t => t.Text));

            // A run holding only a note reference, or nothing at all, returns just the reference
            // markers, or an empty string.
            if (string.IsNullOrEmpty(text) && string.IsNullOrEmpty(sb.ToString()))
                return fnRef;

            // Once a run has produced image Markdown, that is returned with the references and any
            // text in the same run is not emitted.
            if (!string.IsNullOrEmpty(sb.ToString()))
                return sb + fnRef;

            // Code character style → inline code span
            if (runProps?.RunStyle?.Val?.Value is string rs && rs.Equals("CodeChar", StringComparison.OrdinalIgnoreCase)
                || IsMonospaceFont(runProps))
                return "`" + text + "`" + fnRef;

            // --- Standard inline formatting ---
            bool bold = runProps?.Bold != null && !IsSuppressed(runProps.Bold);
            // A toggle such as bold is on when its element is present, unless its value is
            // explicitly false; IsSuppressed makes that check.
            bool italic = runProps?.Italic != null && !IsSuppressed(runProps.Italic);
            // Single and double strikethrough both become the GFM "~~" marker.
            bool strike = runProps?.Strike != null && !IsSuppressed(runProps.Strike)
                       || runProps?.DoubleStrike != null && !IsSuppressed(runProps.DoubleStrike);
            // An underline element whose value is missing does not count as underlined here.
            bool underlined = runProps?.Underline != null
                           && runProps.Underline.Val != null
                           && runProps.Underline.Val.Value != UnderlineValues.None;
            string colorHex = GetColorHex(runProps); // e.g. "FF0000" or null

            // Escaping happens before the markers are added, so only characters that came from the
            // document text are backslash-escaped.
            var escaped = EscapeMarkdown(text);

            // Bold and italic together use the triple marker; WrapEmphasis keeps surrounding
            // spaces outside the markers.
            if (bold && italic)
                escaped = WrapEmphasis(escaped, "***");
            else if (bold)
                escaped = WrapEmphasis(escaped, "**");
            else if (italic)
                escaped = WrapEmphasis(escaped, "*");

            // Wrappers nest from the inside out: emphasis, then strike, then underline, then
            // colour. Bold underlined red "Hi" becomes <span
            // style="color:#FF0000"><u>**Hi**</u></span>.
            if (strike)
                escaped = "~~" + escaped + "~~";

            if (underlined && EmitUnderline)
                escaped = "<u>" + escaped + "</u>";

            if (colorHex != null && EmitColorSpans)
                escaped = $"<span style=\"color:#{colorHex}\">" + escaped + "</span>";

            // Note reference markers go after all formatting, outside every wrapper.
            return escaped + fnRef;
        }

        // ── Hyperlinks ────────────────────────────────────────────────────────────
        private string ConvertHyperlink(Hyperlink link)
        {
            // The link text is converted first; a link with blank text is dropped entirely, even
            // if it has a target.
            string inner = ConvertInlineContent(link);
            if (string.IsNullOrWhiteSpace(inner)) return string.Empty;

            string url = null;
            // The link id is looked up among the main part's hyperlink relationships to find the
            // external URI.
            if (link.Id != null && link.Id.Value != null)
            {
                try
                {
                    var rel = _doc.MainDocumentPart
                        .HyperlinkRelationships
                        .FirstOrDefault(r => r.Id == link.Id.Value);
                    // Any failure in the lookup leaves url null, so the link text is still emitted
                    // without a target.
                    if (rel != null) url = rel.Uri.ToString();
                }
                catch { /* ignore broken refs */ }
            }

            // Without a resolved URL the plain inner text is returned, so the reader still sees
            // the words.
            return url != null ? $"[{inner}]({url})" : inner;
        }

        // ── Tables → GFM ──────────────────────────────────────────────────────────
        /// <summary>
        /// Converts a DocX table to a GFM pipe table.
        ///
        /// GFM table rules:
        ///   • Row 1  = header row  (followed by separator row)
        ///   • Separator row uses :--- (left), :---: (center), ---: (right)
        /// </summary>
        private void ConvertTable(Table table, StringBuilder sb, int tableDepth)
        {
            // Only direct TableRow children are read; a table with no rows emits nothing.
            var rows = table.Elements<TableRow>().ToList();
            if (rows.Count == 0) return;

            sb.AppendLine();

            bool firstRow = true;
            foreach (var row in rows)
            {
                var cells = row.Elements<TableCell>().ToList();
                // Each cell is flattened to one line: CRLF becomes LF, each doubled LF becomes
                // one, the text is trimmed, and the remaining LFs become <br>. For example
                // "A\n\nB" becomes "A<br>B".
                var cellTexts = cells.Select(c => ConvertCellContent(c, tableDepth + 1)
                                           .Replace("\r\n", "\n").Replace("\n\n", "\n")
                                           .Trim()
                                           .Replace("\n", "<br>"))
                                     .ToList();

                // The row is written as "| a | b |"; the first row serves as the GFM header row.
                sb.Append("| ");
                sb.Append(string.Join(" | ", cellTexts));
                sb.AppendLine(" |");

                // The separator row is written only once, straight after the first row, and its
                // column count follows that row's cells.
                if (firstRow)
                {
                    // Determine alignment from first paragraph of each cell
                    var alignments = cells.Select(c =>
                    {
                        // Alignment comes from each first-row cell, so a column's alignment in
                        // later rows has no effect on the marker.
                        switch (GetColumnAlignment(c))
                        {
                            case "center": return ":---:";
                            case "right": return "---:";
                            case "left": return ":---";
                            default: return "---";
                        }
                    });
                    sb.Append("| ");
                    sb.Append(string.Join(" | ", alignments));
                    sb.AppendLine(" |");
                    firstRow = false;
                }
            }

            // The trailing blank line, together with the leading one, keeps the table apart from
            // the paragraphs next to it.
            sb.AppendLine();
        }

        // Cell: combine paragraphs with <br> for soft line breaks (GFM doesn't support
        // newlines inside pipe-table cells at the Markdown level)
        private string ConvertCellContent(TableCell cell, int tableDepth)
        {
            var sb = new StringBuilder();
            // Only paragraphs and nested tables inside a cell are rendered; other cell children
            // are ignored.
            foreach (var el in cell.Elements())
            {
                switch (el)
                {
                    case Paragraph para:
                        string t = ConvertInlineContent(para);
                        // Blank paragraphs are skipped; each kept paragraph ends in a newline that
                        // ConvertTable later turns into <br>.
                        if (!string.IsNullOrWhiteSpace(t))
                            sb.AppendLine(t.Trim());
                        break;

                    case Table nested:
                        var nestedSb = new StringBuilder();
                        // A nested table is rendered into its own builder, and its pipes are
                        // escaped so they do not split the outer row into extra columns.
                        ConvertTable(nested, nestedSb, tableDepth);
                        sb.Append(nestedSb.ToString().Replace("|", "\\|"));
                        break;
                }
            }
            // Trimming drops the trailing newline of the last paragraph, so no <br> is left at the
            // end of the cell.
            return sb.ToString().Trim();
        }

        // ── Alignment detection ───────────────────────────────────────────────────
        private static string GetColumnAlignment(TableCell cell)
        {
            // Only the first paragraph's justification decides a cell's alignment; a cell without
            // one, or with any other justification such as both, returns "none".
            var para = cell.Elements<Paragraph>().FirstOrDefault();
            if (para?.ParagraphProperties?.Justification?.Val == null) return "none";
            var jc = para.ParagraphProperties.Justification.Val;
            if (jc == JustificationValues.Center) return "center";
            if (jc == JustificationValues.Right) return "right";
            if (jc == JustificationValues.Left) return "left";
            return "none";
        }

        // ── List prefix detection ─────────────────────────────────────────────────
        /// <summary>
        /// Cross-references numberingId/level against the NumberingDefinitionsPart
        /// to determine if the paragraph is a bullet list or an ordered list,
        /// and returns the correct indented prefix.
        /// </summary>
        private string GetListPrefix(ParagraphProperties props)
        {
            // Without numbering properties on the paragraph or a numbering part in the package,
            // the paragraph is not treated as a list item.
            if (props == null || _numbering == null) return string.Empty;

            var numProps = props.NumberingProperties;
            if (numProps == null) return string.Empty;

            // Indentation is two spaces per level, so level 2 gives four spaces before the marker.
            int ilvl = numProps.NumberingLevelReference?.Val?.Value ?? 0;
            string indent = new string(' ', ilvl * 2);
            // The numbering id is compared as a string against each numbering instance's id.
            string numId = numProps.NumberingId?.Val?.Value.ToString();

            if (numId == null) return string.Empty;

            // Find NumberingInstance → AbstractNum → Level format
            var instance = _numbering.Numbering?.Elements<NumberingInstance>()
                .FirstOrDefault(n => n.NumberID?.Value.ToString() == numId);

            // When no instance matches, -1 is used, which is meant to find no abstract definition
            // and so leads to a bullet.
            int abstractNumId = instance?.AbstractNumId?.Val?.Value ?? -1;
            var absNum = _numbering.Numbering?.Elements<AbstractNum>()
                .FirstOrDefault(a => a.AbstractNumberId?.Value == abstractNumId);

            // Within the abstract definition, the level whose index equals this paragraph's level
            // supplies the number format.
            var level = absNum?.Elements<Level>()
                .FirstOrDefault(l => l.LevelIndex?.Value == ilvl);

            var numFmt = level?.NumberingFormat?.Val;

            // A missing format, bullet or none all give "- "; any other format is treated as
            // ordered.
            bool isBullet = numFmt == null
                         || numFmt.Value == NumberFormatValues.Bullet
                         || numFmt.Value == NumberFormatValues.None;

            // Ordered items always use "1. ", which Markdown renderers number in sequence within
            // one list.
            return isBullet ? indent + "- " : indent + "1. ";
        }

        // ── Footnote / Endnote ────────────────────────────────────────────────────
        private string ConvertFootnoteRef(FootnoteReference fnRef)
        {
            // References with no id, or documents without a footnotes part, add nothing to the
            // text or the buffer.
            if (fnRef.Id?.Value == null || _footnotesPart == null) return string.Empty;
            string id = fnRef.Id.Value.ToString();

            var footnote = _footnotesPart.Footnotes?
                .Elements<Footnote>()
                .FirstOrDefault(f => f.Id?.Value.ToString() == id);

            if (footnote == null) return string.Empty;

            // A footnote's paragraphs are converted and joined with single spaces, because a GFM
            // footnote definition here takes one line.
            string content = string.Join(" ", footnote.Elements<Paragraph>()
                .Select(p => ConvertInlineContent(p).Trim())
                .Where(t => !string.IsNullOrEmpty(t)));

            // The definition is written at the end of the document, while the marker returned
            // below stays inline where the reference was.
            _footnoteBuffer.Add($"[^{id}]: {content}");
            return $"[^{id}]";
        }

        private string ConvertEndnoteRef(EndnoteReference enRef)
        {
            // Same flow as ConvertFootnoteRef, but reading the endnotes part and filling the
            // endnote buffer.
            if (enRef.Id?.Value == null || _endnotesPart == null) return string.Empty;
            // The "en" prefix keeps endnote labels apart from footnote labels; endnote 3 becomes
            // [^en3] while footnote 3 stays [^3].
            string id = enRef.Id.Value.ToString();
            // Prefix endnote IDs to avoid collision with footnote IDs in GFM
            string mdId = "en" + id;

            var endnote = _endnotesPart.Endnotes?
                .Elements<Endnote>()
                .FirstOrDefault(e => e.Id?.Value.ToString() == id);

            if (endnote == null) return string.Empty;

            // Endnote paragraphs are flattened to one line, as footnotes are.
            string content = string.Join(" ", endnote.Elements<Paragraph>()
                .Select(p => ConvertInlineContent(p).Trim())
                .Where(t => !string.IsNullOrEmpty(t)));

            _endnoteBuffer.Add($"[^{mdId}]: {content}");
            return $"[^{mdId}]";
        }

        // ── Images ────────────────────────────────────────────────────────────────
        private string ConvertDrawing(Drawing drawing)
        {
            // Alt text
            var docProps = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>().FirstOrDefault();
            // The alt text uses the drawing's description, then its name, then the word "image".
            string alt = docProps?.Description?.Value
                      ?? docProps?.Name?.Value
                      ?? "image";

            // Blip embed
            var blip = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().FirstOrDefault();
            // The blip's embed attribute is the relationship id of the image part; it is null when
            // no blip is found.
            string relId = blip?.Embed?.Value;

            return BuildImageMarkdown(alt, relId);
        }

        private string ConvertLegacyPicture(DocumentFormat.OpenXml.Wordprocessing.Picture pict)
        {
            // Older VML pictures name their image part through the image data's relationship id
            // and have no alt text, so "image" is used.
            var imgData = pict.Descendants<DocumentFormat.OpenXml.Vml.ImageData>().FirstOrDefault();
            string relId = imgData?.RelationshipId?.Value;
            return BuildImageMarkdown("image", relId);
        }

        private string BuildImageMarkdown(string alt, string relId)
        {
            // If the relationship cannot be resolved, the link points at the plain name "image"
            // and the counter does not advance.
            string fileName = "image";

            if (relId != null)
            {
                try
                {
                    // The extension is taken from the part's URI, so a resolved PNG part gives a
                    // name such as image2.png.
                    var part = _doc.MainDocumentPart.GetPartById(relId);
                    string ext = Path.GetExtension(part.Uri.ToString());
                    _imageCounter++;
                    // The counter advances before extraction, so a failure while writing the file
                    // still uses up that number.
                    fileName = $"image{_imageCounter}{ext}";

                    // Optionally extract the image bytes to disk
                    if (ExtractImagesDirectory != null)
                    {
                        // The directory is created when missing, and an existing file with the
                        // same name is overwritten by File.Create.
                        Directory.CreateDirectory(ExtractImagesDirectory);
                        string dest = Path.Combine(ExtractImagesDirectory, fileName);
                        using (var src = part.GetStream())
                        using (var dst = File.Create(dest))
                            src.CopyTo(dst);
                    }
                }
                catch { /* ignore broken refs */ }
            }

            // GFM image syntax — src is a relative filename; caller adjusts as needed
            return $"![{alt}]({fileName})";
        }

        // ── Style / property helpers ──────────────────────────────────────────────

        /// <summary>Resolves Word heading style IDs to an integer heading level.</summary>
        private static int GetHeadingLevel(string styleId)
        {
            // Returns 0 for no heading; non-zero values become that many '#' characters in
            // ConvertParagraph.
            if (string.IsNullOrEmpty(styleId)) return 0;

            // Standard Word/LibreOffice IDs are "Heading1" … "Heading9"
            var m = Regex.Match(styleId, @"[Hh]eading(\d)", RegexOptions.IgnoreCase);
            // The pattern captures a single digit anywhere in the id, so "Heading3" gives 3.
            if (m.Success && int.TryParse(m.Groups[1].Value, out int lvl))
                return lvl;

            // "Title" → H1, "Subtitle" → H2
            if (styleId.Equals("Title", StringComparison.OrdinalIgnoreCase)) return 1;
            // Title and Subtitle are matched only as whole ids, ignoring case.
            if (styleId.Equals("Subtitle", StringComparison.OrdinalIgnoreCase)) return 2;

            return 0;
        }

        /// <summary>
        /// Paragraph styles that make ConvertParagraph write a fenced code block, matched as whole
        /// ids, ignoring case.
        /// </summary>
        private static bool IsCodeStyle(string styleId)
        {
            if (string.IsNullOrEmpty(styleId)) return false;
            var ids = new[] { "Code", "CodeBlock", "HTML Preformatted", "Verbatim" };
            return ids.Any(s => styleId.Equals(s, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Detects run fonts that mark inline code, for ConvertRun.
        /// </summary>
        private static bool IsMonospaceFont(RunProperties props)
        {
            if (props?.RunFonts == null) return false;
            // The ASCII font is used when set; the high-ANSI font is read only when the ASCII
            // attribute is absent.
            string font = props.RunFonts.Ascii != null
                       ? props.RunFonts.Ascii.Value
                       : props.RunFonts.HighAnsi?.Value;
            if (font == null) return false;
            font = font.ToLowerInvariant();
            // Matching is by substring on the lower-cased name, so "DejaVu Sans Mono" matches
            // through "mono".
            return font.Contains("courier")
                || font.Contains("consolas")
                || font.Contains("mono")
                || font.Contains("lucida console")
                || font.Contains("source code");
        }

        /// <summary>Detect a horizontal rule encoded as a bottom paragraph border.</summary>
        private static bool IsHorizontalRule(ParagraphProperties props)
        {
            if (props?.ParagraphBorders == null) return false;
            var bottom = props.ParagraphBorders.BottomBorder;
            // Any bottom border style other than none or nil counts.
            return bottom != null
                && bottom.Val != null
                && bottom.Val.Value != BorderValues.None
                && bottom.Val.Value != BorderValues.Nil;
        }

        /// <summary>
        /// True only when the toggle carries an explicit false value; a bare element with no value
        /// means the property is on.
        /// </summary>
        private static bool IsSuppressed(OnOffType toggle) => toggle.Val != null && !toggle.Val.Value;

        /// <summary>Returns the colour in hex (no #) or null if black/default.</summary>
        private static string GetColorHex(RunProperties props)
        {
            // The returned hex string is placed straight after '#' in the colour span that
            // ConvertRun builds.
            if (props == null) return null;

            // A highlight takes precedence over the font colour, so highlighted red text gets the
            // highlight's hex instead.
            if (props.Highlight != null && props.Highlight.Val != null && props.Highlight.Val.Value != HighlightColorValues.None)
                return HighlightToHex(props.Highlight.Val.Value);

            if (props.Color?.Val?.Value is string colorStr)
            {
                // "auto" and pure black are treated as default colour and give no span; any other
                // value must be exactly six hex digits.
                if (!string.IsNullOrEmpty(colorStr) && colorStr != "auto"
                    && colorStr != "000000"
                    && Regex.IsMatch(colorStr, "^[0-9A-Fa-f]{6}$"))
                    return colorStr;
            }

            return null;
        }

        /// <summary>
        /// Returns the hex string used for each named highlight; names not listed here, and none,
        /// give null, so no colour span is written.
        /// </summary>
        private static string HighlightToHex(HighlightColorValues hv)
        {
            // Map named highlight colours to hex. GFM has no native highlight,
            // so highlights are emitted as text colour.
            if (hv == HighlightColorValues.Yellow) return "FFFF00";
            if (hv == HighlightColorValues.Green) return "00FF00";
            if (hv == HighlightColorValues.Cyan) return "00FFFF";
            if (hv == HighlightColorValues.Magenta) return "FF00FF";
            if (hv == HighlightColorValues.Blue) return "0000FF";
            if (hv == HighlightColorValues.Red) return "FF0000";
            if (hv == HighlightColorValues.DarkBlue) return "00008B";
            if (hv == HighlightColorValues.DarkCyan) return "008B8B";
            if (hv == HighlightColorValues.DarkGreen) return "006400";
            if (hv == HighlightColorValues.DarkMagenta) return "8B008B";
            if (hv == HighlightColorValues.DarkRed) return "8B0000";
            if (hv == HighlightColorValues.DarkYellow) return "808000";
            if (hv == HighlightColorValues.DarkGray) return "A9A9A9";
            if (hv == HighlightColorValues.LightGray) return "D3D3D3";
            return null;
        }

        // ── Markdown escaping ─────────────────────────────────────────────────────
        /// <summary>
        /// Escape characters that have special meaning in Markdown so they render
        /// as literal characters rather than being interpreted as formatting.
        /// </summary>
        private static readonly Regex _mdEscape = new Regex(
            // IMPORTANT: Do NOT escape plain '.' here — it's not special in Markdown
            // but escaping it produces spurious backslashes in numbers and filenames.
            @"([\\`*_{}\[\]()#+\-!|<])",
            RegexOptions.Compiled);

        /// <summary>
        /// Every matched character gets a backslash in front, so "a*b" becomes "a\*b" and "x|y"
        /// becomes "x\|y".
        /// </summary>
        private static string EscapeMarkdown(string text)
            => _mdEscape.Replace(text, @"\$1");

        // Keeps leading and trailing whitespace outside the emphasis markers.
        private static string WrapEmphasis(string text, string marker)
        {
            // Text that is empty or all whitespace is returned unchanged, because a marker pair
            // with nothing between them would not render as emphasis.
            string core = text.Trim();
            if (core.Length == 0) return text;
            int lead = text.Length - text.TrimStart().Length;
            // With text "  bold " and "**", lead is 2, so the result is "  **bold** ".
            return text.Substring(0, lead) + marker + core + marker + text.Substring(lead + core.Length);
        }

        // ── Blank-line normalisation ──────────────────────────────────────────────
        private static string NormalizeBlankLines(string md)
        {
            // Collapse 3+ consecutive blank lines down to 2
            md = Regex.Replace(md, @"(\r?\n){3,}", "\n\n");
            // By this point every run of three or more line breaks has become exactly two, leaving
            // one blank line; for example "a\n\n\n\nb" becomes "a\n\nb".
            return md.Trim() + "\n";
        }
    }
}
