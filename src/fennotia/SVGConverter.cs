/*
 * Renders a parsed patient report as SVG markup for a single report page, built entirely by string
 * concatenation. GenerateSVGData replaces the tooth layout in SVGData, moves its stored y
 * coordinates up by PreProcessingOffset, parses the JSON into the static _reportData, and then
 * runs _DrawSvgContent under the invariant culture. _DrawSvgContent stacks a header block from
 * _DrawReportInfos, a feature block from _DrawFeaturesReportSvg and a page counter inside one
 * page-sized svg element, using the static AccumulatedHeight to place the feature block below the
 * header. The feature view layers tooth outlines, tooth labels and per-tooth markers, looked up by
 * two-digit tooth numbers (11 to 48) in SVGData and in the report data. Some markers depend on
 * flags that earlier drawing steps write into SVGData, and most layout values are public static
 * fields shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace fennotia
{
    /// <summary>
    /// Upper and lower arch are told apart throughout by the tooth number: values below 30 take the
    /// upper-arch lists and dictionaries, all others the lower ones. Most layout numbers below are
    /// public static, so a change made through one instance moves the drawing of every instance.
    /// </summary>
    public class SVGConverter : ISVGConverter
    {
        private readonly bool _exportToothMovementInfo;
        /// <summary>
        /// Static, so the parsed report is shared by all instances; each GenerateSVGData call
        /// replaces it.
        /// </summary>
        private static CyvanexPatientReportInfoData _reportData;
        private string _htmlContent;
        /// <summary>
        /// Off by default and only changed through SupportSpaceFeature. When on, the titles read
        /// "IPR and Spaces Report", _DrawIprLegendIcons adds a second legend row, and
        /// DrawIprPolyLine also labels negative IPR values below -0.2, in blue.
        /// </summary>
        private bool _supportSpaceFeature = false;

        /// <summary>
        /// Base y of the lower edge of the header area. _DrawReportInfos copies it into a local
        /// before adding its extra offset, so this static value stays unchanged between calls; with
        /// the default 450 the header separator lands at 550.
        /// </summary>
        public static float LowerLinePos = 450;
        public static float MarginLeft = 100;
        public static float PageWidth = 2100; // A4 paper size
        public static float PageHeight = 2970; // A4 paper size
        public static float TableCellHeight = 60;
        public static float TableCellWidth = 110;
        public static float FirstColumnWidth = 140;
        public static float CornerRadius = 10;
        public static float TableMarginTop = 50;
        /// <summary>
        /// Running y position shared between drawing steps. _DrawSvgContent sets it to 0,
        /// _DrawReportInfos adds 600 plus any extra box offset, and the feature block is then
        /// placed at that y. Being static, two conversions running at the same time on different
        /// instances would write to the same value.
        /// </summary>
        public static float AccumulatedHeight = 0;

        /// <summary>
        /// Holds the tooth outline paths, center points, tilt tables and the pontic and
        /// missing-tooth flags for one conversion. GenerateSVGData replaces it, so the positions
        /// and flags read by the drawing methods come from the current call.
        /// </summary>
        public  SVGDataInfo SVGData;
        /// <summary>
        /// Amount subtracted from every stored y coordinate by PreProcessingPositionInfo. Fixed y
        /// values elsewhere are written as a number minus this offset so they stay aligned with the
        /// shifted points; for example the upper pontic line target is 1195 - 850 = 345 and the
        /// side captions sit at 850 - 445 = 405.
        /// </summary>
        public static float PreProcessingOffset = 850;

        private string _htmlHeader = "<!DOCTYPE html>\n" +
        "<html lang=\"en\">\n" +
        "<head>\n" +
        "<meta charset=\"UTF-8\">\n" +
        "<title>Report</title>\n";
        private string _htmlStyle = "<style> \n";
        private string _htmlStyleEnd = "</style>\n";
        private string _htmlHeaderEnd = "</head>\n" +
            "<body>\n";
        private readonly string patientInfoHtmlStr = "";
        private string _iprInfoHtmlStr = "";
        private string _movementInfoHtmlStr = "";
        private string _htmlTail = "</body>\n" +
                "</html>";
        /// <summary>
        /// Base radius of the P circles. The drawing code moves the circle left by half of it and
        /// then right by 5, so with 10 a plain P lands on the tooth center x (x - 5 + 5 = x).
        /// </summary>
        private float _ponticRadius = 10;

        /// <summary>
        /// When false, _DrawPageCountInfo returns an empty string and no page counter is drawn.
        /// </summary>
        private bool _enablePageCounting = true;
        private bool _enablePageTitle = true;
        private bool _showUserName = true;
        private bool _showUserAccount = true;
        private bool _showVersion = true;
        private bool _showCyvaNexLogo = true;

        /// <summary>
        /// Copies the five report options from config. EnablePageCounting, EnablePageTitle and
        /// SupportSpaceFeature keep their field defaults until set through the properties.
        /// </summary>
        public SVGConverter(ReportConfig config)
        {
            _exportToothMovementInfo = config.ExportToothMovementInfo;
            _showUserName = config.ShowUserName;
            _showUserAccount = config.ShowUserAccount;
            _showVersion = config.ShowVersion;
            _showCyvaNexLogo = config.ShowCyvaNexLogo;
        }

        /// <summary>
        /// Plain field accessors. The drawing methods read the fields at draw time, so a value set
        /// here takes effect on the next GenerateSVGData call.
        /// </summary>
        public string HtmlContent { get => _htmlContent; set => _htmlContent = value; }
        public bool EnablePageCounting { get => _enablePageCounting; set => _enablePageCounting = value; }
        public bool EnablePageTitle { get => _enablePageTitle; set => _enablePageTitle = value; }
        public bool ShowUserName { get => _showUserName; set => _showUserName = value; }
        public bool ShowUserAccount { get => _showUserAccount; set => _showUserAccount = value; }
        public bool ShowVersion { get => _showVersion; set => _showVersion = value; }
        public bool ShowCyvaNexLogo { get => _showCyvaNexLogo; set => _showCyvaNexLogo = value; }
        public bool SupportSpaceFeature { get => _supportSpaceFeature; set => _supportSpaceFeature = value; }

        /// <summary>
        /// Returns an empty list when jsonString is null or empty or when parsing yields null;
        /// otherwise a list holding one complete SVG document for the single report page.
        /// </summary>
        public List<string> GenerateSVGData(string jsonString)
        {
            // A fresh SVGDataInfo each call keeps the coordinate shift below from piling up across
            // calls. It also clears the pontic and missing-tooth flags set while drawing.
            SVGData = new SVGDataInfo();
            // Runs on the new SVGData before parsing, so the shift is applied even when the method
            // then returns an empty list; the next call discards that SVGData anyway.
            PreProcessingPositionInfo(PreProcessingOffset);

            // _reportData is static and shared across all instances, so it is cleared first: an
            // empty jsonString gives the empty list below instead of the last call's report.
            _reportData = null;
            if(!string.IsNullOrEmpty(jsonString))
            {
                _reportData = ReportUtil.ReadPatientReportDataJson(jsonString);
            }
            if (_reportData == null)
            {
                return new List<string>();
            }
            // SVG numbers and the report's values use '.' as decimal mark whatever the machine's
            // culture; the caller's culture is restored afterwards.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            try
            {
                // The finally block restores the caller's culture even when drawing throws.
                return _DrawSvgContent();
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Assembles one page: an outer page-sized svg holding the header block, the feature block
        /// and the page counter, each as a nested svg element. The result list always has exactly
        /// one entry.
        /// </summary>
        private List<string> _DrawSvgContent()
        {
            var resultStrs = new List<string>();
            // Both counters stay 1 here, so the page counter prints page 1 of 1.
            var totalPageCount = 1;
            var currentPageCount = 1;
            StringBuilder svgDataBuilder = new StringBuilder();
            // With the default sizes this opens a 2100 by 2970 element; the numbers are written
            // with '.' decimals because the invariant culture is active.
            svgDataBuilder.AppendLine("<svg width=\"" + PageWidth + "\" height=\"" + PageHeight + "\" xmlns=\"http://www.w3.org/2000/svg\">");
            // 第一部分 Report info
            AccumulatedHeight = 0;
            // The report header height is only known after _DrawReportInfos runs, because that
            // call adds to AccumulatedHeight. So the position is recorded first, the body is
            // appended, and the opening <svg> tag is inserted back at that position. Building the
            // tag before the call would read the height left over from the previous step.
            var insertPos = svgDataBuilder.Length;
            svgDataBuilder.Append(_DrawReportInfos(_showCyvaNexLogo));
            // The header svg has no y attribute, so it starts at the top of the page, and its
            // height is the header height just computed, 600 when the info box needs no extra
            // room.
            string headerSvgString = $"<svg width=\"{PageWidth}\" height=\"{AccumulatedHeight}\">\n";
            svgDataBuilder.Insert(insertPos, headerSvgString);
            svgDataBuilder.AppendLine("</svg>");

            // 第二部分 Feature View
            insertPos = svgDataBuilder.Length;
            svgDataBuilder.Append(_DrawFeaturesReportSvg());
            // The feature block starts right under the header, at y = AccumulatedHeight, and is
            // PageHeight - 200 = 2770 units tall by default; with a 600 header its contents begin
            // at y 600 on the page.
            var resultStr = $"<svg width=\"{PageWidth}\" height=\"{PageHeight - 200}\" y=\"{AccumulatedHeight}\">\n";
            svgDataBuilder.Insert(insertPos, resultStr);
            svgDataBuilder.AppendLine("</svg>");

            // The counter svg is 60 tall at y = 2970 - 60 = 2910, so its text baseline, 30 inside
            // it, falls at 2940.
            svgDataBuilder.AppendLine(_DrawPageCountInfo(totalPageCount, 1, 60, PageHeight - 60));

            // Closes the outer page element; the two nested blocks were each closed right after
            // their contents.
            svgDataBuilder.AppendLine("</svg>");
            resultStrs.Add(svgDataBuilder.ToString());

            return resultStrs;
        }

        /// <summary>
        /// Draws the logo, date, title, the right-aligned info box, the patient and user lines, and
        /// the separator. Adds the header's height to AccumulatedHeight.
        /// </summary>
        private string _DrawReportInfos(bool showCyvanexLogo = true)
        {
            // The header is built by appending to one string, and the shapes are listed in paint
            // order, so later ones draw over earlier ones.
            var svgData = "";

            // Labels of the info box, in the same order as infoContentsList below. Setup Version
            // is only present when _showVersion is set, which moves every later row down by one
            // index; upperStageIndex relies on this order.
            var infoTipsList = new List<string>();
            if (_showVersion)
            {
                infoTipsList.Add("Setup Version");
            }
            infoTipsList.Add("Upper Stages");
            infoTipsList.Add("Lower Stages");
            infoTipsList.Add("Dental Notation");
            // Values for the info box, index-aligned with infoTipsList, so row i prints
            // infoTipsList[i] next to infoContentsList[i].
            var infoContentsList = new List<string>();
            if (_showVersion)
            {
                infoContentsList.Add(_reportData.PatientReportInfoData.VersionString);
            }
            // Stage lists become compact ranges, e.g. stages 1, 2, 3 and 5 print as "1-3, 5", and
            // a null or empty list prints "Not Selected".
            infoContentsList.Add(ConvertArrayToStagesString(_reportData.PatientReportInfoData.ExportedUpperStages));
            infoContentsList.Add(ConvertArrayToStagesString(_reportData.PatientReportInfoData.ExportedLowerStages));
            infoContentsList.Add(_reportData.PatientReportInfoData.DentalNotationType);

            var parameterInfoList = new List<string>();
            if (_showVersion)
            {
                parameterInfoList.Add("Setup Version:" + _reportData.PatientReportInfoData.VersionString);
            }
            parameterInfoList.Add("Upper Stages:" + ConvertArrayToStagesString(_reportData.PatientReportInfoData.ExportedUpperStages));
            parameterInfoList.Add("Lower Stages:" + ConvertArrayToStagesString(_reportData.PatientReportInfoData.ExportedLowerStages));
            parameterInfoList.Add("Dental Notations:" + _reportData.PatientReportInfoData.DentalNotationType);
            var labelLenList = infoTipsList.Select(str => str.Length).ToList();
            var contentLenList = infoContentsList.Select(str => str.Length).ToList();
            var parameterLenList = parameterInfoList.Select(str => str.Length).ToList();
            var maxLength = parameterLenList.Max();

            // Box layout numbers. CELL_HEIGHT sets the row step (40 * 1.4 = 56) and the box height
            // (lines times 40 * 1.5 = 60); CELL_WIDTH is the padding added to the text width;
            // MAX_WIDTH caps the box width.
            var CELL_HEIGHT = 40;
            var CELL_WIDTH = 40;
            var MAX_WIDTH = 900;
            var TABLE_MARGIN_TOP = -20;
            var LOWER_LINE_POS = LowerLinePos;

            // Widths are estimates from _GetCharLength, not font metrics. For example "Dental
            // Notation" has 2 capitals, 12 lower-case letters and a space: 56 + 216 + 12 = 284,
            // the widest default label, which becomes the x offset of the value column.
            var labelMaxLen = SVGConverter._GetLongestLength(infoTipsList);
            var headerMaxLen = SVGConverter._GetLongestLength(infoContentsList);

            // 先拿到Max的
            var maxItemLen = labelMaxLen + headerMaxLen;
            // The box is as wide as the widest label plus the widest value plus 40, capped at 900.
            // Example: labels at 284 and a widest value "Not Selected" at 230 give 514, so the box
            // is 554 wide.
            var boxWidth = Math.Min(maxItemLen + CELL_WIDTH, MAX_WIDTH);
            var extraLineHeight = 0;

            // Until now, maxItemLen 代表的是单行答错能容纳的最大长度，可多行
            // 所以认为第一行是一定能容纳的
            var contentLineCount = 0;
            // Index of the Upper Stages value: 1 when the version row comes first, 0 otherwise;
            // Lower Stages is the entry after it.
            var upperStageIndex = _showVersion ? 1 : 0;
            var upperStageLength = SVGConverter._GetLength(infoContentsList[upperStageIndex]);
            var lowerStageLength = SVGConverter._GetLength(infoContentsList[upperStageIndex + 1]);

            var maxRowLen = 0f;
            var itemWidth = 0f;
            maxRowLen = boxWidth;
            // Width left for values after the label column. Without the cap it equals the widest
            // value plus 40, so no value wraps; in the example above it is 554 - 284 = 270, more
            // than 230. Only a capped box can split values over several lines.
            itemWidth = maxRowLen - labelMaxLen;
            // Every row except the two stage rows counts as one line; with four rows that adds 2.
            contentLineCount += infoTipsList.Count - 2;
            // Each stage row adds as many lines as its estimated width needs, e.g. a 600 wide
            // stage string over an item width of 270 takes Ceiling(2.22) = 3 lines.
            contentLineCount += (int) Math.Ceiling(upperStageLength/itemWidth);
            contentLineCount += (int) Math.Ceiling(lowerStageLength/itemWidth);

            // Box height is 60 per line plus half a line, and never less than one line per row.
            // Four single-line rows give 60 * 4.5 = 270; with both stage rows wrapping to 3 lines,
            // 8 lines give 60 * 8.5 = 510.
            var maxHeightV = Math.Max(CELL_HEIGHT * 1.5f * (contentLineCount + 0.5f),
                CELL_HEIGHT * 1.5f * (infoTipsList.Count + 0.5f));
            // Only a capped box pushes the lower header content down, by the box height minus 40
            // per row, e.g. 510 - 160 = 350 for the wrapped case above. An uncapped box leaves the
            // offset at 0.
            var extraPositionOffset = maxItemLen + CELL_WIDTH > MAX_WIDTH
                ? maxHeightV - CELL_HEIGHT * infoTipsList.Count
                : 0;

            // Added to the baseline of labels and single-line values; wrapped values use +6
            // instead.
            var BORDER_PADDING = 5;

            // 4 borders
            var tableStartPositionX = PageWidth - MarginLeft - boxWidth;
            // 额外高度
            LOWER_LINE_POS += extraPositionOffset;

            // The offset puts the box bottom at LOWER_LINE_POS + 20, since start + maxHeightV
            // = line - height + 20 + height. Its top grows upward as rows are added.
            var currentTableStartPosY = LOWER_LINE_POS - maxHeightV + CELL_HEIGHT/2;

            if(showCyvanexLogo)
            {
                // Logo in the top-left corner, at the page's left margin.
                svgData += DrawCyvaNexLogoIcon(MarginLeft, 20, 30);
            }
            // Right-aligned (text-anchor end) at x = 2100 - 100 = 2000, with its baseline 45 below
            // the given y.
            svgData += DrawDate(PageWidth - MarginLeft, 20);
            // Title
            svgData += DrawTitle(MarginLeft, 250);
            // AccumulatedHeight was reset to 0 by the caller, so it now equals the header height:
            // 600, or 950 with the 350 offset from the wrapped example. _DrawSvgContent uses it
            // both as the header svg height and as the feature block's y.
            AccumulatedHeight += 600 + extraPositionOffset;
            // 4 corner
            svgData += "<path d=\"M " + tableStartPositionX + " " + (currentTableStartPosY + 30) + " v -20 a 20, 20 0, 0, 1, 10, -10 h 20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            // Rounded corners of the info box. Each corner is a 20 long straight piece, a 10 by 10
            // arc and another 20 long piece, covering 30 units along each side; the path just
            // above is the top-left corner, and this one and the next two are top-right,
            // bottom-right and bottom-left.
            svgData += "<path d=\"M " + (tableStartPositionX + boxWidth - 30) + " " + currentTableStartPosY + " h 20 a 20, 20 0, 0, 1, 10, 10 v 20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            svgData += "<path d=\"M " + (tableStartPositionX + boxWidth) + " " + (currentTableStartPosY + maxHeightV - 30) + " v 20 a 20, 20 0, 0, 1, -10, 10 h -20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            svgData += "<path d=\"M " + (tableStartPositionX + 30) + " " + (currentTableStartPosY + maxHeightV) + " h -20 a 20, 20 0, 0, 1, -10, -10 v -20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            // 4 lines
            svgData += "<path d=\"M " + (tableStartPositionX + 50) + " " + currentTableStartPosY + " L " + (tableStartPositionX + boxWidth - 50) + " " + currentTableStartPosY + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";
            // The dashed edges start and end 50 units from each corner, leaving a 20 unit gap
            // after the 30 unit corner pieces. This path is the right edge; the one above is the
            // top edge and the next two are the bottom and left edges.
            svgData += "<path d=\"M " + (tableStartPositionX + boxWidth) + " " + (currentTableStartPosY + 50) + " L " + (tableStartPositionX + boxWidth) + " " + (currentTableStartPosY + maxHeightV - 50) + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";
            svgData += "<path d=\"M " + (tableStartPositionX + 50) + " " + (currentTableStartPosY + maxHeightV) + " L " + (tableStartPositionX + boxWidth - 50) + " " + (currentTableStartPosY + maxHeightV) + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";
            svgData += "<path d=\"M " + tableStartPositionX + " " + (currentTableStartPosY + 50) + " L " + tableStartPositionX + " " + (currentTableStartPosY + maxHeightV - 50) + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";

            // Extra height taken by wrapped rows so far; every later row is pushed down by it.
            double wrappedLinesHeight = 0;
            // Row i has its baseline at top + 56 * (i + 1) + 5 + wrappedLinesHeight, e.g. top + 61
            // for the first row and top + 117 for the second when nothing wrapped.
            for (var i = 0; i < infoTipsList.Count; ++i)
            {
                svgData +=
                    $"<text x=\"{tableStartPositionX + 50}\" y=\"{currentTableStartPosY + (CELL_HEIGHT * 1.4) * (i + 1) + BORDER_PADDING + wrappedLinesHeight}\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">{infoTipsList[i]}:</text> \n";

                // Splits the value greedily at the item width; a value that fits comes back as a
                // single piece.
                var contentSplitedStrs = _SplitStringByMaxLength(infoContentsList[i], itemWidth);

                // A wrapped value is written as one text element inside a group moved to the value
                // column; each piece is a tspan 56 below the previous one, the first at the group
                // origin.
                if (contentSplitedStrs.Count > 1)
                {
                    // 除首行外的文字换行
                    svgData +=
                        $"<g transform=\"translate({tableStartPositionX + labelMaxLen} {currentTableStartPosY + (CELL_HEIGHT * 1.4) * (i + 1) + wrappedLinesHeight + 6.0})\">\n"
                        + "<text fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"normal\" text-anchor=\"start\">\n";
                    for (var j = 0; j < contentSplitedStrs.Count; j++)
                    {
                        svgData += $"<tspan x=\"0\" y=\"{j * (CELL_HEIGHT * 1.4)}\">{_EscapeText(contentSplitedStrs[j])}</tspan>\n";
                    }
                    svgData += "</text>\n</g>\n";
                    // A value split into 3 pieces adds 2 * 56 = 112 to the offset of every
                    // following row.
                    wrappedLinesHeight += (contentSplitedStrs.Count - 1) * (CELL_HEIGHT * 1.4);
                }
                else
                {
                    // Single-line values sit in the same column as wrapped ones, at x = box left +
                    // labelMaxLen, and the value text starts with a space.
                    svgData += $"<text x=\"{tableStartPositionX + labelMaxLen}\" y=\"{currentTableStartPosY + (CELL_HEIGHT * 1.4) * (i + 1) + BORDER_PADDING + wrappedLinesHeight}\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"normal\" text-anchor=\"start\"> {_EscapeText(infoContentsList[i])}</text> \n";
                }
            }

            // Title
            svgData += DrawPatientNameAndId(MarginLeft, LOWER_LINE_POS - 90);
            // user info
            if(_showUserName)
            {
                // The icon circle spans from y to y + 32, with the user name text to its right.
                svgData += DrawUserIcon(MarginLeft, LOWER_LINE_POS - 60, 16);
            }
            // The mail line is skipped for a blank account. It takes the user line's y
            // (LOWER_LINE_POS - 60) when the user name is hidden, and otherwise sits one line
            // lower at LOWER_LINE_POS.
            if (_showUserAccount && !String.IsNullOrWhiteSpace(_reportData.PatientReportInfoData.UserAccount))
            {
                svgData += DrawMailIcon(MarginLeft, LOWER_LINE_POS - (_showUserName ? 0 : 60), 32, 4);
            }
            // Dashed separator, 3 thick, across the page between the margins (1900 wide by
            // default) at LOWER_LINE_POS + 100, i.e. 550 without extra offset.
            svgData += DrawSeparateLine(MarginLeft, LOWER_LINE_POS + 100, PageWidth - MarginLeft * 2, 3, true, 6, 6);

            return svgData;
        }

        /// <summary>
        /// SecurityElement.Escape replaces the XML special characters &lt;, &gt;, &amp;, " and '
        /// with entity references, so report text cannot break the SVG markup.
        /// </summary>
        private static string _EscapeText(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        /// <summary>
        /// Largest estimated width in the list. LINQ Max throws on an empty sequence; the callers
        /// here pass lists with at least three entries.
        /// </summary>
        private static float _GetLongestLength(List<string> list)
        {
            return list.Select(_GetLength).Max();
        }

        /// <summary>
        /// Greedy split by estimated width. Example: "ABCDEF" (28 per capital) with maxLength 60
        /// gives "AB", "CD", "EF". A piece ends just before the character that would push its width
        /// past maxLength, and that character starts the next piece.
        /// </summary>
        private static List<string> _SplitStringByMaxLength(string input, float maxLength)
        {
            float allLength = 0.0f;
            List<string> result = new List<string>();
            int start = 0;
            for (int i = 0; i < input.Length; i++)
            {
                float charLength = _GetCharLength(input[i]);
                // If the very first character is already wider than maxLength, this adds an empty
                // first piece; empty input gives one empty piece.
                if (allLength + charLength > maxLength)
                {
                    result.Add(input.Substring(start, i - start));
                    start = i;
                    allLength = charLength;
                }
                else
                {
                    allLength += charLength;
                }
            }
            // The remainder is always added, so the result has at least one piece.
            result.Add(input.Substring(start, input.Length - start));
            return result;
        }

        /// <summary>
        /// Sum of _GetCharLength over the string, e.g. "Ab1" = 28 + 18 + 12 = 58.
        /// </summary>
        private static float _GetLength(string str) {
            float totalLength = 0;
            foreach (char c in str) {
                totalLength += _GetCharLength(c);
            }
            return totalLength;
        }

        /// <summary>
        /// Three width classes by Unicode case; letters with neither case, such as CJK characters,
        /// are counted like digits, spaces and punctuation at 12.
        /// </summary>
        private static float _GetCharLength(char c) {
            if (char.IsUpper(c)) { // 若为大写字母
                return 28;
            } else if (char.IsLower(c)) { // 若为小写字母
                return 18;
            } else { // 其他类型的字符
                return 12;
            }
        }

        /// <summary>
        /// Draws an IPR title at (100, 60) and a legend box. The call passes 1260 as the legend's x
        /// and 2100 - 100 - 1260 = 740 as its width, with a height of 150 when the space feature is
        /// on and 85 otherwise.
        /// </summary>
        private string _DrawIprInfos()
        {
            var svgData = "";
            // Title
            svgData += _DrawIprTitle(MarginLeft, 60);

            var legendWidth = 1260;
            svgData += _DrawIprLegendIcons(legendWidth, 5, PageWidth - MarginLeft - legendWidth, _supportSpaceFeature ? 150 : 85, 4f, 20f, 20f);
            return svgData;
        }

        private string _DrawIprTitle(float x, float y)
        {
            string titleStr = _supportSpaceFeature ? "IPR and Spaces Report" : "IPR Report";
            return "<text x=\"" + x + "\" y=\"" + y + "\" font-size=\"64\" font-family=\"Inter\" font-weight=\"bold\"> \n" + titleStr + "\n </text> \n";
        }

        /// <summary>
        /// After the border rectangle, x and y are reassigned to 695 and -40, so the legend text
        /// positions do not follow the x and y passed in; e.g. the sample value "0.3" sits at
        /// (1287, 50).
        /// </summary>
        private string _DrawIprLegendIcons(float x, float y, float width, float height, float lineThickness = 4, float dashWidth = 20, float spaceWidth = 20)
        {
            var svgData = "";
            svgData += "<rect width=\"" + width + "\" height=\"" + height + "\" x=\"" + x + "\" y=\"" + y + "\" rx=\"15\" ry=\"15\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"" + lineThickness + "\" stroke-dasharray=\""+dashWidth+","+spaceWidth+"\"/> \n";
            // line section
            x = 775 - 80;
            y = -40;
            svgData += "<text x=\"" + (x + 592) + "\" y=\"" + (y + 90) + "\" font-size=\"24\" fill=\"red\" font-family=\"Inter\" font-weight=\"bold\"> \n0.3\n </text> \n";
            svgData += "<text x=\"" + (x + 610) + "\" y=\"" + (y + 105) + "\" font-size=\"12\" fill=\"red\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
            svgData += "<text x=\"" + (x + 640) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nIPR at Final Stage\n </text> \n";
            svgData += "<text x=\"" + (x + 905) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"red\" font-family=\"Inter\" font-weight=\"bold\"> \n# 1\n </text> \n";
            svgData += "<text x=\"" + (x + 980) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nFirst Stage IPR > 0.2\n </text> \n";
            // Space
            if (_supportSpaceFeature)
            {
                x = 775 - 80;
                // The space row repeats the IPR row 60 lower (y -40 becomes 20) in blue, the same
                // color DrawIprPolyLine uses for negative values.
                y = 20;
                svgData += "<text x=\"" + (x + 592) + "\" y=\"" + (y + 90) + "\" font-size=\"24\" fill=\"rgb(0, 118, 255)\" font-family=\"Inter\" font-weight=\"bold\"> \n0.3\n </text> \n";
                svgData += "<text x=\"" + (x + 610) + "\" y=\"" + (y + 105) + "\" font-size=\"12\" fill=\"rgb(0, 118, 255)\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
                svgData += "<text x=\"" + (x + 640) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nSpace at Final Stage\n </text> \n";
                svgData += "<text x=\"" + (x + 905) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 118, 255)\" font-family=\"Inter\" font-weight=\"bold\"> \n# 1\n </text> \n";
                svgData += "<text x=\"" + (x + 980) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nFirst Stage Space > 0.2\n </text> \n";
            }
            return svgData;
        }

        /// <summary>
        /// Upper items draw their marker line upward (-120, then -160), lower items downward (120,
        /// then 160). Items whose FinalIPRValue is within 0.0001 of zero are skipped here;
        /// DrawIprPolyLine then filters by size.
        /// </summary>
        private string _DrawIPRIndicationLine(bool isReverse = false)
        {
            var svgData = "";
            // 上牙
            foreach (var iprInfo in _reportData.ToothInfoReport.IprReportInfoData.UpperIPRInfoItems)
            {
                int tooth1 = iprInfo.Tooth1ISO;
                if (iprInfo.FinalIPRValue > 0.0001 || iprInfo.FinalIPRValue < -0.0001)
                {
                    // The marker is anchored at the gap point stored under the tooth that follows
                    // Tooth1ISO in list order, so Tooth1ISO must be in the list and must not be
                    // its last entry. The reverse view uses the reverse list and gap points.
                    System.Numerics.Vector2 centerPoint = SVGData.ToothGapLinePoints[SVGData.GetUpperToothNumberList(false)[SVGData.GetUpperToothNumberList(false).IndexOf(tooth1) + 1]];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothGapLinePointsReverse[(SVGData.GetUpperToothNumberList(true)[SVGData.GetUpperToothNumberList(true).IndexOf(tooth1) + 1])];
                    }
                    svgData += this.DrawIprPolyLine(centerPoint, -120, -160, tooth1, iprInfo, isReverse, true);
                }
            }
            // 下牙
            foreach (var iprInfo in _reportData.ToothInfoReport.IprReportInfoData.LowerIPRInfoItems)
            {
                int tooth1 = iprInfo.Tooth1ISO;
                if (iprInfo.FinalIPRValue > 0.0001 || iprInfo.FinalIPRValue < -0.0001)
                {
                    // Same anchoring as the upper arch, using the lower tooth list.
                    System.Numerics.Vector2 centerPoint = SVGData.ToothGapLinePoints[SVGData.GetLowerToothNumberList(false)[SVGData.GetLowerToothNumberList(false).IndexOf(tooth1) + 1]];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothGapLinePointsReverse[(SVGData.GetLowerToothNumberList(true)[SVGData.GetLowerToothNumberList(true).IndexOf(tooth1) + 1])];
                    }
                    svgData += this.DrawIprPolyLine(centerPoint, 120, 160, tooth1, iprInfo, isReverse, false);
                }
            }
            return svgData;
        }

        /// <summary>
        /// Draws the line and labels for one IPR or space value at a gap point. The tilt tables are
        /// indexed by the tooth's position in its arch list, so the same tables serve both arches.
        /// </summary>
        private string DrawIprPolyLine(System.Numerics.Vector2 point, int lineHeight, int turnPointHeight, int toothNumber, IPRInfo iprInfo, bool isReverse = false, bool isUpper = true)
        {
            var svgData = "";
            float pointX = point.X;
            float pointY = point.Y;
            var horizontalDelta = 0;
            var iprHorizontalDelta = 0;
            var iprVerticalOffset = 0;
            if (toothNumber < 30)
            {
                int offsetIndex = SVGData.GetUpperToothNumberList(false).IndexOf(toothNumber);
                if (isReverse == true)
                {
                    offsetIndex = SVGData.GetUpperToothNumberList(true).IndexOf(toothNumber);
                }
                horizontalDelta = SVGData.LineHorizontalTiltExtent[offsetIndex];
                iprHorizontalDelta = SVGData.IprLineHorizontalTextTiltExtent[offsetIndex];
                iprVerticalOffset = -10;
            }
            else
            {
                int offsetIndex = SVGData.GetLowerToothNumberList(false).IndexOf(toothNumber);
                if (isReverse == true)
                {
                    offsetIndex = SVGData.GetLowerToothNumberList(true).IndexOf(toothNumber);
                }
                horizontalDelta = SVGData.LineHorizontalTiltExtent[offsetIndex];
                iprHorizontalDelta = SVGData.IprLineHorizontalTextTiltExtent[offsetIndex];
                // Lower value labels sit 30 below the line end; upper ones, set above, sit 10
                // above it.
                iprVerticalOffset = 30;
            }
            // Teeth 11 and 41 get a straight vertical line, and their value text is moved 20 to
            // the left.
            if (toothNumber == 11 || toothNumber == 41)
            {
                horizontalDelta = 0;
                iprHorizontalDelta = -20;
            }
            // Positive values are red, negative ones blue.
            string colorStr = (iprInfo.FinalIPRValue > 0.0001) ? "red" : "rgb(0, 118, 255)";
            // The label shows the magnitude with one decimal, so -0.34 prints as "0.3" in blue.
            var formatterIPRValue = System.Math.Abs(iprInfo.FinalIPRValue).ToString("f1", System.Globalization.CultureInfo.InvariantCulture);
            // Only values above 0.2, or below -0.2 when the space feature is on, are drawn; a
            // value of 0.15 passes the zero check in the caller but produces no output.
            if (iprInfo.FinalIPRValue > 0.2 || (_supportSpaceFeature && iprInfo.FinalIPRValue < -0.2))
            {
                // Vertical leg, then a slanted leg. Example, upper gap at (500, 300) with tilt 10:
                // M 500 300 L 500 180 510 140.
                svgData += "<path d=\"M " + pointX + " " + pointY + " L " + pointX + " " + (pointY + lineHeight) + " " + (pointX + horizontalDelta) + " " + (pointY + turnPointHeight) + "\" fill=\"none\" stroke=\"" + colorStr + "\" stroke-width=\"1\"/> \n";
                svgData += "<text x=\"" + (pointX + iprHorizontalDelta) + "\" y=\"" + (pointY + turnPointHeight + iprVerticalOffset) + "\" fill=\"" + colorStr + "\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\">" + formatterIPRValue + "</text>\n";
                // Lower teeth switch to 120 here, putting the stage label at point.Y + 160 + 120 -
                // 60 = point.Y + 220, 30 below the value at point.Y + 190. Upper stage labels land
                // at point.Y - 160 - 10 - 30 = point.Y - 200, 30 above the value.
                if (toothNumber > 30)
                {
                    iprVerticalOffset = 120;
                }
                svgData += "<text x=\"" + (pointX + iprHorizontalDelta) + "\" y=\"" + (pointY + turnPointHeight + iprVerticalOffset - (isUpper ? 30 : 60)) + "\" fill=\"" + colorStr + "\" font-size=\"22\" font-family=\"Inter\" font-weight=\"bold\">" + $"# {iprInfo.StageIprPlanned}" + "</text>\n";
            }
            return svgData;
        }

        /// <summary>
        /// Stacks two nested svg blocks: title and legend, 220 tall at y 0, then the tooth view,
        /// 850 tall at y 220. Coordinates are local to each block, and the caller places the whole
        /// result at AccumulatedHeight.
        /// </summary>
        private string _DrawFeaturesReportSvg()
        {
            var resultSvg = "";
            var offset = 0;

            var infoSvgData = $"<svg width=\"{PageWidth}\" height=\"220\" y=\"{offset}\" xmlns=\"http://www.w3.org/2000/svg\"> \n";
            var titleStr = _supportSpaceFeature ? "IPR and Spaces Report" : "IPR Report";
            infoSvgData += _DrawFeatureTitle(MarginLeft, 60, titleStr);
            // The legend box spans x 720 to 2000, so its right edge lines up with the right margin
            // (2100 - 100).
            infoSvgData += _DrawFeatureLegendIcons(740 - 20, 5, 1280, 180, 4, 20, 20);
            infoSvgData += "</svg>\n";
            offset += 220;
            resultSvg += infoSvgData;

            // The tooth view draws SVGData points after their shift by PreProcessingOffset. A
            // nested svg clips to its own box by default, so anything outside 0 to 850 in y is not
            // shown.
            var imgSvgString = $"<svg width=\"{PageWidth}\" height=\"850\" y=\"{offset}\" xmlns=\"http://www.w3.org/2000/svg\">\n";
            imgSvgString += _DrawFeatureView() + "</svg>\n";
            offset += 850;
            resultSvg += imgSvgString;

            return resultSvg;
        }

        /// <summary>
        /// Returns an empty string when EnablePageCounting is false. Otherwise the counter is a
        /// nested svg at y with the given height, and its text is right-aligned at x = 2000, 30
        /// below the block's top.
        /// </summary>
        private string _DrawPageCountInfo(int totalPages, int currentPage, float height, float y)
        {
            string pageCountInfoStr = "";
            if (EnablePageCounting)
            {
                pageCountInfoStr += "<svg width=\"" + PageWidth + "\" height=\"" + height + "\" y=\"" + y + "\" xmlns=\"http://www.w3.org/2000/svg\">\n";
                pageCountInfoStr += "<text x=\"" + (PageWidth - MarginLeft) + "\" y=\"" + (30) + "\" fill=\"black\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"end\">"
                                  + "CyvaNex Export Report - " + currentPage + " / " + totalPages
                                  ;
                pageCountInfoStr += "</text>\n";
                pageCountInfoStr += "</svg>\n";
            }
            return pageCountInfoStr;
        }

        private string _DrawFeatureTitle(float x, float y, string text)
        {
            return "<text x=\"" + x + "\" y=\"" + y + "\" font-size=\"64\" font-family=\"Inter\" font-weight=\"bold\"> \n" + text + "\n </text> \n";
        }

        /// <summary>
        /// Legend laid out in columns whose text starts at x + 60, x + 360, x + 640 and x + 1000,
        /// and in rows with baselines at y + 50, y + 100 and y + 150; each sample icon sits just
        /// left of its text.
        /// </summary>
        private string _DrawFeatureLegendIcons(float x, float y, float width, float height, float lineThickness = 4, float dashWidth = 20, float spaceWidth = 20)
        {
            var legendRectStr = "";
            legendRectStr += "<rect width=\"" + width + "\" height=\"" + height + "\" x=\"" + x + "\" y=\"" + y + "\" rx=\"15\" ry=\"15\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"" + lineThickness + "\" stroke-dasharray=\""+dashWidth+","+spaceWidth+"\"/> \n";

            // 行1
            // 1.Attachment
            legendRectStr += this.DrawTriangleIcon(x - 6 + 32, y - 5 + 36, 24, 20);
            legendRectStr += "<text x=\"" + (x + 60) + "\" y=\"" + (y + 50) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nAttachment\n </text> \n";
            // 2. Missing Tooth
            legendRectStr += _DrawMissIcon(x - 13 + 36, y + 80, 22, 22);
            legendRectStr += "<text x=\"" + (x + 60) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nMissing Tooth\n </text> \n";
            // 3. Button(Outset)
            legendRectStr += this.DrawOutsideButton(x - 13 + 36, y-10 + 142, 26, 2, true, 1f, 1.2f);
            // The button sample above uses the same drawing call as the tooth markers with radius
            // 26; isUpper true gives the downward arc and lower dot used for upper teeth.
            legendRectStr += "<text x=\"" + (x + 60) + "\" y=\"" + (y + 150) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nButton(Outside)\n </text> \n";
            // 行2
            // 1. Bite Stop
            legendRectStr += DrawRectangleIcon(x - 6 + 330, y - 5 + 38, 18, 14);
            legendRectStr += "<text x=\"" + (x + 360) + "\" y=\"" + (y + 50) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nBite Stop\n </text> \n";
            // 2. Extraction
            legendRectStr += DrawSingleTooth(14, x + 317, 40);
            // The extraction sample above is tooth 14's outline at 0.4 scale; its 40 is an
            // absolute y inside the legend block, not relative to y.
            legendRectStr += "<text x=\"" + (x + 360) + "\" y=\"" + (y + 100) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nExtraction\n </text> \n";
            // 3. Button(Inside)
            legendRectStr += this.DrawInsideButton(x - 13 + 333, y-10 + 142, 26, 2, true, 1f, 1.2f, 4, 4);
            legendRectStr += "<text x=\"" + (x + 360) + "\" y=\"" + (y + 150) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nButton(Inside)\n </text> \n";
            // 行3
            // 1. Pontic
            legendRectStr += this.DrawCircleIcon(x + 610, y - 10 + 50, 12, 7.3f, 20, "P");
            legendRectStr += "<text x=\"" + (x + 640) + "\" y=\"" + (y + 50) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nPontic\n </text> \n";
            // 2. Hook(Outset)
            legendRectStr += this._DrawIPRValueInfo(x + 595, y - 10 + 100);
            // The IPR value sample drawn just above sits over this hook sample in the third
            // column; its text starts at x + 643, next to the column text at x + 640.
            legendRectStr += this.DrawOutsideHook(x + 605, y + 148, 16, 2.5f);
            legendRectStr += "<text x=\"" + (x + 640) + "\" y=\"" + (y + 150) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nHook(Outside)\n </text> \n";
            // 3. Stage Range of Pontic
            legendRectStr += "<text x=\"" + (x + 943) + "\" y=\"" + (y + 39) + "\" font-size=\"18\" fill=\"grey\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\"> \n#1-#2\n </text> \n";
            // Tick under the "#1-#2" sample label, which is centered at x + 943 just above.
            legendRectStr += "<text x=\"" + (x + 940) + "\" y=\"" + (y + 52) + "\" font-size=\"14\" fill=\"grey\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
            legendRectStr += "<text x=\"" + (x + 1000) + "\" y=\"" + (y + 50) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nStage Range of Pontic\n </text> \n";
            // 4. Hook(Inside)
            legendRectStr += this._DrawIPRConditionInfo(x + 930, y + 100);
            legendRectStr += this.DrawInsideHook(x + 938, y + 148, 16, 2.5f, 4, 4);
            legendRectStr += "<text x=\"" + (x + 1000) + "\" y=\"" + (y + 150) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nHook(Inside)\n </text> \n";

            return legendRectStr;
        }

        /// <summary>
        /// Legend sample of an IPR value label: the value, a small tick 18 to the right and 15
        /// lower, and the caption 48 to the right.
        /// </summary>
        private string _DrawIPRValueInfo(float x, float y)
        {
            var resultStr = "";
            resultStr += "<text x=\"" + (x) + "\" y=\"" + (y) + "\" font-size=\"24\" fill=\"red\" font-family=\"Inter\" font-weight=\"bold\"> \n0.3\n </text> \n";
            resultStr += "<text x=\"" + (x + 18) + "\" y=\"" + (y + 15) + "\" font-size=\"12\" fill=\"red\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
            resultStr += "<text x=\"" + (x + 48) + "\" y=\"" + (y + 10) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nIPR at Final Stage\n </text> \n";
            return resultStr;
        }

        private string _DrawIPRConditionInfo(float x, float y)
        {
            var resultStr = "";
            resultStr += "<text x=\"" + (x) + "\" y=\"" + (y) + "\" font-size=\"28\" fill=\"red\" font-family=\"Inter\" font-weight=\"bold\"> \n# 1\n </text> \n";
            resultStr += "<text x=\"" + (x + 75) + "\" y=\"" + (y) + "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nFirst Stage IPR > 0.2\n </text> \n";
            return resultStr;
        }

        /// <summary>
        /// Order matters twice here. Later strings paint over earlier ones, so the tooth image
        /// comes first and markers come after it. DrawMissingTooth and DrawPonticIndicationLine
        /// fill MissingToothFlags and PonticFlags, which _DrawPontic then reads, so both must
        /// stay ahead of _DrawPontic.
        /// </summary>
        private string _DrawFeatureView()
        {
            // Every call passes false, so this view reads and writes only the non-reverse
            // dictionaries of SVGData.
            return "" + this.DrawToothImage(false)
                + this.DrawIndicateNumbers(false)
                + this.DrawMissingTooth(false)
                + this._DrawIPRIndicationLine(false)
                + this.DrawPonticIndicationLine(false)
                + this._DrawPontic(false)
                + this._DrawAttachment(false)
                + this._DrawBiteStop(false)
                + this._DrawButtonOutSide(false)
                + this._DrawHookOutSide(false)
                + this._DrawButtonInside(false)
                + this._DrawHookInSide(false);
        }


        /// <summary>
        /// Draws the P icon on teeth that DrawPonticIndicationLine marked as pontic, using the
        /// flags for the chosen view.
        /// </summary>
        private string _DrawPontic(bool isReverse = false)
        {
            // Pontic flags are set by DrawPonticIndicationLine only for a tooth between two anchor
            // teeth; a pontic placed in a gap gets its P from that method instead.
            var resultStr = "";
            var toothCenterPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                toothCenterPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in toothCenterPointDic)
            {
                var toothIndex = item.Key;
                var centerPoint = item.Value;
                // Both flag dictionaries are indexed for every tooth in the center-point dictionary and
                // must contain each key. They are filled by DrawPonticIndicationLine and
                // DrawMissingTooth earlier in the same view.
                var isPonticed = isReverse ? this.SVGData.PonticFlagsReverse[toothIndex] : this.SVGData.PonticFlags[toothIndex];
                var isMissingTooth = isReverse ? this.SVGData.MissingToothFlagsReverse[toothIndex] : this.SVGData.MissingToothFlags[toothIndex];
                if (toothIndex < 30)
                {
                    if (isPonticed == true)
                    {
                        // A pontic tooth that also shows a bite stop, an attachment or a
                        // missing-tooth cross gets a smaller P (radius 10, font 17) moved 20 to
                        // the left. Example, upper center (400, 200): the busy P is at (380, 187),
                        // the plain P at (400, 190).
                        if (_reportData.ToothInfoReport.BiteStopReportInfoData.UpperBiteStopReportDataDictionary[toothIndex] == true ||
                            _reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[toothIndex] > 0 ||
                            isMissingTooth == true)
                        {
                            resultStr += this.DrawCircleIcon(centerPoint.X - 15 - this._ponticRadius / 2, centerPoint.Y - this._ponticRadius / 2 - 8, this._ponticRadius, vertOffset: 6.2f, fontSize: 17, icon: "P");
                            // Skips the plain P below so the tooth gets only one icon.
                            continue;
                        }
                    }
                    if (isPonticed == true)
                    {
                        resultStr += this.DrawCircleIcon(centerPoint.X - this._ponticRadius / 2 + 5, centerPoint.Y - this._ponticRadius / 2 - 5, this._ponticRadius + 2, 7.5f, 21, "P");
                    }
                }
                else
                {
                    if (isPonticed == true)
                    {
                        // Lower teeth follow the same rule; for center (400, 200) the busy P sits
                        // at (380, 195) and the plain one at (400, 200).
                        if (_reportData.ToothInfoReport.BiteStopReportInfoData.LowerBiteStopReportDataDictionary[toothIndex] == true ||
                            _reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[toothIndex] > 0 ||
                            isMissingTooth == true)
                        {
                            resultStr += this.DrawCircleIcon(centerPoint.X - 15 - this._ponticRadius / 2, centerPoint.Y - this._ponticRadius / 2, this._ponticRadius, vertOffset: 6.2f, fontSize: 17, icon: "P");
                            continue;
                        }
                    }
                    if (isPonticed == true)
                    {
                        resultStr += this.DrawCircleIcon(centerPoint.X - this._ponticRadius / 2 + 5, centerPoint.Y - this._ponticRadius / 2 + 5, this._ponticRadius + 2, 7.5f, 21, "P");
                    }
                }
            }
            return resultStr;
        }


        /// <summary>
        /// Blue rectangle, 14 by 11, per tooth with a bite stop. The halves use integer division (7
        /// and 5), so an upper tooth at (400, 200) gets the rectangle at (390, 190) and a lower
        /// tooth at (390, 200).
        /// </summary>
        private string _DrawBiteStop(bool isReverse = false)
        {
            string result = "";
            var horizExtent = 14;
            var vertiExtent = 11;
            var toothCenterPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                toothCenterPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in toothCenterPointDic)
            {
                var toothIndex = item.Key;
                var centerPoint = item.Value;
                if (toothIndex < 30)
                {
                    // The report's bite-stop data is read for every tooth key of the center-point
                    // dictionary, so it needs an entry for each of them.
                    if (_reportData.ToothInfoReport.BiteStopReportInfoData.UpperBiteStopReportDataDictionary[toothIndex] == true)
                    {
                        result += this.DrawRectangleIcon(centerPoint.X - horizExtent / 2 - 3, centerPoint.Y - vertiExtent / 2 + 6 - vertiExtent, horizExtent, vertiExtent);
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.BiteStopReportInfoData.LowerBiteStopReportDataDictionary[toothIndex] == true)
                    {
                        result += this.DrawRectangleIcon(centerPoint.X - horizExtent / 2 - 3, centerPoint.Y - vertiExtent / 2 + 16 - vertiExtent, horizExtent, vertiExtent);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Triangle, 20 by 16, plus a red "*n" count. The integer halves are 10 and 8, so an upper
        /// tooth at (400, 200) gets the triangle at (386, 171) and the text at (405, 187), and a
        /// lower tooth (386, 181) and (405, 197).
        /// </summary>
        private string _DrawAttachment(bool isReverse = false)
        {
            string result = "";
            var horizExtent = 20;
            var vertiExtent = 16;
            var toothCenterPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                toothCenterPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in toothCenterPointDic)
            {
                var toothIndex = item.Key;
                var centerPoint = item.Value;
                if (toothIndex < 30)
                {
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[toothIndex] > 0)
                    {
                        result += this.DrawTriangleIcon(centerPoint.X - horizExtent / 2 - 4, centerPoint.Y - vertiExtent / 2 - 21, horizExtent, vertiExtent);
                        result += "<text x=\"" + (centerPoint.X - horizExtent / 2 + 15) + "\" y=\"" + (centerPoint.Y - vertiExtent / 2 - 5) + "\" fill=\"red\" font-size=\"15\" font-family=\"Inter\">*" + _reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[toothIndex].ToString() + "</text> \n";
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[toothIndex] > 0)
                    {
                        result += this.DrawTriangleIcon(centerPoint.X - horizExtent / 2 - 4, centerPoint.Y - vertiExtent / 2 - 11, horizExtent, vertiExtent);
                        result += "<text x=\"" + (centerPoint.X - horizExtent / 2 + 15) + "\" y=\"" + (centerPoint.Y - vertiExtent / 2 + 5) + "\" fill=\"red\" font-size=\"15\" font-family=\"Inter\">*" + _reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[toothIndex].ToString() + "</text> \n";
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Inside buttons are placed at the tooth's ToothImageUpperCenterPoints entry plus its
        /// stored offset, for teeth of both arches. The 24 wide arc starts 12 left of that point;
        /// upper teeth sit 12 above it and lower teeth 12 below, with the arc turned the other way.
        /// </summary>
        private string _DrawButtonInside(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var toothIndex = item.Key;
                var upperImageCenter = this.SVGData.ToothImageUpperCenterPoints[toothIndex];
                var upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffset[toothIndex];
                if (isReverse == true)
                {
                    upperImageCenter = this.SVGData.ToothImageUpperCenterPointsReverse[toothIndex];
                    upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffsetReverse[toothIndex];
                }
                if (toothIndex < 30)
                {
                    var offsetX = upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[toothIndex].HasButtonInside == true)
                    {
                        resultStr += this.DrawInsideButton(upperImageCenter.X + offsetX - 12, upperImageCenter.Y + offsetY - 12, 24, 2, true, 1f, 1.2f, 6, 3);
                    }
                }
                else
                {
                    var offsetX = upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[toothIndex].HasButtonInside == true)
                    {
                        resultStr += this.DrawInsideButton(upperImageCenter.X + offsetX - 12, upperImageCenter.Y + offsetY + 12, 24, 2, false, 1f, 1.2f, 6, 3);
                    }
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Same placement as _DrawButtonInside, but with the stored x offset negated, so outside
        /// buttons mirror the inside ones across the center point's x.
        /// </summary>
        private string _DrawButtonOutSide(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var toothIndex = item.Key;
                var upperImageCenter = this.SVGData.ToothImageUpperCenterPoints[toothIndex];
                var upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffset[toothIndex];
                if (isReverse == true)
                {
                    upperImageCenter = this.SVGData.ToothImageUpperCenterPointsReverse[toothIndex];
                    upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffsetReverse[toothIndex];
                }
                if (toothIndex < 30)
                {
                    var offsetX = -upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[toothIndex].HasButtonOutside == true)
                    {
                        resultStr += this.DrawOutsideButton(upperImageCenter.X + offsetX - 12, upperImageCenter.Y + offsetY - 12, 24, 2, true, 1f, 1.2f);
                    }
                }
                else
                {
                    var offsetX = -upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[toothIndex].HasButtonOutside == true)
                    {
                        resultStr += this.DrawOutsideButton(upperImageCenter.X + offsetX - 12, upperImageCenter.Y + offsetY + 12, 24, 2, false, 1f, 1.2f);
                    }
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Inside hooks use the ToothImageLowerCenterPoints entry and its offset; the dashed 16
        /// long diagonal starts 7 left of that point, and 7 lower for lower-arch teeth.
        /// </summary>
        private string _DrawHookInSide(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var toothIndex = item.Key;
                var lowerImageCenter = this.SVGData.ToothImageLowerCenterPoints[toothIndex];
                var lowerImageCenterOffset = this.SVGData.ToothImageLowerCenterOffset[toothIndex];
                if (isReverse == true)
                {
                    lowerImageCenter = this.SVGData.ToothImageLowerCenterPointsReverse[toothIndex];
                    lowerImageCenterOffset = this.SVGData.ToothImageLowerCenterOffsetReverse[toothIndex];
                }
                if (toothIndex < 30)
                {
                    var offsetX = lowerImageCenterOffset.X;
                    var offsetY = lowerImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[toothIndex].HasHookInside == true)
                    {
                        resultStr += this.DrawInsideHook(lowerImageCenter.X + offsetX - 7, lowerImageCenter.Y + offsetY, 16, 2.5f, 6, 3);
                    }
                }
                else
                {
                    var offsetX = lowerImageCenterOffset.X;
                    var offsetY = lowerImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[toothIndex].HasHookInside == true)
                    {
                        resultStr += this.DrawInsideHook(lowerImageCenter.X + offsetX - 7, lowerImageCenter.Y + offsetY + 7, 16, 2.5f, 6, 3);
                    }
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Mirror of _DrawHookInSide: the x offset is negated, and the hook is solid with a dot at
        /// each end.
        /// </summary>
        private string _DrawHookOutSide(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var toothIndex = item.Key;
                var lowerImageCenter = this.SVGData.ToothImageLowerCenterPoints[toothIndex];
                var lowerImageCenterOffset = this.SVGData.ToothImageLowerCenterOffset[toothIndex];
                if (isReverse == true)
                {
                    lowerImageCenter = this.SVGData.ToothImageLowerCenterPointsReverse[toothIndex];
                    lowerImageCenterOffset = this.SVGData.ToothImageLowerCenterOffsetReverse[toothIndex];
                }
                if (toothIndex < 30)
                {
                    var offsetX = -lowerImageCenterOffset.X;
                    var offsetY = lowerImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[toothIndex].HasHookOutside == true)
                    {
                        resultStr += this.DrawOutsideHook(lowerImageCenter.X + offsetX - 7, lowerImageCenter.Y + offsetY, 16, 2.5f);
                    }
                }
                else
                {
                    var offsetX = -lowerImageCenterOffset.X;
                    var offsetY = lowerImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[toothIndex].HasHookOutside == true)
                    {
                        resultStr += this.DrawOutsideHook(lowerImageCenter.X + offsetX - 7, lowerImageCenter.Y + offsetY + 7, 16, 2.5f);
                    }
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Inside slits are placed at the upper center point minus the stored x offset and 20 more
        /// to the left; lower-arch teeth sit 10 lower than upper ones (+15 against +5).
        /// </summary>
        private string _DrawSlitInSide(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var toothIndex = item.Key;
                var upperImageCenter = this.SVGData.ToothImageUpperCenterPoints[toothIndex];
                var upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffset[toothIndex];
                if (isReverse == true)
                {
                    upperImageCenter = this.SVGData.ToothImageUpperCenterPointsReverse[toothIndex];
                    upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffsetReverse[toothIndex];
                }
                if (toothIndex < 30)
                {
                    var offsetX = upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[toothIndex].HasSlitsInside == true)
                    {
                        resultStr += this._DrawInsideSlits(upperImageCenter.X - offsetX - 20, upperImageCenter.Y + offsetY + 5, 20, 2.5f, 4, 4);
                    }
                }
                else
                {
                    var offsetX = upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[toothIndex].HasSlitsInside == true)
                    {
                        resultStr += this._DrawInsideSlits(upperImageCenter.X - offsetX - 20, upperImageCenter.Y + offsetY + 15, 20, 2.5f, 4, 4);
                    }
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Same placement as _DrawSlitInSide, drawing the solid slit icon.
        /// </summary>
        private string _DrawSlitOutSide(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var toothIndex = item.Key;
                var upperImageCenter = this.SVGData.ToothImageUpperCenterPoints[toothIndex];
                var upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffset[toothIndex];
                if (isReverse == true)
                {
                    upperImageCenter = this.SVGData.ToothImageUpperCenterPointsReverse[toothIndex];
                    upperImageCenterOffset = this.SVGData.ToothImageUpperCenterOffsetReverse[toothIndex];
                }
                if (toothIndex < 30)
                {
                    var offsetX = upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[toothIndex].HasSlitsOutside == true)
                    {
                        resultStr += this._DrawOutsideSlits(upperImageCenter.X - offsetX - 20, upperImageCenter.Y + offsetY + 5);
                    }
                }
                else
                {
                    var offsetX = upperImageCenterOffset.X;
                    var offsetY = upperImageCenterOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[toothIndex].HasSlitsOutside == true)
                    {
                        resultStr += this._DrawOutsideSlits(upperImageCenter.X - offsetX - 20, upperImageCenter.Y + offsetY + 15);
                    }
                }
            }
            return resultStr;
        }

        /// <summary>
        /// The icon is drawn in small local units and enlarged by the group transform, translate
        /// first and then scale 3, so x and y are in page units and the path in scaled units. y is
        /// raised by 28 before the transform.
        /// </summary>
        private string _DrawOutsideSlits(float x, float y)
        {
            y -= 28;
            return $"<g transform=\"translate({x},{y}) scale(3,3)\" fill=\"none\">" +
                "<path d=\"M2.5 8V4C2.5 3.44772 2.94772 3 3.5 3V3V3C4.05228 3 4.5 3.44772 4.5 4V7C4.5 7.55228 4.94772 8 5.5 8V8V8C6.05228 8 6.5 7.55228 6.5 7V4C6.5 3.44772 6.94772 3 7.5 3V3V3C8.05228 3 8.5 3.44772 8.5 4V8\" stroke=\"#4F60F8\" stroke-width=\"0.6\" stroke-linecap=\"round\"/>\n" +
                "<circle cx=\"3.5\" cy=\"2.76777\" r=\"1.33333\" fill=\"#D2DD2D\" />\n" +
                "<circle cx=\"7.5\" cy=\"2.76777\" r=\"1.33333\" fill=\"#D2DD2D\" />\n" +
                "<circle cx=\"2.5\" cy=\"8.76777\" r=\"1.33333\" fill=\"#D2DD2D\" />\n" +
                "<circle cx=\"8.5\" cy=\"8.76777\" r=\"1.33333\" fill=\"#D2DD2D\" /></g>";
        }

        /// <summary>
        /// Dashed variant of the slit icon with the same translate and scale 3; the dash pattern is
        /// fixed inside the path.
        /// </summary>
        private string _DrawInsideSlits(float x, float y, float lineLength = 15, float lineThickness = 2.5f, float lineDashWidth = 4, float spaceDashWidth = 4)
        {
            y -= 28;
            return $"<g transform=\"translate({x},{y}) scale(3,3)\" fill=\"none\">" +
                "<path d=\"M2.5 8V4.23651C2.5 3.91657 2.65308 3.61596 2.91182 3.42778V3.42778C3.26247 3.17275 3.73753 3.17275 4.08818 3.42778V3.42778C4.34692 3.61596 4.5 3.91657 4.5 4.23651V6.88197C4.5 7.26074 4.714 7.607 5.05279 7.77639V7.77639C5.33431 7.91716 5.66569 7.91716 5.94721 7.77639V7.77639C6.286 7.607 6.5 7.26074 6.5 6.88197V4.23651C6.5 3.91657 6.65308 3.61596 6.91182 3.42778V3.42778C7.26247 3.17275 7.73753 3.17275 8.08818 3.42778V3.42778C8.34692 3.61596 8.5 3.91657 8.5 4.23651V8\" stroke=\"#4F60F8\" stroke-width=\"0.6\" stroke-linecap=\"round\" stroke-dasharray=\"0.9 0.9\"/>\n" +
                "</g>";
        }

        /// <summary>
        /// Filled circle with an rgba fill; alpha is written with '.' decimals under the invariant
        /// culture, e.g. rgba(210,221,45,1).
        /// </summary>
        private string DrawCircle(float x, float y, int radius, int r = 255, int g = 255, int b = 255, float a = 1)
        {
            return "<circle r=\"" + radius + "\" cx=\"" + x + "\" cy=\"" + y + "\" fill=\"rgba(" + r + "," + g + "," + b + "," + a + ")\" /> \n";
        }

        /// <summary>
        /// Outline paths are flat lists of x, y pairs, so odd indices are y values; they and every
        /// stored point move up by offset. Example: [700, 900, 710, 905] with 850 becomes [700, 50,
        /// 710, 55].
        /// </summary>
        public void PreProcessingPositionInfo(float offset)
        {
            // svg 背景轮廓
            foreach (var pointList in SVGData.ToothSVGBackgroundPathWayPoints)
            {
                for (var j = 1; j < pointList.Count; j += 2)
                {
                    pointList[j] = pointList[j] - offset;
                }
            }
            // svg 轮廓内
            foreach (var pointList in SVGData.ToothSVGForeImagePathWayPoints)
            {
                for (var j = 1; j < pointList.Count; j += 2)
                {
                    pointList[j] = pointList[j] - offset;
                }
            }
            // svg 牙齿
            foreach (var pointList in SVGData.ToothDetailPathWayPoints)
            {
                for (var j = 1; j < pointList.Count; j += 2)
                {
                    pointList[j] = pointList[j] - offset;
                }
            }

            // Position i maps to a tooth number: the first entries come from the upper list and
            // the rest from the lower list, so the two lists together must name every key of the
            // dictionaries updated here, forward and reverse.
            for (var i = 0; i < SVGData.ToothImageCenterPoints.Count; i++)
            {
                // Example: with 16 upper teeth, i = 16 takes lower list entry 0.
                var toothNumber = i < SVGData.GetUpperToothNumberList(false).Count ? SVGData.GetUpperToothNumberList(false)[i] : SVGData.GetLowerToothNumberList(false)[i - SVGData.GetUpperToothNumberList(false).Count];

                // Vector2 is a struct, so the value read through the indexer is a copy; the point
                // is rebuilt and written back instead of setting Y in place.
                SVGData.ToothGapLinePoints[toothNumber] = new System.Numerics.Vector2(SVGData.ToothGapLinePoints[toothNumber].X, SVGData.ToothGapLinePoints[toothNumber].Y - offset);
                SVGData.ToothImageCenterPoints[toothNumber] = new System.Numerics.Vector2(SVGData.ToothImageCenterPoints[toothNumber].X, SVGData.ToothImageCenterPoints[toothNumber].Y - offset);
                SVGData.ToothImageUpperCenterPoints[toothNumber] = new System.Numerics.Vector2(SVGData.ToothImageUpperCenterPoints[toothNumber].X, SVGData.ToothImageUpperCenterPoints[toothNumber].Y - offset);
                SVGData.ToothImageLowerCenterPoints[toothNumber] = new System.Numerics.Vector2(SVGData.ToothImageLowerCenterPoints[toothNumber].X, SVGData.ToothImageLowerCenterPoints[toothNumber].Y - offset);

                SVGData.ToothGapLinePointsReverse[toothNumber] = new System.Numerics.Vector2(SVGData.ToothGapLinePointsReverse[toothNumber].X, SVGData.ToothGapLinePointsReverse[toothNumber].Y - offset);
                SVGData.ToothImageCenterPointsReverse[toothNumber] = new System.Numerics.Vector2(SVGData.ToothImageCenterPointsReverse[toothNumber].X, SVGData.ToothImageCenterPointsReverse[toothNumber].Y - offset);
                SVGData.ToothImageUpperCenterPointsReverse[toothNumber] = new System.Numerics.Vector2(SVGData.ToothImageUpperCenterPointsReverse[toothNumber].X, SVGData.ToothImageUpperCenterPointsReverse[toothNumber].Y - offset);
                SVGData.ToothImageLowerCenterPointsReverse[toothNumber] = new System.Numerics.Vector2(SVGData.ToothImageLowerCenterPointsReverse[toothNumber].X, SVGData.ToothImageLowerCenterPointsReverse[toothNumber].Y - offset);
            }
        }

        /// <summary>
        /// Turns a sorted stage list into ranges. Example [1, 2, 3, 5, 7, 8]: 1 to 3 run together,
        /// 5 stands alone, 7 and 8 pair up, giving "1-3, 5, 7-8". Only steps of exactly 1 join a
        /// range, so [2, 2] prints "2, 2".
        /// </summary>
        public string ConvertArrayToStagesString(List<int> stages)
        {
            if (stages == null || stages.Count == 0)
            {
                return "Not Selected";
            }
            var ranges = new List<String>();
            var start = 0;
            var end = 0;
            for (var i = 0; i < stages.Count; i++)
            {
                // end counts up along a run; start holds the first index of the current run.
                if (i + 1 < stages.Count && stages[i + 1] - stages[i] == 1)
                {
                    end++;
                    continue;
                }
                else
                {
                    // At the end of a run, a run of more than one entry becomes "first-last" and a
                    // single entry prints alone; either way start moves to the next index.
                    end = i;
                    if (start < end)
                    {
                        ranges.Add(stages[start] + "-" + stages[end]);
                        start = i + 1;
                        continue;
                    }
                    else
                    {
                        ranges.Add(stages[start].ToString());
                        start++;
                    }
                }
            }
            var result = "";
            foreach (var range in ranges)
            {
                result += range + ", ";
            }
            // Drops the trailing ", " left by the loop.
            if (result.Length > 2)
            {
                return result.Substring(0, result.Length - 2);
            }
            return result;
        }

        /// <summary>
        /// Counts by Unicode case, with the same classes as _GetCharLength. A null input throws in
        /// the foreach, so PatientName must not be null when called from DrawPatientNameAndId.
        /// </summary>
        public void CountLetterCases(string input, out int capitalizedCount, out int lowercaseCount, out int others)
        {
            capitalizedCount = 0;
            lowercaseCount = 0;
            others = 0;
            foreach (var ch in input)
            {
                if (Char.IsUpper(ch)) // 若为大写字母
                {
                    capitalizedCount++;
                }
                else if (Char.IsLower(ch)) // 若为小写字母
                {
                    lowercaseCount++;
                }
                else // 其他类型的字符
                {
                    others++;
                }
            }
        }

        /// <summary>
        /// Draws the logo mark as five pairs of curves rotated about (x + size, y + size), plus a
        /// text mark to the right. Rotation angle and color both come from colorOrder[i], so color
        /// k always lands at 72 * k degrees; the order only decides which pair paints over which.
        /// </summary>
        private string DrawCyvaNexLogoIcon(float x, float y, float size = 30)
        {
            var iconStr = "";

            List<System.Numerics.Vector2> pointsTop = new List<System.Numerics.Vector2>
            {
                new System.Numerics.Vector2(x+size-7, y+1), new System.Numerics.Vector2(x+size-5, y+size/2), new System.Numerics.Vector2(x+size, y+size/2), new System.Numerics.Vector2(x+size+7, y+1)
            };
            List<System.Numerics.Vector2> pointsBottom = new List<System.Numerics.Vector2>
            {
                new System.Numerics.Vector2(x+8, y+9), new System.Numerics.Vector2(x + size-8f, y+size-9), new System.Numerics.Vector2(x+size, y+size-9), new System.Numerics.Vector2(x+2*size-8, y+9)
            };

            System.Numerics.Vector2 center = new System.Numerics.Vector2(x + size, y + size);

            List<int> colorOrder = new List<int> { 1, 4, 3, 2, 0 };

            // Five RGB triples, picked by the same index that sets the rotation.
            List<List<int>> colorList = new List<List<int>>() { new List<int>{ 23, 175, 243}, new List<int>{ 252, 108, 66 },
                new List<int>{211, 64, 168 }, new List<int>{124, 71, 203 }, new List<int>{75, 108, 223 } };

            // draw 5 - leaf
            for (int i = 0; i < 5; ++i)
            {
                List<System.Numerics.Vector2> tPointsTop = new List<System.Numerics.Vector2>();
                List<System.Numerics.Vector2> tPointsBottom = new List<System.Numerics.Vector2>();

                for (int j = 0; j < 4; j++)
                {
                    // 横纵坐标调整
                    tPointsTop.Add(RotatePosition(pointsTop[j], center, 72 * colorOrder[i]));
                    tPointsBottom.Add(RotatePosition(pointsBottom[j], center, 72 * colorOrder[i]));
                }

                // Each curve is a quadratic Bézier (Q) followed by a smooth continuation (T),
                // whose control point is the reflection of the previous one.
                iconStr += "<path d=\"M " + tPointsTop[0].X + " " + tPointsTop[0].Y + " Q " + tPointsTop[1].X + " " + tPointsTop[1].Y + " " + tPointsTop[2].X + " " + tPointsTop[2].Y + " T " + tPointsTop[3].X + " " + tPointsTop[3].Y + " \" stroke=\"rgb(" + colorList[colorOrder[i]][0] + ", " + colorList[colorOrder[i]][1] + ", " + colorList[colorOrder[i]][2] + ")\" stroke-width=\"3\" fill=\"none\" /> \n";
                iconStr += "<path d=\"M " + tPointsBottom[0].X + " " + tPointsBottom[0].Y + " Q " + tPointsBottom[1].X + " " + tPointsBottom[1].Y + " " + tPointsBottom[2].X + " " + tPointsBottom[2].Y + " T " + tPointsBottom[3].X + " " + tPointsBottom[3].Y + " \" stroke=\"rgb(" + colorList[colorOrder[i]][0] + ", " + colorList[colorOrder[i]][1] + ", " + colorList[colorOrder[i]][2] + ")\" stroke-width=\"3\" fill=\"none\" /> \n";
            }

            // With size 30 the text starts at (x + 75, y + 45).
            iconStr += "<text x=\"" + (x + size * 2.5) + "\" y=\"" + (y + size * 1.5) + "\" fill=\"black\" font-size=\"40\" font-family=\"Inter\" font-weight=\"bold\">CyvaNex</text> \n";

            return iconStr;
        }

        /// <summary>
        /// Rotates point about center by degree. In SVG coordinates y grows downward, so positive
        /// angles turn clockwise on screen: a point 10 right of the center at 90 degrees ends 10
        /// below it.
        /// </summary>
        public static System.Numerics.Vector2 RotatePosition(System.Numerics.Vector2 point, System.Numerics.Vector2 center, float degree) {
            var radian = degree * System.Math.PI / 180;
            System.Numerics.Vector2 relative = System.Numerics.Vector2.Subtract(point, center);
            var newX =
                (float) (relative.X * System.Math.Cos(radian) - relative.Y * System.Math.Sin(radian));
            var newY =
                (float) (relative.X * System.Math.Sin(radian) + relative.Y * System.Math.Cos(radian));
            return new System.Numerics.Vector2(newX, newY) + center;
        }

        /// <summary>
        /// Convert.ToString formats the date with the current culture, which is the invariant
        /// culture while GenerateSVGData is drawing.
        /// </summary>
        private string DrawDate(float x, float y)
        {
            return "<text x=\"" + x + "\" y=\"" + (y + 45) + "\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"end\"> " + _EscapeText(Convert.ToString(_reportData.PatientReportInfoData.ExportedDate)) + " </text> \n";
        }

        /// <summary>
        /// Fixed title text at font size 127; x is the left margin and y the baseline.
        /// </summary>
        private string DrawTitle(float x, float y)
        {
            return "<text x=\"" + x + "\" y=\"" + y + "\" font-size=\"127\" font-family=\"Inter\" font-weight=\"bold\"> Export Report </text>\n";
        }

        private string DrawPatientNameAndId(float x, float y)
        {
            var svgResult = "";
            // Name in blue at the given baseline; the ID follows in grey at an x estimated from
            // the name's letters.
            svgResult += "<text x=\"" + x + "\" y=\"" + y + "\" fill=\"rgb(0, 118, 255)\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\">" + _EscapeText(_reportData.PatientReportInfoData.PatientName) + "</text>\n";

            int upperCnt, lowerCnt, otherCnt;
            CountLetterCases(_reportData.PatientReportInfoData.PatientName, out upperCnt, out lowerCnt, out otherCnt);

            // CountLetterCases returns upper-case, lower-case and other counts in that order.
            // Here they are weighted 25, 21 and 18 to estimate the name's width at font size 34.
            // For example, "Ab Cd" gives 2*25 + 2*21 + 1*18 = 110 after x.
            svgResult += "<text x=\"" + (x + upperCnt * 25 + lowerCnt * 21 + otherCnt * 18) + "\" y=\"" + y + "\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\">" + _EscapeText(Convert.ToString(_reportData.PatientReportInfoData.PatientId)) + "</text>\n";

            return svgResult;
        }

        /// <summary>
        /// For size 16: a grey circle of radius 16 centered at (x + 16, y + 16), a white head of
        /// radius 5.33 above its center, two white arcs between x + 5.33 and x + 26.67 at y + 24
        /// for the shoulders, and the name text at (x + 40, y + 28.8).
        /// </summary>
        private string DrawUserIcon(float x, float y, float size = 16)
        {
            var userIconStr = "";
            userIconStr += "<circle r=\"" + size + "\" cx=\"" + (x + size) + "\" cy=\"" + (y + size) + "\" fill=\"rgb(209, 213, 219)\"/> \n";
            userIconStr += "<circle r=\"" + (size / 3) + "\" cx=\"" + (x + size) + "\" cy=\"" + (y + size - size / 3) + "\" fill=\"white\"/> \n";
            userIconStr += "<path d=\"M " + (x + size - 2 * size / 3) + " " + (y + size + size / 2) + " A " + size + " " + size + " 0 0 1 " + (x + size + 2 * size / 3) + " " + (y + size + size / 2) + "\" fill=\"rgb(255, 255, 255)\"/> \n";
            userIconStr += "<path d=\"M " + (x + size - 2 * size / 3) + " " + (y + size + size / 2) + " A " + size + " " + size + " 0 0 0 " + (x + size + 2 * size / 3) + " " + (y + size + size / 2) + "\" fill=\"rgb(255, 255, 255)\"/> \n";
            userIconStr += "<text x=\"" + (x + size * 2.5) + "\" y=\"" + (y + 1.8 * size) + "\" fill=\"rgb(156, 163, 175)\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\">" + _EscapeText(Convert.ToString(_reportData.PatientReportInfoData.UserName)) + "</text>\n";
            return userIconStr;
        }

        /// <summary>
        /// For size 32: a grey rounded rectangle 32 by 24 with two white strokes forming a V across
        /// its top half, and the account text at (x + 41.6, y + 22.4).
        /// </summary>
        private string DrawMailIcon(float x, float y, float size = 32, float lineThickness = 4)
        {
            var mailIconStr = "";
            // draw body
            mailIconStr += "<rect width=\"" + size + "\" height=\"" + (size * 0.75) + "\" x=\"" + x + "\" y=\"" + y + "\" rx=\"4\" ry=\"4\" fill=\"rgb(209, 213, 219) \"/> \n";
            // draw arrow
            mailIconStr += "<path d=\"M " + (x - 1) + " " + ((y) + size * 0.25 - 2) + " l " + (size * 0.5 + 1.5) + " " + (size * 0.25) + "\" fill=\"white\" stroke=\"white\" stroke-width=\"" + (lineThickness) + "\" stroke-linejoin=\"round\"/> \n";
            mailIconStr += "<path d=\"M " + ((x) + size / 2 - 1) + " " + ((y) - 2 + 2 * size * 0.25) + " l " + (size * 0.5 + 2) + " " + (-size * 0.25) + "\" fill=\"white\" stroke=\"white\" stroke-width=\"" + (lineThickness) + "\" stroke-linejoin=\"round\"/> \n";
            // draw user account
            mailIconStr += "<text x=\"" + (x + 1.3 * size) + "\" y=\"" + (y + 0.7 * size) + "\" fill=\"rgb(156, 163, 175)\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\" >" + _EscapeText(_reportData.PatientReportInfoData.UserAccount) + "</text>\n";
            return mailIconStr;
        }

        /// <summary>
        /// Horizontal line from x to x + width at y; the dash pattern is added only when isDash is
        /// set.
        /// </summary>
        private string DrawSeparateLine(float x, float y, float width, float lineThickness = 1, bool isDash = false, float dashLineWidth = 4, float spaceWidth = 4)
        {
            var resultStr = "";
            var dashStr = "";
            if (isDash)
            {
                dashStr = "stroke-dasharray=\"" + dashLineWidth + "," + spaceWidth + "\"";
            }
            resultStr += "<line x1=\"" + x + "\" y1=\"" + y + "\" x2=\"" + (x + width) + "\" y2=\"" + y + "\"  stroke=\"rgb(229, 231, 235)\" stroke-width=\"" + lineThickness + "\" fill=\"none\" " + dashStr + "/> \n";

            return resultStr;
        }

        /// <summary>
        /// Paints every tooth in three passes: grey outlines, white detail shapes on top, then
        /// white inner shapes without stroke. Extracted teeth use light grey tones instead.
        /// </summary>
        private string DrawToothImage(bool isReverse = false)
        {
            var pointOutlineToToothIndex = this.SVGData.ToothPointOutlineToToothIndex;
            var pointInlineToToothIndex = this.SVGData.ToothPointInlineToToothIndex;
            if (isReverse == true)
            {
                pointOutlineToToothIndex = this.SVGData.ToothPointOutlineToToothIndexReverse;
                pointInlineToToothIndex = this.SVGData.ToothPointInlineToToothIndexReverse;
            }
            var svgContentStr = "";
            foreach (var pointList in SVGData.ToothSVGBackgroundPathWayPoints)
            {
                var colorStr = "rgb(156, 163, 175)";
                // Looks up this path's position in its list and reads the tooth number stored at
                // the same position in the index table.
                var toothIndex = pointOutlineToToothIndex[SVGData.ToothSVGBackgroundPathWayPoints.IndexOf(pointList)];
                if (toothIndex < 30)
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.UpperExtractionReportDataDictionary[toothIndex] == true)
                    {
                        colorStr = "rgb(242, 242, 242)";
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.LowerExtractionReportDataDictionary[toothIndex] == true)
                    {
                        colorStr = "rgb(242, 242, 242)";
                    }
                }
                // Path ids combine the tooth number with o, d or i per pass, e.g. "14o". After M x
                // y the remaining numbers are read as cubic Bézier (C) segments, which take six
                // numbers each.
                svgContentStr += "<path id=\"" + toothIndex + "o\" d=\"M " + pointList[0] + " " + pointList[1] + " C ";
                for (int j = 2; j < pointList.Count; j++)
                {
                    svgContentStr += pointList[j] + " ";
                }
                svgContentStr += "\" stroke=\"" + colorStr + "\" fill=\"" + colorStr + "\" stroke-width=\"1\" stroke-linejoin=\"round\" />\n";
            }
            foreach (var pointList in SVGData.ToothDetailPathWayPoints)
            {
                var colorStr = "white";
                var toothIndex = SVGData.ToothPointDetailToothIndex[SVGData.ToothDetailPathWayPoints.IndexOf(pointList)];
                if (toothIndex < 30)
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.UpperExtractionReportDataDictionary[toothIndex] == true)
                    {
                        colorStr = "rgb(250, 250, 250)";
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.LowerExtractionReportDataDictionary[toothIndex] == true)
                    {
                        colorStr = "rgb(250, 250, 250)";
                    }
                }
                svgContentStr += "<path id=\"" + toothIndex + "d\" d=\"M " + pointList[0] + " " + pointList[1] + " C ";
                for (int j = 2; j < pointList.Count; j++)
                {
                    svgContentStr += pointList[j] + " ";
                }
                svgContentStr += "\" stroke=\"" + colorStr + "\" fill=\"" + colorStr + "\" stroke-width=\"1\" stroke-linejoin=\"round\" />\n";
            }
            foreach (var pointList in SVGData.ToothSVGForeImagePathWayPoints)
            {
                var colorStr = "white";
                var toothIndex = pointInlineToToothIndex[SVGData.ToothSVGForeImagePathWayPoints.IndexOf(pointList)];
                if (toothIndex < 30)
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.UpperExtractionReportDataDictionary[toothIndex] == true)
                    {
                        colorStr = "rgb(250, 250, 250)";
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.LowerExtractionReportDataDictionary[toothIndex] == true)
                    {
                        colorStr = "rgb(250, 250, 250)";
                    }
                }
                svgContentStr += "<path id=\"" + toothIndex + "i\" d=\"M " + pointList[0] + " " + pointList[1] + " C ";
                for (int j = 2; j < pointList.Count; j++)
                {
                    svgContentStr += pointList[j] + " ";
                }
                svgContentStr += "\" stroke=\"none\" fill=\"" + colorStr + "\" stroke-width=\"1\" stroke-linejoin=\"round\" />\n";
            }
            return svgContentStr;
        }

        /// <summary>
        /// Writes each tooth's label in the chosen notation, 80 above the center for upper teeth
        /// and 90 below for lower ones, then the side captions and a horizontal line.
        /// </summary>
        private string DrawIndicateNumbers(bool isReverse = false)
        {
            var resultStr = "";
            var centerPointDic = this.SVGData.ToothImageCenterPoints;
            if (isReverse == true)
            {
                centerPointDic = this.SVGData.ToothImageCenterPointsReverse;
            }
            foreach (var item in centerPointDic)
            {
                var centerX = item.Value.X;
                var centerY = item.Value.Y;
                var isUpper = true;
                var toothIndex = item.Key;
                if (toothIndex >= 30)
                {
                    isUpper = false;
                }
                var spacing = isUpper ? -80 : 90;
                resultStr += "<text x=\"" + (centerX - 20) + "\" y=\"" + (centerY + spacing) + "\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\">";
                resultStr += ISOtoUserNotation(item.Key);
                resultStr += "</text>\n";
            }
            // The captions swap for the reverse view: the normal view shows "Right" at x 130 and
            // "Left" at x 1890.
            var leftText = !isReverse ? "Right" : "Left";
            var rightText = !isReverse ? "Left" : "Right";
            // Both captions sit at y = 850 - 445 = 405 and the line at 395, from x 250 to 1850.
            resultStr += "<text x=\"130\" y=\"" + (PreProcessingOffset - 445) + "\" fill=\"rgb(156, 163, 175)\" font-size=\"40\" font-family=\"Inter\">" + leftText + "</text> \n";
            resultStr += "<text x=\"1890\" y=\"" + (PreProcessingOffset - 445) + "\" fill=\"rgb(156, 163, 175)\" font-size=\"40\" font-family=\"Inter\">" + rightText + "</text> \n";
            resultStr += "<line x1=\"250\" y1=\"" + (PreProcessingOffset - 455) + "\" x2=\"1850\" y2=\"" + (PreProcessingOffset - 455) + "\" style=\"stroke:rgb(156, 163, 175);stroke-width:1\" /> \n";
            return resultStr;
        }

        /// <summary>
        /// Reads the notation type from the static report. "Universal" maps e.g. 11 to "8" and 48
        /// to "32", "Palmer" maps 21 to "1", and any other type prints the number unchanged. For
        /// the two mapped types a number not in the map throws KeyNotFoundException.
        /// </summary>
        private static string ISOtoUserNotation(int ISO)
        {
            var type = _reportData.PatientReportInfoData.DentalNotationType;
            if ("ISO" == type)
                return ISO.ToString();
            if ("Universal" == type)
                return UniversalMap[ISO];
            if ("Palmer" == type)
                return PalmerMap[ISO];

            return ISO.ToString();
        }

        /// <summary>
        /// ToDictionary throws on a repeated key; each of the 32 tooth numbers appears once.
        /// Universal numbers run 1 to 16 across the upper arch and 17 to 32 back across the lower
        /// arch.
        /// </summary>
        private static Dictionary<int, string> UniversalMap = new[] {(18, "1"), (17, "2"), (16, "3"), (15, "4"), (14, "5"), (13, "6"), (12, "7"), (11, "8"),
            (21, "9"), (22, "10"), (23, "11"), (24, "12"), (25, "13"), (26, "14"), (27, "15"), (28, "16"),
            (48, "32"), (47, "31"), (46, "30"), (45, "29"), (44, "28"), (43, "27"), (42, "26"), (41, "25"),
            (31, "24"), (32, "23"), (33, "22"), (34, "21"), (35, "20"), (36, "19"), (37, "18"), (38, "17")}.ToDictionary(i => i.Item1, i => i.Item2);

        /// <summary>
        /// Palmer values repeat per quadrant (1 to 8 from the midline outward), so only the keys
        /// are unique.
        /// </summary>
        private static Dictionary<int, string> PalmerMap = new[] {(18, "8"), (17, "7"), (16, "6"), (15, "5"), (14, "4"), (13, "3"), (12, "2"), (11, "1"),
            (21, "1"), (22, "2"), (23, "3"), (24, "4"), (25, "5"), (26, "6"), (27, "7"), (28, "8"),
            (48, "8"), (47, "7"), (46, "6"), (45, "5"), (44, "4"), (43, "3"), (42, "2"), (41, "1"),
            (31, "1"), (32, "2"), (33, "3"), (34, "4"), (35, "5"), (36, "6"), (37, "7"), (38, "8")}.ToDictionary(i => i.Item1, i => i.Item2);

        /// <summary>
        /// A tooth counts as missing when it is neither Tooth1ISO nor Tooth2ISO of any IPR item in
        /// its arch. This includes items whose value is zero. An arch with no IPR items therefore
        /// marks every one of its teeth missing. The result is also stored in MissingToothFlags
        /// for _DrawPontic.
        /// </summary>
        private string DrawMissingTooth(bool isReverse = false)
        {
            string resultStr = "";
            // Each upper tooth is checked against every IPR item of its arch; the first match ends
            // the search.
            for (var i = 0; i < SVGData.GetUpperToothNumberList(isReverse).Count; i++)
            {
                bool hasTooth = false;
                foreach (var iprInfo in _reportData.ToothInfoReport.IprReportInfoData.UpperIPRInfoItems)
                {
                    if (SVGData.GetUpperToothNumberList(isReverse)[i] == iprInfo.Tooth1ISO || SVGData.GetUpperToothNumberList(isReverse)[i] == iprInfo.Tooth2ISO)
                    {
                        hasTooth = true;
                        break;
                    }
                }
                if (hasTooth == false)
                {
                    if (isReverse == true)
                    {
                        this.SVGData.MissingToothFlagsReverse[SVGData.GetUpperToothNumberList(true)[i]] = true;
                    }
                    else
                    {
                        this.SVGData.MissingToothFlags[SVGData.GetUpperToothNumberList(false)[i]] = true;
                    }

                    var centerPoint = SVGData.ToothImageCenterPoints[SVGData.GetUpperToothNumberList(false)[i]];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothImageCenterPointsReverse[SVGData.GetUpperToothNumberList(true)[i]];
                    }
                    // Upper crosses, 35 by 35, start 22 left of and 35 above the tooth center; the
                    // lower ones below start 15 above it.
                    resultStr += this._DrawMissIcon(centerPoint.X - 22, centerPoint.Y - 35, 35, 35);
                }
            }

            for (var i = 0; i < SVGData.GetLowerToothNumberList(isReverse).Count; i++)
            {
                bool hasTooth = false;
                foreach (var iprInfo in _reportData.ToothInfoReport.IprReportInfoData.LowerIPRInfoItems)
                {
                    if (SVGData.GetLowerToothNumberList(isReverse)[i] == iprInfo.Tooth1ISO || SVGData.GetLowerToothNumberList(isReverse)[i] == iprInfo.Tooth2ISO)
                    {
                        hasTooth = true;
                        break;
                    }
                }
                if (hasTooth == false)
                {
                    var centerPoint = SVGData.ToothImageCenterPoints[SVGData.GetLowerToothNumberList(false)[i]];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothImageCenterPointsReverse[SVGData.GetLowerToothNumberList(true)[i]];
                        this.SVGData.MissingToothFlagsReverse[SVGData.GetLowerToothNumberList(true)[i]] = true;
                    }
                    else
                    {
                        this.SVGData.MissingToothFlags[SVGData.GetLowerToothNumberList(false)[i]] = true;
                    }
                    resultStr += this._DrawMissIcon(centerPoint.X - 22, centerPoint.Y - 15, 35, 35);
                }
            }
            return resultStr;
        }

        /// <summary>
        /// Nested svg whose 7 by 5 viewBox is scaled to width by height, so the triangle path grows
        /// with the requested size.
        /// </summary>
        private string DrawTriangleIcon(float x, float y, int width, int height)
        {
            return $"<svg x=\"{x}\" y=\"{y}\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 7 5\" fill=\"rgb(202, 188, 247)\" xmlns=\"http://www.w3.org/2000/svg\">" +
                "<path d=\"M2.65823 0.562078C3.05173 -0.0513235 3.94813 -0.0513244 4.34163 0.562076L6.04031 3.21005C6.46726 3.87561 5.98934 4.75 5.19861 4.75H1.80126C1.01052 4.75 0.532602 3.87561 0.959558 3.21005L2.65823 0.562078Z\" fill=\"rgb(202, 188, 247)\"/></svg>";
        }

        /// <summary>
        /// Red cross clipped to a 6 by 6 square, drawn in a 7 by 6 viewBox scaled to width by
        /// height.
        /// </summary>
        private string _DrawMissIcon(float x, float y, int width, int height)
        {
            return $"<svg x=\"{x}\" y=\"{y}\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 7 6\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">\n" +
                    "<g clip-path=\"url(#clip0_792_5624)\">\n" +
                    "<line x1=\"1.06265\" y1=\"-0.218395\" x2=\"6.30412\" y2=\"7.09782\" stroke=\"#EA3323\" stroke-width=\"0.9\"/>\n" +
                    "<line x1=\"6.16156\" y1=\"-0.746692\" x2=\"0.331183\" y2=\"7.1875\" stroke=\"#EA3323\" stroke-width=\"0.9\"/>\n" +
                    "</g>\n" +
                    "<defs>\n" +
                    "<clipPath id=\"clip0_792_5624\">\n" +
                    "<rect width=\"6\" height=\"6\" fill=\"white\" transform=\"translate(0.5)\"/>\n" +
                    "</clipPath>\n" +
                    "</defs>\n" +
                    "</svg>";
        }

        /// <summary>
        /// Blue rounded rectangle with corner radius 2.
        /// </summary>
        private string DrawRectangleIcon(float x, float y, int width, int height)
        {
            return $"<rect x=\"{x}\" y=\"{y}\" width=\"{width}\" height=\"{height}\" fill=\"rgb(0, 118, 255)\" stroke=\"rgb(0, 118, 255)\" strokeWidth=\"1\" rx=\"2\" ry=\"2\" />";
        }

        /// <summary>
        /// The circle is centered at (x, y) and the letter is centered horizontally by text-anchor
        /// middle; vertOffset moves its baseline down so the letter sits in the middle of the
        /// circle.
        /// </summary>
        private string DrawCircleIcon(float x, float y, float radius, float vertOffset = 8, float fontSize = 20, string icon = "P")
        {
            var circleStr = "<circle r=\"" + radius + "\" cx=\"" + x + "\" cy=\"" + y + "\" fill=\"grey\" /> \n";
            circleStr += "<text x=\"" + x + "\" y=\"" + (y + vertOffset) + "\" fill=\"white\" font-size=\"" + fontSize + "\" font-weight=\"bold\" text-anchor=\"middle\">" + icon + "</text> \n";
            return circleStr;
        }

        /// <summary>
        /// The arc joins (x, y) and (x + radius, y). Its radii, 1 and 1.2, are too small for that
        /// span, so SVG scales them up into a half ellipse. Sweep 0 (upper) bulges downward and
        /// sweep 1 (lower) upward, and the middle dot follows: for radius 24 an upper button has it
        /// at (x + 12, y + 14.4).
        /// </summary>
        private string DrawOutsideButton(float x, float y, float radius, int lineThickness, bool isUpper, float horiRadius = 1f, float vertRadius = 1.2f)
        {
            var isNormalDirection = !isUpper;
            int polarization = isNormalDirection ? 1 : 0;
            var buttonStr = "<path d=\"M " + x + " " + y + " A " + horiRadius + " " + vertRadius + " 0 0 " + polarization + " " + (x + radius) + " " + y + "\" style=\"stroke:rgb(79, 96, 248);stroke-width:" + lineThickness + ";fill:none\"/> \n";
            buttonStr += this.DrawCircle(x, y, 4, 210, 221, 45, 1f);
            if (isUpper == true)
            {
                buttonStr += this.DrawCircle(x + radius / 2, y + radius / 2 + radius/2/5, 4, 210, 221, 45, 1f);
            }
            else
            {
                buttonStr += this.DrawCircle(x + radius / 2, y - radius / 2 - radius / 2 / 5, 4, 210, 221, 45, 1f);
            }
            buttonStr += this.DrawCircle(x + radius, y, 4, 210, 221, 45, 1f);
            return buttonStr;
        }

        /// <summary>
        /// Same arc as DrawOutsideButton, with a dash pattern and without the dots.
        /// </summary>
        private string DrawInsideButton(float x, float y, float radius, int lineThickness, bool isUpper, float horiRadius = 1f, float vertRadius = 1.2f, float lineDashWidth = 4, float spaceDashWidth = 4)
        {
            var isNormalDirection = !isUpper;
            int polarization = isNormalDirection ? 1 : 0;
            var buttonStr = "<path d=\"M " + x + " " + y + " A " + horiRadius + " " + vertRadius + " 0 0 " + polarization + " " + (x + radius) + " " + y + "\" style=\"stroke:rgb(79, 96, 248);stroke-width:" + lineThickness + ";fill:none;stroke-dasharray:" + lineDashWidth + "," + spaceDashWidth + "\" fill=\"none\" /> \n";
            return buttonStr;
        }

        /// <summary>
        /// Solid diagonal from (x, y) up and right to (x + lineLength, y - lineLength) with a dot
        /// at each end; for 16 it ends at (x + 16, y - 16).
        /// </summary>
        private string DrawOutsideHook(float x, float y, float lineLength = 15, float lineThickness = 2.5f)
        {
            return "<path d=\"M " + x + " " + y + " l " + lineLength + " " + (-lineLength) + "\" stroke=\"rgb(79, 96, 248)\" stroke-width=\"" + lineThickness + "\" /> \n"
                 + this.DrawCircle(x, y, 4, 210, 221, 45, 1f)
                 + this.DrawCircle(x + lineLength, y - lineLength, 4, 210, 221, 45, 1f);
        }

        /// <summary>
        /// Same diagonal as DrawOutsideHook, dashed and without dots.
        /// </summary>
        private string DrawInsideHook(float x, float y, float lineLength = 15, float lineThickness = 2.5f, float lineDashWidth = 4, float spaceDashWidth = 4)
        {
            return "<path d=\"M " + x + " " + y + " l " + lineLength + " " + (-lineLength) + "\" stroke=\"rgb(79, 96, 248)\" stroke-width=\"" + lineThickness + "\" stroke-dasharray=\"" + lineDashWidth + "," + spaceDashWidth + "\" fill=\"none\" /> \n";
        }

        /// <summary>
        /// Draws a line from each pontic to a stage-range label; upper targets are at y 1195 - 850
        /// = 345 and lower ones at 1300 - 850 = 450. Tooth1ISO and Tooth2ISO are looked up by their
        /// position in the arch list.
        /// </summary>
        private string DrawPonticIndicationLine(bool isReverse = false)
        {
            string result = "";
            var offset = 10;
            // 上牙
            foreach (var ponticReportData in _reportData.ToothInfoReport.PonticReportInfoData.UpperPonticReportDataList)
            {
                int tooth1Index = SVGData.GetUpperToothNumberList(isReverse).IndexOf(ponticReportData.Tooth1ISO);
                int tooth2Index = SVGData.GetUpperToothNumberList(isReverse).IndexOf(ponticReportData.Tooth2ISO);
                // Positions two apart, e.g. 3 and 5, mean the pontic is the tooth between them,
                // position 4; in the upper arch equal positions select that tooth itself. Such a
                // tooth is flagged for _DrawPontic instead of getting its P here.
                if (Math.Abs(tooth1Index - tooth2Index) == 2 || Math.Abs(tooth1Index - tooth2Index) == 0)
                {
                    int midTooth = (tooth1Index + tooth2Index) / 2;
                    int midToothISO = SVGData.GetUpperToothNumberList(isReverse)[midTooth];
                    var centerPoint = SVGData.ToothImageCenterPoints[midToothISO];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothImageCenterPointsReverse[midToothISO];
                    }
                    // Same busy-tooth test as in _DrawPontic, so the line starts where the shifted
                    // P will be drawn.
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[midToothISO] > 0 || _reportData.ToothInfoReport.BiteStopReportInfoData.UpperBiteStopReportDataDictionary[midToothISO] == true
                        || (isReverse ? SVGData.MissingToothFlagsReverse[midToothISO] : SVGData.MissingToothFlags[midToothISO]))
                    {
                        // offset / 2 is integer division, so the shift is (-20, 0), matching the
                        // -15 - 5 used by _DrawPontic.
                        centerPoint += new System.Numerics.Vector2(-15 - offset / 2, 0);
                    }
                    // The target shares the start's x, so the line is vertical.
                    result += this.DrawPonticPolyLine(point: centerPoint, target: new System.Numerics.Vector2(centerPoint.X, 1195 - PreProcessingOffset), stageInfo: new System.Numerics.Vector2(ponticReportData.StartStageId, ponticReportData.EndStageId));
                    if (isReverse == true)
                    {
                        this.SVGData.PonticFlagsReverse[midToothISO] = true;
                    }
                    else
                    {
                        this.SVGData.PonticFlags[midToothISO] = true;
                    }
                }
                else
                {
                    // gapTooth is whichever of the two teeth comes later in list
                    // order. Its gap point lies between the pair. No flag is set, so
                    // the P icon is drawn here and not by _DrawPontic.
                    int gapTooth = tooth1Index > tooth2Index ? SVGData.GetUpperToothNumberList(isReverse)[tooth1Index] : SVGData.GetUpperToothNumberList(isReverse)[tooth2Index];
                    var centerPoint = SVGData.ToothGapLinePoints[gapTooth];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothGapLinePointsReverse[gapTooth];
                    }
                    result += this.DrawPonticPolyLine(point: centerPoint, target: new System.Numerics.Vector2(centerPoint.X, 1195 - PreProcessingOffset), stageInfo: new System.Numerics.Vector2(ponticReportData.StartStageId, ponticReportData.EndStageId));
                    // The -5 and +5 cancel, so this P sits at (x, y + 5) with radius 12;
                    // lower-arch gaps put it at (x, y - 5).
                    result += this.DrawCircleIcon(centerPoint.X - offset / 2 + 5, centerPoint.Y - offset / 2 + 10, offset + 2, 7.5f, 21, "P");
                }
            }

            // 下牙
            foreach (var ponticReportData in _reportData.ToothInfoReport.PonticReportInfoData.LowerPonticReportDataList)
            {
                int tooth1Index = SVGData.GetLowerToothNumberList(isReverse).IndexOf(ponticReportData.Tooth1ISO);
                int tooth2Index = SVGData.GetLowerToothNumberList(isReverse).IndexOf(ponticReportData.Tooth2ISO);
                // In the lower arch only positions exactly two apart take the middle-tooth path;
                // equal positions go to the gap branch below.
                if (Math.Abs(tooth1Index - tooth2Index) == 2)
                {
                    int midTooth = (tooth1Index + tooth2Index) / 2;
                    int midToothISO = SVGData.GetLowerToothNumberList(isReverse)[midTooth];
                    var centerPoint = SVGData.ToothImageCenterPoints[midToothISO];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothImageCenterPointsReverse[midToothISO];
                    }
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[midToothISO] > 0 || _reportData.ToothInfoReport.BiteStopReportInfoData.LowerBiteStopReportDataDictionary[midToothISO] == true
                        || (isReverse ? SVGData.MissingToothFlagsReverse[midToothISO] : SVGData.MissingToothFlags[midToothISO]))
                    {
                        // Lower busy teeth shift 20 left and 5 up.
                        centerPoint += new System.Numerics.Vector2(-15 - offset / 2, -5);
                    }
                    // Lower lines end at y 450 and pass false, so the label goes 8 above the line
                    // end.
                    result += this.DrawPonticPolyLine(point: centerPoint, target: new System.Numerics.Vector2(centerPoint.X, 1300 - PreProcessingOffset), stageInfo: new System.Numerics.Vector2(ponticReportData.StartStageId, ponticReportData.EndStageId), false);
                    if (isReverse == true)
                    {
                        this.SVGData.PonticFlagsReverse[midToothISO] = true;
                    }
                    else
                    {
                        this.SVGData.PonticFlags[midToothISO] = true;
                    }
                }
                else
                {
                    int gapTooth = tooth1Index > tooth2Index ? SVGData.GetLowerToothNumberList(isReverse)[tooth1Index] : SVGData.GetLowerToothNumberList(isReverse)[tooth2Index];
                    var centerPoint = SVGData.ToothGapLinePoints[gapTooth];
                    if (isReverse == true)
                    {
                        centerPoint = SVGData.ToothGapLinePointsReverse[gapTooth];
                    }
                    result += this.DrawPonticPolyLine(point: centerPoint, target: new System.Numerics.Vector2(centerPoint.X, 1300 - PreProcessingOffset), stageInfo: new System.Numerics.Vector2(ponticReportData.StartStageId, ponticReportData.EndStageId), false);
                    result += this.DrawCircleIcon(centerPoint.X - offset / 2 + 5, centerPoint.Y - offset / 2, offset + 2, 7.5f, 21, "P");
                }
            }
            return result;
        }

        /// <summary>
        /// Draws a straight grey line from point to target and a centered label such as "#3-#7";
        /// whole float stage ids print without decimals. Upper labels sit 18 below the target (10 +
        /// 8), lower ones 8 above it. target is a struct copy, so changing its Y does not affect
        /// the caller.
        /// </summary>
        private string DrawPonticPolyLine(System.Numerics.Vector2 point, System.Numerics.Vector2 target, System.Numerics.Vector2 stageInfo, bool isUpper = true)
        {
            var svgData = "";
            var pointX = point.X;
            var pointY = point.Y;
            svgData += "<path d=\"M " + pointX + " " + pointY + " L " + target.X + " " + target.Y + " \" fill=\"none\" stroke=\"grey\" stroke-width=\"1\"/> \n";
            var stageString = "#" + stageInfo.X + "-" + "#" + stageInfo.Y;
            var offset = 0;
            if (isUpper)
            {
                target.Y += 10;
                offset = 8;
            }
            else
            {
                offset = -8;
            }
            svgData += "<text x=\"" + target.X + "\" y=\"" + (target.Y + offset) + "\" fill=\"grey\" font-size=\"20\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">";
            svgData += stageString;
            svgData += "</text>\n";
            return svgData;
        }

        /// <summary>
        /// Legend copy of one tooth, using the first path stored for it: x maps to (value - 700) *
        /// 0.4 + horiOffset and y to (value - 150) * 0.4 + vertOffset. The points are already
        /// shifted by PreProcessingOffset when this runs; e.g. x 800 becomes 40 + horiOffset.
        /// </summary>
        private string DrawSingleTooth(int toothIndex, float horiOffset, float vertOffset)
        {
            var pathsStr = "";
            pathsStr += "<path d=\"M  " + ((SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][0] - 700) * 0.4 + horiOffset) + " " + ((SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][1] - 150) * 0.4 + vertOffset) + " C ";
            for (int j = 2; j < SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)].Count; j++)
            {
                var tempPoint = 0.0;
                if (j % 2 == 0)
                {
                    // Points after the first pair are truncated to int before the mapping, e.g.
                    // 812.7 is treated as 812.
                    tempPoint = (int)SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][j] - 700;
                }
                else
                {
                    tempPoint = (int)SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][j] - 150;
                }
                tempPoint *= 0.4;
                if (j % 2 == 0)
                {
                    tempPoint += horiOffset;
                }
                else
                {
                    tempPoint += vertOffset;
                }
                if (j >= 2)
                {
                    pathsStr += tempPoint + " ";
                }
            }
            pathsStr += "\" stroke=\"rgb(242, 242, 242)\" fill=\"rgb(242, 242, 242)\" stroke-width=\"3\" />\n";

            // The second path draws the tooth's inner shape the same way, in a lighter fill over
            // the outline.
            pathsStr += "<path d=\"M  " + ((SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][0] - 700) * 0.4 + horiOffset) + " " + ((SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][1] - 150) * 0.4 + vertOffset) + " C ";
            for (int j = 2; j < SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)].Count; j++)
            {
                var tempPoint = 0.0;
                if (j % 2 == 0)
                {
                    tempPoint = (int)SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][j] - 700;
                }
                else
                {
                    tempPoint = (int)SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][j] - 150;
                }
                tempPoint *= 0.4;
                if (j % 2 == 0)
                {
                    tempPoint += horiOffset;
                }
                else
                {
                    tempPoint += vertOffset;
                }
                if (j >= 2)
                {
                    pathsStr += tempPoint + " ";
                }
            }
            pathsStr += "\" stroke=\"rgb(250, 250, 250)\" fill=\"rgb(250, 250, 250)\" stroke-width=\"1\" />\n";

            return pathsStr;
        }
    }
}
