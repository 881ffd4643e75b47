/*
 * Fills the theme, styles, font table, header and footer parts of a Word package with fixed
 * content, and none of it depends on report data. Each Generate...PartContent method replaces the
 * root element of the part it is given and reads no other part. The theme and the styles share
 * colours: the red C0504D is the theme's Accent2 and is also written literally into the heading
 * styles and the table style, so changing the colour in one place means changing it in the others.
 * CreateParagraphStyle builds all four heading-like styles on top of Normal. The two placeholder
 * helpers supply the theme's format scheme.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;

namespace SOLRETOR.Business.Reporting.ConcreteGenerators
{
	public partial class DocxReportGenerator : BaseReportGenerator
	{
		/// <summary>
		/// The Office colour theme; Accent2 is the red the coloured filter cells take their fill from.
		/// </summary>
		private void GenerateThemePartContent(ThemePart themePart)
		{
			// Accent2 holds C0504D. The same value appears literally in SpecialHeading1,
			// SpecialHeader3 and the LightList-Accent2 borders, and the table header shading names
			// it both as Fill and as ThemeFill Accent2, so these values must stay equal.
			A.ColorScheme colorScheme = new A.ColorScheme(
				new A.Dark1Color(new A.SystemColor() { Val = A.SystemColorValues.WindowText, LastColor = "000000" }),
				new A.Light1Color(new A.SystemColor() { Val = A.SystemColorValues.Window, LastColor = "FFFFFF" }),
				new A.Dark2Color(new A.RgbColorModelHex() { Val = "1F497D" }),
				new A.Light2Color(new A.RgbColorModelHex() { Val = "EEECE1" }),
				new A.Accent1Color(new A.RgbColorModelHex() { Val = "4F81BD" }),
				new A.Accent2Color(new A.RgbColorModelHex() { Val = "C0504D" }),
				new A.Accent3Color(new A.RgbColorModelHex() { Val = "9BBB59" }),
				new A.Accent4Color(new A.RgbColorModelHex() { Val = "8064A2" }),
				new A.Accent5Color(new A.RgbColorModelHex() { Val = "4BACC6" }),
				new A.Accent6Color(new A.RgbColorModelHex() { Val = "F79646" }),
				new A.Hyperlink(new A.RgbColorModelHex() { Val = "0000FF" }),
				new A.FollowedHyperlinkColor(new A.RgbColorModelHex() { Val = "800080" })) { Name = "Office" };

			// Cambria (major) and Calibri (minor) are also listed in the font table. The East
			// Asian and complex-script slots are written with empty typefaces.
			A.FontScheme fontScheme = new A.FontScheme(
				new A.MajorFont(new A.LatinFont() { Typeface = "Cambria" }, new A.EastAsianFont() { Typeface = "" }, new A.ComplexScriptFont() { Typeface = "" }),
				new A.MinorFont(new A.LatinFont() { Typeface = "Calibri" }, new A.EastAsianFont() { Typeface = "" }, new A.ComplexScriptFont() { Typeface = "" })) { Name = "Office" };

			// The schema asks for three entries in each list; plain solid fills and lines are enough.
			A.FormatScheme formatScheme = new A.FormatScheme(
				new A.FillStyleList(SolidPlaceholderFill(), SolidPlaceholderFill(), SolidPlaceholderFill()),
				new A.LineStyleList(SolidPlaceholderLine(), SolidPlaceholderLine(), SolidPlaceholderLine()),
				new A.EffectStyleList(
					new A.EffectStyle(new A.EffectList()),
					new A.EffectStyle(new A.EffectList()),
					new A.EffectStyle(new A.EffectList())),
				new A.BackgroundFillStyleList(SolidPlaceholderFill(), SolidPlaceholderFill(), SolidPlaceholderFill())) { Name = "Office" };

			// ThemeElements, ObjectDefaults and ExtraColorSchemeList are appended in the order the
			// DrawingML theme schema requires.
			themePart.Theme = new A.Theme(
				new A.ThemeElements(colorScheme, fontScheme, formatScheme),
				new A.ObjectDefaults(),
				new A.ExtraColorSchemeList()) { Name = "Office Theme" };
		}

		/// <summary>
		/// PhColor makes the fill take the colour of whatever refers to the style. A new element is
		/// built on each call because an OpenXml element can have only one parent, so one instance
		/// cannot fill several slots.
		/// </summary>
		private A.SolidFill SolidPlaceholderFill()
		{
			return new A.SolidFill(new A.SchemeColor() { Val = A.SchemeColorValues.PhColor });
		}

		/// <summary>
		/// Outline width is in EMUs: 9525 / 12700 EMUs per point gives 0.75 pt.
		/// </summary>
		private A.Outline SolidPlaceholderLine()
		{
			return new A.Outline(SolidPlaceholderFill()) { Width = 9525 };
		}

		/// <summary>
		/// Defines the style ids the body uses: paragraph styles Title, SpecialHeading1, Heading2 and
		/// SpecialHeader3, and table style LightList-Accent2 (header row filled with Accent2).
		/// </summary>
		private void GenerateStyleDefinitionsPartContent(StyleDefinitionsPart styleDefinitionsPart)
		{
			// Font sizes are in half-points, so "22" is 11 pt. Spacing is in twentieths of a
			// point, so After "200" is 10 pt. Line "276" with the Auto rule is 276/240 = 1.15
			// lines.
			Styles styles = new Styles(
				new DocDefaults(
					new RunPropertiesDefault(new RunPropertiesBaseStyle(
						new RunFonts() { Ascii = "Calibri", HighAnsi = "Calibri", ComplexScript = "Times New Roman" },
						new FontSize() { Val = "22" },
						new FontSizeComplexScript() { Val = "22" })),
					new ParagraphPropertiesDefault(new ParagraphPropertiesBaseStyle(
						new SpacingBetweenLines() { After = "200", Line = "276", LineRule = LineSpacingRuleValues.Auto }))));

			// Every style from CreateParagraphStyle names "Normal" in BasedOn and
			// NextParagraphStyle, so this StyleId must not change.
			styles.Append(new Style(
				new StyleName() { Val = "Normal" },
				new PrimaryStyle()) { Type = StyleValues.Paragraph, StyleId = "Normal", Default = true });

			// Title has no outline level and is not bold; "52" half-points is 26 pt.
			styles.Append(CreateParagraphStyle("Title", "Title", "17365D", "52", false, null));
			// Outline levels 0, 1 and 2 place these styles at levels 1 to 3 of the document
			// outline. "32" is 16 pt.
			styles.Append(CreateParagraphStyle("SpecialHeading1", "Special Heading 1", "C0504D", "32", true, 0));
			// "26" is 13 pt, in Accent1 blue rather than the red of the special headings.
			styles.Append(CreateParagraphStyle("Heading2", "heading 2", "4F81BD", "26", true, 1));
			// "22" is 11 pt, the body size, so only bold and the red colour set this style apart.
			styles.Append(CreateParagraphStyle("SpecialHeader3", "Special Header 3", "C0504D", "22", true, 2));

			// TableNormal is the default table style and the base of LightList-Accent2. Its left
			// and right cell margins of 108 twips are 108/1440 = 0.075 in, with no top or bottom
			// margin.
			styles.Append(new Style(
				new StyleName() { Val = "Normal Table" },
				new UIPriority() { Val = 99 },
				new SemiHidden(),
				new StyleTableProperties(
					new TableIndentation() { Width = 0, Type = TableWidthUnitValues.Dxa },
					new TableCellMarginDefault(
						new TopMargin() { Width = "0", Type = TableWidthUnitValues.Dxa },
						new TableCellLeftMargin() { Width = 108, Type = TableWidthValues.Dxa },
						new BottomMargin() { Width = "0", Type = TableWidthUnitValues.Dxa },
						new TableCellRightMargin() { Width = 108, Type = TableWidthValues.Dxa }))) { Type = StyleValues.Table, StyleId = "TableNormal", Default = true });

			// Border sizes are in eighths of a point: 8U gives 1 pt outer borders and 4U gives 0.5
			// pt inner ones. A band size of 1 makes every row and every column its own band. The
			// FirstRow override sets bold white text on an Accent2 fill, while the FirstColumn
			// override only adds bold.
			styles.Append(new Style(
				new StyleName() { Val = "Light List Accent 2" },
				new BasedOn() { Val = "TableNormal" },
				new StyleParagraphProperties(new SpacingBetweenLines() { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto }),
				new StyleTableProperties(
					new TableStyleRowBandSize() { Val = 1 },
					new TableStyleColumnBandSize() { Val = 1 },
					new TableBorders(
						new TopBorder() { Val = BorderValues.Single, Size = 8U, Space = 0U, Color = "C0504D" },
						new LeftBorder() { Val = BorderValues.Single, Size = 8U, Space = 0U, Color = "C0504D" },
						new BottomBorder() { Val = BorderValues.Single, Size = 8U, Space = 0U, Color = "C0504D" },
						new RightBorder() { Val = BorderValues.Single, Size = 8U, Space = 0U, Color = "C0504D" },
						new InsideHorizontalBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "C0504D" },
						new InsideVerticalBorder() { Val = BorderValues.Single, Size = 4U, Space = 0U, Color = "C0504D" })),
				new TableStyleProperties(
					new RunPropertiesBaseStyle(new Bold(), new Color() { Val = "FFFFFF", ThemeColor = ThemeColorValues.Background1 }),
					new TableStyleConditionalFormattingTableCellProperties(
						new Shading() { Val = ShadingPatternValues.Clear, Color = "auto", Fill = "C0504D", ThemeFill = ThemeColorValues.Accent2 })) { Type = TableStyleOverrideValues.FirstRow },
				new TableStyleProperties(
					new RunPropertiesBaseStyle(new Bold())) { Type = TableStyleOverrideValues.FirstColumn }) { Type = StyleValues.Table, StyleId = "LightList-Accent2" });

			// Assigning the Styles root replaces any content the part already had.
			styleDefinitionsPart.Styles = styles;
		}

		/// <summary>
		/// Every style built here keeps with the next paragraph and has 12 pt before and 6 pt after
		/// (240 and 120 twentieths of a point). Children are appended in the schema's sequence:
		/// KeepNext, spacing, then outline level.
		/// </summary>
		private Style CreateParagraphStyle(string styleId, string name, string color, string fontSize, bool bold, int? outlineLevel)
		{
			StyleParagraphProperties paragraphProperties = new StyleParagraphProperties(
				new KeepNext(),
				new SpacingBetweenLines() { Before = "240", After = "120" });
			// A null outlineLevel leaves the style out of the document outline, as with Title.
			if (outlineLevel.HasValue)
			{
				paragraphProperties.Append(new OutlineLevel() { Val = outlineLevel.Value });
			}

			// Run properties follow the schema sequence: bold, then colour, then size, then
			// complex-script size.
			StyleRunProperties runProperties = new StyleRunProperties();
			if (bold)
			{
				runProperties.Append(new Bold());
			}
			// The colour is a literal hex value with no theme link, so editing the theme does not
			// change it.
			runProperties.Append(new Color() { Val = color });
			runProperties.Append(new FontSize() { Val = fontSize });
			runProperties.Append(new FontSizeComplexScript() { Val = fontSize });

			// NextParagraphStyle "Normal" makes the paragraph typed after a heading return to body
			// text.
			return new Style(
				new StyleName() { Val = name },
				new BasedOn() { Val = "Normal" },
				new NextParagraphStyle() { Val = "Normal" },
				new PrimaryStyle(),
				paragraphProperties,
				runProperties) { Type = StyleValues.Paragraph, StyleId = styleId };
		}

		/// <summary>
		/// These are the typefaces named by the document defaults (Calibri, and Times New Roman for
		/// complex script) and by the theme (Cambria, Calibri).
		/// </summary>
		private void GenerateFontTablePartContent(FontTablePart fontTablePart)
		{
			fontTablePart.Fonts = new Fonts(
				new Font() { Name = "Calibri" },
				new Font() { Name = "Times New Roman" },
				new Font() { Name = "Cambria" });
		}

		/// <summary>
		/// The footer of every page (FooterReference "rId10"): the page number, centred.
		/// </summary>
		private void GenerateFooterPartContent(FooterPart footerPart)
		{
			// The "1" inside the PAGE field is only its stored result; the field shows the number
			// of each page.
			footerPart.Footer = new Footer(
				new Paragraph(
					new ParagraphProperties(new Justification() { Val = JustificationValues.Center }),
					new SimpleField(new Run(new Text("1"))) { Instruction = " PAGE " }));
		}

		/// <summary>
		/// The header of every page (HeaderReference "rId9"): the report title, right-aligned.
		/// </summary>
		private void GenerateHeaderPartContent(HeaderPart headerPart)
		{
			// The header text is a fixed literal, the same on every page.
			headerPart.Header = new Header(
				new Paragraph(
					new ParagraphProperties(new Justification() { Val = JustificationValues.Right }),
					new Run(new Text("Translation Report"))));
		}
	}
}
