/*
 * Turns a JSON report into a list of SVG page strings. GenerateSVGData parses the JSON into the
 * static _reportData, builds a fresh SVGDataInfo and shifts its tooth geometry up by
 * PreProcessingOffset. Then, under the invariant culture, it builds page 1 (header table, IPR
 * legend, IPR arch chart), page 2 (features legend, lingual and buccal arch views) and optional
 * movement-table pages. Each draw method reads _reportData and SVGData and returns markup that its
 * caller stacks into nested svg bands by y offset. Some steps set SVGData flags that later steps
 * read, so call order within a view matters, and all instances share the static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Security;
using System.Text;
using Newtonsoft.Json;
using System.Globalization;
using iText.Kernel.Pdf;
using iText.Svg.Converter;
using Newtonsoft.Json.Linq;

// **用于候医站所使用的生成报告工具类**
namespace fennotia
{
    /// <summary>
    /// Page geometry constants are public static and mutable, so changing one affects every
    /// instance. The per-report options are instance fields, set from ReportConfig and the
    /// properties below. Each GenerateSVGData call rebuilds SVGData and _reportData before anything
    /// is drawn.
    /// </summary>
    public class SVGConverterCandid : ISVGConverter
    {
        /// <summary>
        /// Fixed at construction. It decides whether movement-table pages are built, and so it also
        /// decides the total page count printed in every footer.
        /// </summary>
        private readonly bool _exportToothMovementInfo;
        /// <summary>
        /// Static, so all instances share it, and the static ISOtoUserNotation reads it too. Every
        /// drawing method dereferences it without a null check, so they only work inside a
        /// GenerateSVGData call that has parsed a non-null report.
        /// </summary>
        private static CyvanexPatientReportInfoData _reportData;

        #region 模板数据

        /// <summary>
        /// Row captions of the movement table. DrawTableElements writes entries 0 to 4 in its label
        /// loop. The sixth row caption is written by separate code, so that loop never reads the
        /// last entry here.
        /// </summary>
        private static string[] TableLabelList = { "Buc/Ling", "Mes/Dist", "Int/Ext", "Tip", "Torque", "Rotation" };


        /// <summary>
        /// Universal numbering for the 32 ISO tooth numbers. Upper teeth run from 18 → "1" across
        /// to 28 → "16", and lower teeth from 38 → "17" back to 48 → "32". ISOtoUserNotation
        /// indexes it directly, so with Universal notation selected, any ISO number outside these
        /// 32 keys throws KeyNotFoundException.
        /// </summary>
        private static Dictionary<int, string> UniversalMap = new[] {
            (18, "1"), (17, "2"), (16, "3"), (15, "4"), (14, "5"), (13, "6"), (12, "7"), (11, "8"),
            (21, "9"), (22, "10"), (23, "11"), (24, "12"), (25, "13"), (26, "14"), (27, "15"), (28, "16"),
            (48, "32"), (47, "31"), (46, "30"), (45, "29"), (44, "28"), (43, "27"), (42, "26"), (41, "25"),
            (31, "24"), (32, "23"), (33, "22"), (34, "21"), (35, "20"), (36, "19"), (37, "18"), (38, "17")
        }.ToDictionary(i => i.Item1, i => i.Item2);


        /// <summary>
        /// Position of each tooth within its quadrant, from 1 next to the midline up to 8. The
        /// quadrant itself is not kept, so 11, 21, 31 and 41 all map to "1" and 36 maps to "6". The
        /// Left/Right captions drawn by DrawIndicateNumbers are the only side cue on the chart.
        /// </summary>
        private static Dictionary<int, string> PalmerMap = new[] {
            (18, "8"), (17, "7"), (16, "6"), (15, "5"), (14, "4"), (13, "3"), (12, "2"), (11, "1"),
            (21, "1"), (22, "2"), (23, "3"), (24, "4"), (25, "5"), (26, "6"), (27, "7"), (28, "8"),
            (48, "8"), (47, "7"), (46, "6"), (45, "5"), (44, "4"), (43, "3"), (42, "2"), (41, "1"),
            (31, "1"), (32, "2"), (33, "3"), (34, "4"), (35, "5"), (36, "6"), (37, "7"), (38, "8")
        }.ToDictionary(i => i.Item1, i => i.Item2);


        /// <summary>
        /// Baseline for the lower part of the page-1 header. _DrawReportInfoForCandid copies it and
        /// moves the copy down by the wrapped table's extra height, so the patient line, user lines
        /// and separator follow a taller table. Example: 450 with no extra height puts the
        /// separator at 550.
        /// </summary>
        public static float LowerLinePos = 450;

        #endregion

        #region Pdf模板参数

        // 报告页面的边缘距离
        public static float MarginLeft = 100;

        // 页面宽度
        public static float PageWidth = 2100;

        // 页面高度
        public static float PageHeight = 2970;

        #endregion

        #region 影响位置的参数

        // 报告中表格的高度
        public static float TableCellHeight = 60f;

        // 报告中表格的宽度
        public static float TableCellWidth = 110f;

        // 报告中表格的第一列的宽度
        public static float FirstColumnWidth = 140f;

        // 表格的圆角
        public static float CornerRadius = 10f;

        // 表格距离顶部的距离
        public static float TableMarginTop = 50f;

        // 当前生成的报告高度(位移单位)
        public static float AccumulatedHeight = 0f;

        // SVG数据生成后的预总偏移量
        public static float PreProcessingOffset = 850f;

        #endregion

        #region 影响总结构层级

        // 额外的 SVG 报告头部内容
        private string _htmlHeader =
            "<!DOCTYPE html>\n<html lang=\"en\">\n<head>\n<meta charset=\"UTF-8\">\n<title>Report</title>\n";

        // 报告页面的 SVG 内容
        private string _htmlContent;

        // 额外的 SVG 报告样式内容
        private string _htmlStyle = "<style> \n";

        private string _htmlStyleEnd = "</style>\n";
        private string _htmlHeaderEnd = "</head>\n<body>\n";

        // 病人信息栏 HTML 内容
        private readonly string patientInfoHtmlStr = "";

        // IPR 报告 HTML 内容
        private string _iprInfoHtmlStr = "";

        // 牙齿移动报告 HTML 内容
        private string _movementInfoHtmlStr = "";

        // 额外的 SVG 报告尾巴内容
        private string _htmlTail = "</body>\n</html>";

        // 牙冠数据
        public SVGDataInfo SVGData;

        #endregion

        #region SVG 用户设置

        // 【图标半径】Pontic图标的半径
        private float _ponticRadius = 10f;

        // 【总页数内容开关】是否展示报告的总页数
        private bool _enablePageCounting = true;

        // 【报告标题开关】是否展示报告的标题
        private bool _enablePageTitle = true;

        // 【用户名】报告中是否显示用户的用户名
        private bool _showUserName;

        // 【用户账户名】报告中是否显示用户的账户名
        private bool _showUserAccount;

        // 【Setup版本号】报告中是否显示用户导出时的Setup版本号信息
        private bool _showVersion;

        // 【CyvaNex Icon】报告中是否显示 CyvaNex Icon
        private bool _showCyvaNexLogo;

        // 【IPR、Space功能开关】报告中是否显示IPR、Space功能
        private bool _supportSpaceFeature = true;

        #endregion

        // 设置需要生成的SVG内容
        public SVGConverterCandid(ReportConfig config)
        {
            // Only these five options come from ReportConfig. Page counting, page title and the
            // IPR/space feature keep their default of true unless a caller sets the properties
            // before GenerateSVGData.
            _exportToothMovementInfo = config.ExportToothMovementInfo;
            _showUserName = config.ShowUserName;
            _showUserAccount = config.ShowUserAccount;
            _showVersion = config.ShowVersion;
            _showCyvaNexLogo = config.ShowCyvaNexLogo;
        }

        // 报告页面的 SVG 内容, 可读写
        public string HtmlContent
        {
            get => _htmlContent;
            set => _htmlContent = value;
        }

        // 指定是否启用报告中的总页数内容生成, 可读写
        public bool EnablePageCounting
        {
            // Read by _DrawPageCountInfo. When false, each page gets an empty footer string
            // instead of the "Export Report - n / total" band.
            get => _enablePageCounting;
            set => _enablePageCounting = value;
        }

        // 指定是否启用报告中的标题内容生成, 可读写
        public bool EnablePageTitle
        {
            // Only affects the page-2 header. True gives a 170-high band with the export date,
            // false a 100-high band with the "Tooth Movement Report" caption, and the bands below
            // move accordingly.
            get => _enablePageTitle;
            set => _enablePageTitle = value;
        }

        // 报告中是否显示用户的用户名, 可读写
        public bool ShowUserName
        {
            get => _showUserName;
            set => _showUserName = value;
        }

        // 报告中是否显示用户账号名, 可读写
        public bool ShowUserAccount
        {
            get => _showUserAccount;
            set => _showUserAccount = value;
        }

        // 报告中是否显示导出时的Setup版本信息, 可读写
        public bool ShowVersion
        {
            get => _showVersion;
            set => _showVersion = value;
        }

        // 报告中是否显示CyvaNex Logo, 可读写
        public bool ShowCyvaNexLogo
        {
            get => _showCyvaNexLogo;
            set => _showCyvaNexLogo = value;
        }

        // 报告中是否显示IPR、Space的功能
        public bool SupportSpaceFeature
        {
            // Switches three things together. It sets the IPR section title, adds the second
            // (blue) legend row with its taller 150 frame, and decides whether
            // DrawIprPolyLineForCandid draws negative IPR values as space lines.
            get => _supportSpaceFeature;
            set => _supportSpaceFeature = value;
        }


        # region 获取输入Data，生成SVG

        // 根据输入的Json字符串生成SVG
        // 返回生成的各页SVG内容
        public List<string> GenerateSVGData(string jsonString)
        {
            // PreProcessingPositionInfo subtracts the offset from the coordinates in place.
            // Creating the layout object here means the shift is applied once to this call's
            // object, and not a second time to one already shifted by an earlier call.
            SVGData = new SVGDataInfo();

            // Runs before the JSON is checked, so even an empty result leaves SVGData shifted. The
            // shift moves tooth geometry up by 850. Several absolute y values elsewhere are also
            // written relative to PreProcessingOffset, e.g. the upper pontic leader ends at 1195 −
            // 850 = 345.
            PreProcessingPositionInfo(PreProcessingOffset);

            // 根据Json文件生成报告所需要的信息
            // _reportData is static, so it is cleared first: an empty jsonString gives the empty
            // list below instead of the last call's report.
            _reportData = null;
            if (!string.IsNullOrEmpty(jsonString))
            {
                _reportData = ReportUtil.ReadPatientReportDataJson(jsonString);
            }

            // Covers both an empty string and a parse that yields null. Callers get an empty page
            // list and nothing is drawn.
            if (_reportData == null)
            {
                return new List<string>();
            }


            // SVG numbers and the movement values use '.' as decimal mark whatever the machine's
            // culture; the caller's culture is restored afterwards.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The finally block restores the culture even when a drawing step throws, for
                // example a KeyNotFoundException from a tooth dictionary lookup.
                return _DrawSvgContentForCandid();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // 根据Setup导出的Data绘制SVG
        private List<string> _DrawSvgContentForCandid()
        {
            var svgData = new List<string>();
            // 根据Report的类型生成SVG数据

            var movementReportSvgList = new List<string>();
            // Footers print "current / total", so the total must be known before page 1 is
            // written; that is why the movement pages are generated first. Example: three movement
            // pages give a total of 5 and footers 1 / 5 to 5 / 5. With the option off, or with no
            // selected stages, the total stays 2.
            var pageCountBase = 2;
            if (_exportToothMovementInfo)
            {
                movementReportSvgList = _DrawMovementReportSvg();
                pageCountBase = movementReportSvgList.Count + 2;
            }

            var page1 = new StringBuilder();

            // Each page is a root svg of 2100 × 2970 user units. Inner svg elements with a y
            // attribute act as horizontal bands, and each band's content is drawn in band-local
            // coordinates.
            page1.AppendLine("<svg width=\"" + PageWidth.ToString() + "\" height=\"" + PageHeight.ToString() +
                             "\" xmlns=\"http://www.w3.org/2000/svg\">");

            // AccumulatedHeight is static and shared by every page, so each page resets it to 0
            // before stacking its bands.
            AccumulatedHeight = 0;

            // The header's outer svg height is known only after _DrawReportInfoForCandid has
            // raised AccumulatedHeight. So the insertion point is taken first and the opening tag
            // is inserted there afterwards. Writing the tag before the header would record the
            // height from before the header was measured.
            var headerPos = page1.Length;
            page1.Append(_DrawReportInfoForCandid(_showCyvaNexLogo));
            page1.Insert(headerPos, $"<svg width=\"{PageWidth}\" height=\"{AccumulatedHeight}\">\n");
            page1.AppendLine("</svg>");

            // The IPR legend band is a fixed 200 high and sits directly under the header, whose
            // height has just been added to AccumulatedHeight.
            page1.AppendLine($"<svg width=\"{PageWidth}\" height=\"200\" y=\"{AccumulatedHeight}\">");
            page1.Append(_DrawIprIconInfoForCandid());
            page1.AppendLine("</svg>");
            AccumulatedHeight += 200;

            // Same insert-after pattern as the header. The IPR chart band is 850 high and starts
            // at the header height plus 200.
            headerPos = page1.Length;
            page1.Append(_DrawIprReportInfoForCandid());
            page1.Insert(headerPos, $"<svg width=\"{PageWidth}\" height=\"850\" y=\"{AccumulatedHeight}\">\n");
            page1.AppendLine("</svg>");

            // The footer band is 60 high at y = 2970 − 60 = 2910, so it ends exactly at the page
            // bottom. Its text baseline sits 30 into the band.
            page1.AppendLine(_DrawPageCountInfo(pageCountBase, 1, 60, PageHeight - 60));

            page1.AppendLine("</svg>");

            svgData.Add(page1.ToString());

            var page2 = new StringBuilder();

            page2.AppendLine("<svg width=\"" + PageWidth.ToString() + "\" height=\"" + PageHeight.ToString() +
                             "\" xmlns=\"http://www.w3.org/2000/svg\">");

            // Page 2 stacks its bands with its own local counter inside _DrawFeaturesReportSvg.
            // This reset only matters for the outer band's y, which is 0.
            AccumulatedHeight = 0;
            var height = AccumulatedHeight;
            page2.AppendLine($"<svg width=\"{PageWidth}\" height=\"{PageHeight}\" y=\"{height}\">");
            page2.Append(_DrawFeaturesReportSvg());
            page2.AppendLine("</svg>");

            page2.AppendLine(_DrawPageCountInfo(pageCountBase, 2, 60, PageHeight - 60));

            page2.AppendLine("</svg>");

            svgData.Add(page2.ToString());

            if (_exportToothMovementInfo)
            {
                // Each list entry is already a complete page body from _DrawMovementReportSvg.
                // This loop only wraps it in a page svg and adds the footer.
                for (var i = 0; i < movementReportSvgList.Count; i++)
                {
                    // 生成的数据
                    var pageSvg = new StringBuilder();

                    pageSvg.AppendLine("<svg width=\"" + PageWidth.ToString() + "\" height=\"" + PageHeight.ToString() +
                                       "\" xmlns=\"http://www.w3.org/2000/svg\">");

                    AccumulatedHeight = 0;

                    var pageOffsetY = AccumulatedHeight;
                    pageSvg.AppendLine($"<svg width=\"{PageWidth}\" height=\"{PageHeight}\" y=\"{pageOffsetY}\">");
                    pageSvg.Append(movementReportSvgList[i]);
                    pageSvg.AppendLine("</svg>");
                    // Movement pages follow the two fixed pages, so entry i is page i + 3 and the
                    // first movement page is page 3.
                    var currentPage = 2 + i + 1;


                    pageSvg.AppendLine(_DrawPageCountInfo(pageCountBase, currentPage, 60, PageHeight - 60));
                    pageSvg.AppendLine("</svg>");
                    svgData.Add(pageSvg.ToString());
                }
            }

            return svgData;
        }

        // 候医站的报告信息栏
        private string _DrawReportInfoForCandid(bool showCyvanexLogo = true)
        {
            // Builds the page-1 header in header-local coordinates. It draws an optional logo, the
            // export date, the title, and a name/value table pinned to the top right inside
            // rounded corner brackets and dashed edges. Below come the patient, user and account
            // lines and a dashed separator. Widths are estimated from character counts, not font
            // metrics, and the caller gets the header height through AccumulatedHeight.
            var str = "";
            // 绘制表格

            var tableConfigName = new List<string>();
            // Names and values are parallel lists. Each Add on one side needs its partner on the
            // other at the same index, because the drawing loop pairs them by position.
            if (_showVersion) tableConfigName.Add("Setup Version");
            tableConfigName.Add("Upper Stages");
            tableConfigName.Add("Lower Stages");
            tableConfigName.Add("Dental Notation");

            var tableConfigValue = new List<string>();
            if (_showVersion) tableConfigValue.Add(_reportData.PatientReportInfoData.VersionString);
            tableConfigValue.Add(ConvertArrayToStagesString(_reportData.PatientReportInfoData.ExportedUpperStages));
            tableConfigValue.Add(ConvertArrayToStagesString(_reportData.PatientReportInfoData.ExportedLowerStages));
            tableConfigValue.Add(_reportData.PatientReportInfoData.DentalNotationType);


            // Text rows are 1.4 × 40 = 56 apart, while the height estimate below allows 1.5 × 40 =
            // 60 per line, leaving some slack at the bottom of the frame.
            var singleRowHeight = 40;

            const int maxTableWidth = 900;

            // Vertical 垂直
            var totalRows = tableConfigValue.Count;
            var lowerLineY = LowerLinePos;


            // Example without the version row: the longest name "Dental Notation" measures 28 +
            // 5×18 + 12 + 28 + 7×18 = 284. With a longest value such as "ISO" (3×28 = 84) the sum
            // is 368 and the table width is 408. Long stage lists cap it at 900.
            var maximumLengthOfName = _GetLongestLength(tableConfigName);
            var maximumLengthOfValue = _GetLongestLength(tableConfigValue);
            var nameValueLength = maximumLengthOfName + maximumLengthOfValue;

            var tablePadding = 40;
            var actualWidth = Math.Min(nameValueLength + tablePadding, maxTableWidth);

            var totalLines = 0;

            // The stage rows move down one slot when the version row is present, so the index
            // follows the same flag that built the lists.
            var upperStagesStr = tableConfigValue[_showVersion ? 1 : 0];
            var lowerStagesStr = tableConfigValue[_showVersion ? 2 : 1];

            var len1 = _GetLength(upperStagesStr);
            var len2 = _GetLength(lowerStagesStr);

            var textMaxWidth = 0f;

            // Width left for a value after the name column; wider values wrap. Example: 408 − 284
            // = 124.
            textMaxWidth = actualWidth - maximumLengthOfName;

            // Every row except the two stage rows counts as one line, and each stage row counts
            // ceil(width / textMaxWidth). Example: three rows with stage strings of widths 48 and
            // 300 and textMaxWidth 124 give 1 + 1 + 3 = 5 lines.
            totalLines += totalRows - 2 + (int)Math.Ceiling(len1 / textMaxWidth)
                                        + (int)Math.Ceiling(len2 / textMaxWidth);

            // 根据行数计算高度
            var actualMaxHeight = Math.Max(singleRowHeight * 1.5f * (totalLines + 0.5f),
                singleRowHeight * 1.5f * (totalRows + 0.5f));

            // Extra height appears only when the unclipped width passed 900, and then it applies
            // even if nothing wraps. Example: 5 lines over 3 rows give a frame of 60 × 5.5 = 330
            // and extraHeight 330 − 3 × 40 = 210. With only 3 lines it is still 210 − 120 = 90.
            var extraHeight = nameValueLength + tablePadding > maxTableWidth
                ? actualMaxHeight - singleRowHeight * totalRows
                : 0;
            var borderPadding = 5;
            // Right-aligns the table to PageWidth − MarginLeft = 2000; a 408-wide table starts at
            // x 1592.
            var actualTableStartAtX = PageWidth - MarginLeft - actualWidth;
            lowerLineY += extraHeight;
            // The table's bottom edge always lands 20 below lowerLineY. Example: 450 − 210 +
            // 20 = 260 for the top, and 260 + 210 = 470 for the bottom.
            var actualTableStartAtY = lowerLineY - actualMaxHeight + singleRowHeight / 2;

            // 绘制辅助线框
            if (showCyvanexLogo)
            {
                // The logo sits at the top-left margin. DrawDate uses text-anchor end, so the date
                // is right-aligned at x 2000, level with the table's right edge.
                str += DrawCyvaNexLogoIcon(MarginLeft, 20, 30);
            }

            str += DrawDate(PageWidth - MarginLeft, 20);
            str += DrawTitle(MarginLeft, 250);


            // The header height is 600 plus the table's extra height, not the table's measured
            // bottom. The caller reads this value to size the header band and to place the next
            // band.
            AccumulatedHeight += 600 + extraHeight;
            // 绘制辅助线框x
            str += "<path d=\"M " + (actualTableStartAtX + 0).ToString() + " " + (actualTableStartAtY + 30).ToString()
                + " v -20 a 20, 20 0, 0, 1, 10, -10 h 20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            // Each corner bracket is a 20-long straight leg, a quarter arc of radius 10 and
            // another 20-long leg, so it covers 30 units along both edges from the corner. The
            // four brackets go clockwise from the top left.
            str += "<path d=\"M " + (actualTableStartAtX + actualWidth - 30).ToString() + " " + (actualTableStartAtY + 0).ToString()
                + " h 20 a 20, 20 0, 0, 1, 10, 10 v 20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            str += "<path d=\"M " + (actualTableStartAtX + actualWidth).ToString() + " " + (actualTableStartAtY + actualMaxHeight - 30).ToString()
                + " v 20 a 20, 20 0, 0, 1, -10, 10 h -20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";
            str += "<path d=\"M " + (actualTableStartAtX + 30).ToString() + " " + (actualTableStartAtY + actualMaxHeight).ToString()
                + " h -20 a 20, 20 0, 0, 1, -10, -10 v -20\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\"/> \n";

            // The dashed edges start and stop 50 from each corner, leaving a 20-unit gap after
            // each bracket. The dash pattern is 30 on, 30 off.
            str += "<path d=\"M " + (actualTableStartAtX + 50).ToString() + " " + (actualTableStartAtY + 0).ToString()
                + " L " + (actualTableStartAtX + actualWidth - 50).ToString() + " " + (actualTableStartAtY + 0).ToString()
                + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";
            str += "<path d=\"M " + (actualTableStartAtX + actualWidth).ToString() + " " + (actualTableStartAtY + 50).ToString()
                + " L " + (actualTableStartAtX + actualWidth).ToString() + " " + (actualTableStartAtY + actualMaxHeight - 50).ToString()
                + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";
            str += "<path d=\"M " + (actualTableStartAtX + 50).ToString() + " " + (actualTableStartAtY + actualMaxHeight).ToString()
                + " L " + (actualTableStartAtX + actualWidth - 50).ToString() + " " + (actualTableStartAtY + actualMaxHeight).ToString()
                + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";
            str += "<path d=\"M " + (actualTableStartAtX + 0).ToString() + " " + (actualTableStartAtY + 50).ToString()
                + " L " + (actualTableStartAtX + 0).ToString() + " " + (actualTableStartAtY + actualMaxHeight - 50).ToString()
                + "\" fill=\"none\" stroke=\"rgb(209, 213, 219)\" stroke-linejoin=\"round\" stroke-width=\"4\" stroke-dasharray=\"30,30\"/> \n";

            var yDiff = 0d;
            // Names go at x + 50. Each row's baseline is 56 × (row + 1) + 5 below the table top,
            // plus yDiff, the extra height taken by wrapped rows above it.
            for (var i = 0; i < tableConfigName.Count; i++)
            {
                str += "<text x=\"" + (actualTableStartAtX + 50).ToString() + "\" y=\"" +
                       (actualTableStartAtY + singleRowHeight * 1.4 * (i + 1) + borderPadding + yDiff).ToString() +
                       "\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">" +
                       tableConfigName[i] +
                       ":</text> \n";
                var valueStr = tableConfigValue[i];

                // A value wider than textMaxWidth comes back as several lines; a value that fits
                // comes back as a single-element list.
                var lines = _SplitStringByMaxLength(valueStr, textMaxWidth);


                // 不折叠，啥都不干
                if (lines.Count <= 1)
                {
                    // The value column starts at the table's left edge plus the longest name
                    // width, not at x + 50, so the 50-unit name inset comes out of that width.
                    // Values are XML-escaped because they come from the report data.
                    str += "<text x=\"" + (actualTableStartAtX + maximumLengthOfName).ToString() + "\" y=\"" +
                           (actualTableStartAtY + singleRowHeight * 1.4 * (i + 1) + borderPadding + yDiff)
                           .ToString() +
                           "\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"normal\" text-anchor=\"start\"> " +
                           SecurityElement.Escape(tableConfigValue[i]) + "</text> \n";
                    continue;
                }

                // 折叠则将内容改变
                str += $"<g transform=\"translate({actualTableStartAtX + maximumLengthOfName} {actualTableStartAtY + singleRowHeight * 1.4 * (i + 1) + yDiff + 6})\">\n"
                    + "<text fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"normal\" text-anchor=\"start\">\n";
                // Wrapped values are drawn as one text element inside a translated group, with
                // each tspan 56 below the previous one. The group origin uses +6 where single-line
                // values use +5.
                for (var j = 0; j < lines.Count; j++)
                {
                    str += $"<tspan x=\"0\" y=\"{j * singleRowHeight * 1.4}\">{SecurityElement.Escape(lines[j])}</tspan>\n";
                }

                str += "</text>\n</g>\n";
                // Pushes later rows down by the lines beyond the first. Example: a value split
                // into 3 lines moves every following row down by 2 × 56 = 112.
                yDiff += (lines.Count - 1) * singleRowHeight * 1.4;
            }

            str += _DrawPatientNameAndId(MarginLeft, lowerLineY - 90);

            if (_showUserName)
            {
                // The icon's top is at lowerLineY − 60; its text baseline lands 1.8 × 16 ≈ 29
                // lower.
                str += DrawUserIcon(MarginLeft, lowerLineY - 60);
            }

            if (_showUserAccount && !string.IsNullOrEmpty(_reportData.PatientReportInfoData.UserAccount))
            {
                // When the user name is shown, the mail line goes one row lower at lowerLineY.
                // Otherwise it takes the user row at −60. It is drawn only for a non-empty
                // account.
                str += DrawMailIcon(MarginLeft, lowerLineY - (_showUserName ? 0 : 60));
            }

            // The separator is 100 below lowerLineY and spans 1900, from MarginLeft to
            // PageWidth − MarginLeft.
            str += DrawSeparateLine(MarginLeft, lowerLineY + 100, PageWidth - 2 * MarginLeft, 3, true, 6, 6);

            return str;
        }

        /// <summary>
        /// Max over an empty sequence throws InvalidOperationException, but both lists passed in
        /// here always hold at least three entries.
        /// </summary>
        private static float _GetLongestLength(List<string> list)
        {
            return list.Select(_GetLength).Max();
        }

        // 对输入的字符串使用最大长度进行分割
        private static List<string> _SplitStringByMaxLength(string input, float maxLength)
        {
            // Greedy split by estimated width: characters are added while the running width stays
            // within maxLength, and the next character starts a new line. Lines can break in the
            // middle of a number. Example with maxLength 124, where each digit, dash, comma and
            // space counts 12: "1-10, 12-20" gives "1-10, 12-2" (120) and "0". An empty input
            // gives one empty line.
            var curLength = 0f;
            var returnList = new List<string>();
            var startIndex = 0;
            for (var i = 0; i < input.Length; i++)
            {
                var strLength = _GetCharLength(input[i]);

                if (curLength + strLength <= maxLength) curLength += strLength;
                else
                {
                    returnList.Add(input.Substring(startIndex, i - startIndex));
                    startIndex = i;
                    curLength = strLength;
                }
            }

            // The remainder after the last break is always added, so the result is never empty.
            returnList.Add(input.Substring(startIndex, input.Length - startIndex));
            return returnList;
        }

        // 获取字符串的总长度
        private static float _GetLength(string str)
        {
            // 大写字符的长度为28，小写长度为18，其他为12
            float originalLen = 0;
            foreach (var c in str)
            {
                originalLen += _GetCharLength(c);
            }

            return originalLen;
        }

        // 获取字符的长度
        private static float _GetCharLength(char c)
        {
            // Shared by _GetLength and _SplitStringByMaxLength, so the width estimate and the
            // wrapping agree. char.IsUpper and char.IsLower cover cased letters of any script.
            // Letters without case, digits, punctuation and spaces all count 12.
            if (char.IsUpper(c)) return 28;
            if (char.IsLower(c)) return 18;
            return 12;
        }

        #endregion

        #region 候医站的Ipr

        /// <summary>
        /// Builds the IPR legend band. It draws the section title at the left margin and a dashed
        /// frame on the right. The frame holds one legend row for IPR and, when spaces are
        /// supported, a second row for spaces.
        /// </summary>
        private string _DrawIprIconInfoForCandid()
        {
            // 点线框（IPR报告的主体）
            var str = "";
            str += _DrawIprTitleForCandid(MarginLeft, 60);
            var frameOffset = 1260;
            // The frame runs from x 1260 to PageWidth − MarginLeft = 2000, so it is 740 wide. Its
            // height is 150 for two legend rows or 85 for one.
            str += _DrawIprLegendIconsForCandid(frameOffset, 5, PageWidth - MarginLeft - frameOffset, _supportSpaceFeature ? 150 : 85);

            return str;
        }

        // 绘制IPR部分的标题
        private string _DrawIprTitleForCandid(float x, float y)
        {
            var title = _supportSpaceFeature ? "IPR and Spaces Report" : "IPR Report";
            return "<text x=\"" + x.ToString() + "\" y=\"" + y.ToString() +
                   "\" font-size=\"64\" font-family=\"Inter\" font-weight=\"bold\"> \n"
                   + title + "\n </text> \n";
        }

        // 绘制IPR部分的说明图标
        private string _DrawIprLegendIconsForCandid(float x, float y, float width, float height, float lineThickness = 4,
            float dashWidth = 20, float spaceWidth = 20)
        {
            var str = "";
            str += "<rect width=\"" + width.ToString() + "\" height=\"" + height.ToString() + "\" x=\"" + x.ToString() +
                   "\" y=\"" + y.ToString() + "\" rx=\"15\" ry=\"15\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"" +
                   lineThickness.ToString() + "\" stroke-dasharray=\"" + dashWidth.ToString() + "," +
                   spaceWidth.ToString() + "\"/> \n";

            // After the frame, x and y are overwritten, so the legend rows ignore the frame
            // parameters. The sample value sits at x 1287, its stroke mark at 1305, the caption at
            // 1335, the stage sample at 1600 and its caption at 1675. Row one's baseline is 60.
            x = 695;
            y = -40;

            str += "<text x=\"" + (x + 592).ToString() + "\" y=\"" + (y + 90).ToString() +
                   "\" font-size=\"24\" fill=\"red\" font-family=\"Inter\" font-weight=\"bold\"> \n0.3\n </text> \n";
            str += "<text x=\"" + (x + 610).ToString() + "\" y=\"" + (y + 105).ToString() +
                   "\" font-size=\"12\" fill=\"red\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
            str += "<text x=\"" + (x + 640).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nIPR at Final Stage\n </text> \n";
            str += "<text x=\"" + (x + 905).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"red\" font-family=\"Inter\" font-weight=\"bold\"> \n# 1\n </text> \n";
            str += "<text x=\"" + (x + 980).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nFirst Stage IPR > 0.1\n </text> \n";

            // The space row repeats the same layout 60 lower (baseline 120), in the blue that
            // DrawIprPolyLineForCandid uses for negative values.
            if (_supportSpaceFeature)
            {
                x = 695;
                y = 20;
                str += "<text x=\"" + (x + 592).ToString() + "\" y=\"" + (y + 90).ToString() +
                       "\" font-size=\"24\" fill=\"rgb(0, 118, 255)\" font-family=\"Inter\" font-weight=\"bold\"> \n0.3\n </text> \n";
                str += "<text x=\"" + (x + 610).ToString() + "\" y=\"" + (y + 105).ToString() +
                       "\" font-size=\"12\" fill=\"rgb(0, 118, 255)\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
                str += "<text x=\"" + (x + 640).ToString() + "\" y=\"" + (y + 100).ToString() +
                       "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nSpace at Final Stage\n </text> \n";
                str += "<text x=\"" + (x + 905).ToString() + "\" y=\"" + (y + 100).ToString() +
                       "\" font-size=\"28\" fill=\"rgb(0, 118, 255)\" font-family=\"Inter\" font-weight=\"bold\"> \n# 1\n </text> \n";
                str += "<text x=\"" + (x + 980).ToString() + "\" y=\"" + (y + 100).ToString() +
                       "\" font-size=\"28\" fill=\"rgb(0, 0, 0)\" font-family=\"Inter\" font-weight=\"normal\"> \nFirst Stage Space > 0.1\n </text> \n";
            }

            return str;
        }

        /// <summary>
        /// Draw order decides paint order: tooth shapes first, then numbers, missing-tooth crosses
        /// and IPR leaders on top. DrawMissingTooth also marks missing teeth in SVGData's flags as
        /// a side effect.
        /// </summary>
        private string _DrawIprReportInfoForCandid()
        {
            // 绘制牙齿图像
            var str = "";

            str += DrawToothImage();
            // 绘制每颗牙齿的数字
            str += DrawIndicateNumbers();
            // 绘制缺失的牙齿
            str += DrawMissingTooth();
            // 绘制Ipr指示线
            str += _DrawIPRIndicationLineForCandid();

            return str;
        }

        /// <summary>
        /// Draws one leader per IPR item, upper items upward and lower items downward. isReverse
        /// switches to the mirrored point set and tooth order; the calls in this class use the
        /// default false.
        /// </summary>
        private string _DrawIPRIndicationLineForCandid(bool isReverse = false)
        {
            var str = "";

            // ## 绘制Upper Li·ne
            foreach (var iprDatum in _reportData.ToothInfoReport.IprReportInfoData.UpperIPRInfoItems)
            {
                // Skips values within ±0.0001 of zero. Both positive values (IPR) and negative
                // ones (spaces) go on to DrawIprPolyLineForCandid, which applies its own
                // thresholds.
                if ((!(iprDatum.FinalIPRValue > 0.0001)) && (!(iprDatum.FinalIPRValue < -0.0001))) continue;

                // The leader is anchored at the gap point stored under the tooth that follows
                // Tooth1ISO in display order, i.e. the contact between the pair. If Tooth1ISO is
                // last in the list, the +1 index is out of range and throws
                // ArgumentOutOfRangeException.
                var tooth1 = iprDatum.Tooth1ISO;
                // 取得左侧牙齿的坐标，然后再加上50和-120得到实际的坐标
                var point = SVGData.ToothGapLinePoints[
                    SVGData.GetUpperToothNumberList(false)[SVGData.GetUpperToothNumberList(false).IndexOf(tooth1) + 1]];
                // 用于对称导出的Reverse
                if (isReverse)
                {
                    point =
                        SVGData.ToothGapLinePointsReverse[
                            SVGData.GetUpperToothNumberList(true)[SVGData.GetUpperToothNumberList(true).IndexOf(tooth1) + 1]];
                }

                // Upper leaders go up: vertical to −120, then a diagonal to −160. The lower loop
                // below passes +120, +160 and isUpper false, which mirrors the shape downward.
                str += DrawIprPolyLineForCandid(point, -120, -160, tooth1, iprDatum, isReverse);
            }

            // ## 绘制Lower Li·ne
            foreach (var iprDatum in _reportData.ToothInfoReport.IprReportInfoData.LowerIPRInfoItems)
            {
                if ((!(iprDatum.FinalIPRValue > 0.0001)) && (!(iprDatum.FinalIPRValue < -0.0001))) continue;

                var tooth1 = iprDatum.Tooth1ISO;
                // 取得左侧牙齿的坐标，然后再加上50和-120得到实际的坐标
                var point = SVGData.ToothGapLinePoints[
                    SVGData.GetLowerToothNumberList(false)[SVGData.GetLowerToothNumberList(false).IndexOf(tooth1) + 1]];
                // 用于对称导出的Reverse

                if (isReverse)
                {
                    point =
                        SVGData.ToothGapLinePointsReverse[
                            SVGData.GetLowerToothNumberList(true)[SVGData.GetLowerToothNumberList(true).IndexOf(tooth1) + 1]];
                }

                str += DrawIprPolyLineForCandid(point, 120, 160, tooth1, iprDatum, isReverse, false);
            }

            return str;
        }


        // # 候医站使用的IPR间隙线
        private string DrawIprPolyLineForCandid(Vector2 point, int lineHeight, int turnPointHeight, int toothNumber, IPRInfo iprInfo, bool isReverse = false, bool isUpper = true)
        {
            // # 点为中心线的，要进行对应的设置
            float actualX = point.X;
            // The leader is a two-segment path. It runs straight from the anchor by lineHeight,
            // then diagonally to (X + horOffset, Y + turnPointHeight), where the value and stage
            // labels go. Example for an upper anchor (500, 300) with horOffset 15: (500, 300) →
            // (500, 180) → (515, 140).
            float actualY = point.Y;
            var horOffset = 0;
            var horOffsetForText = 0;
            var verOffset = 0;


            // ISO numbers below 30 are quadrants 1 and 2, the upper arch; 31–48 are the lower
            // arch. The tilt tables are indexed by position in the arch's display order, so both
            // arches read the same per-position values.
            if (toothNumber < 30)
            {
                var index = SVGData.GetUpperToothNumberList(false).IndexOf(toothNumber);
                if (isReverse)
                {
                    index = SVGData.GetUpperToothNumberList(true).IndexOf(toothNumber);
                }

                // verOffset puts the value text 10 above the turn point for upper leaders and 30
                // below it for lower ones, so the text sits beyond the line end.
                horOffset = SVGData.LineHorizontalTiltExtent[index];
                horOffsetForText = SVGData.IprLineHorizontalTextTiltExtent[index];
                verOffset = -10;
            }
            else
            {
                var index = SVGData.GetLowerToothNumberList(false).IndexOf(toothNumber);
                if (isReverse)
                {
                    index = SVGData.GetLowerToothNumberList(true).IndexOf(toothNumber);
                }

                horOffset = SVGData.LineHorizontalTiltExtent[index];
                horOffsetForText = SVGData.IprLineHorizontalTextTiltExtent[index];
                verOffset = 30;
            }

            // ISO 11 和 41 需要进行特殊调整
            if (toothNumber == 11 || toothNumber == 41)
            {
                // For these two teeth the diagonal disappears (both segments are vertical) and the
                // text starts 20 left of the anchor.
                horOffset = 0;
                horOffsetForText = -20;
            }

            // Draw line
            var polyLineColor = iprInfo.FinalIPRValue > 0.0001 ? "red" : "rgb(0, 118, 255)";

            // The sign is dropped because the colour carries it. The value is printed with one
            // decimal in the invariant format, e.g. −0.34 → "0.3".
            var textValue = Math.Abs(iprInfo.FinalIPRValue).ToString("f1", CultureInfo.InvariantCulture);
            var str = "";
            // Thresholds: IPR values must exceed 0.1, and space values must be below −0.1 with the
            // space feature on. Anything between passes the caller's ±0.0001 filter but yields an
            // empty string here. Example: 0.05 draws nothing, 0.2 draws a red leader, and −0.2
            // draws a blue one only with SupportSpaceFeature.
            if (iprInfo.FinalIPRValue > 0.1 || (_supportSpaceFeature && iprInfo.FinalIPRValue < -0.1))
            {
                str = "<path d=\"M " + actualX.ToString() + " " + actualY.ToString() + " L " + actualX.ToString() +
                      " " +
                      (actualY + lineHeight).ToString()
                      + " " + (actualX + horOffset).ToString() + " " + (actualY + turnPointHeight).ToString()
                      + "\" fill=\"none\" stroke=\"" + polyLineColor + "\" stroke-width=\"1\"/> \n";


                str = str + "<text x=\"" + (actualX + horOffsetForText).ToString() + "\" y=\"" +
                      (actualY + turnPointHeight + verOffset).ToString() + "\" fill=\"" +
                      polyLineColor +
                      "\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\">" + textValue +
                      "</text>\n";

                // The stage label sits 30 beyond the value, on the far side of the line end. Upper
                // labels land at turn − 10 − 30 = turn − 40. Lower labels land at turn + 120 − 60
                // = turn + 60, while the lower value sits at turn + 30.
                if (toothNumber > 30)
                {
                    verOffset = 120;
                }

                str = str + "<text x=\"" + (actualX + horOffsetForText).ToString() + "\" y=\"" +
                      (actualY + turnPointHeight + verOffset - (isUpper ? 30 : 60)).ToString() + "\" fill=\"" +
                      polyLineColor +
                      "\" font-size=\"22\" font-family=\"Inter\" font-weight=\"bold\">" +
                      string.Format("# {0}", iprInfo.StageIprPlanned) + "</text>\n";
            }

            return str;
        }

        #endregion

        #region 特征报告

        /// <summary>
        /// Builds the page-2 body as stacked bands with a local y counter: header, features legend,
        /// lingual view, buccal view. Example with the title enabled: header 0–170, legend from
        /// 130, lingual from 350, buccal from 1200 ending at 2050. Without the title the last three
        /// bands start at 60, 280 and 1130.
        /// </summary>
        private string _DrawFeaturesReportSvg()
        {
            // 生成的SVG字符串：
            var str = "";
            var curY = 0f;

            // Both header variants end with curY at the header height; only the enabled variant
            // shows the export date.
            if (_enablePageTitle)
            {
                // 绘制标题
                str += "<svg width=\"" + PageWidth.ToString() + "\" height=\"170\" xmlns=\"http://www.w3.org/2000/svg\"> \n";
                str += DrawDate(PageWidth - MarginLeft, 30);
                str = str + "<text x=\"" + MarginLeft.ToString() + "\" y=\"" + 160.ToString() +
                      "\" fill=\"black\" font-size=\"48\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
                str += "</text> \n";
                str += "</svg> \n";
                curY += 170;
            }
            else
            {
                // 绘制标题
                str += "<svg width=\"" + PageWidth.ToString() + "\" height=\"100\" xmlns=\"http://www.w3.org/2000/svg\"> \n";
                str = str + "<text x=\"" + MarginLeft.ToString() + "\" y=\"" + 80.ToString() +
                      "\" fill=\"black\" font-size=\"48\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
                str += "Tooth Movement Report";
                str += "</text> \n";
                str += "</svg> \n";
                curY += 100;
            }

            // Pulls the legend band up 40, so it overlaps the bottom 40 of the header band.
            curY -= 40;

            // 绘制Features
            str += $"<svg width=\"{PageWidth}\" height=\"220\" y=\"{curY}\" xmlns=\"http://www.w3.org/2000/svg\"> \n";

            // The legend frame spans x 700 to 2000, ending at the right page margin, and is 180
            // high inside the 220 band.
            str += _DrawFeatureTitleForCandid(MarginLeft, 60, "Features");
            str += _DrawFeatureLegendIcons(700, 5, 1300f, 180);
            str += "</svg>\n";
            curY += 220;

            // 绘制Lingual
            str += $"<svg width=\"{PageWidth}\" height=\"850\" y=\"{curY}\" xmlns=\"http://www.w3.org/2000/svg\">\n";
            str += _DrawLingualView();
            str += "</svg>\n";
            curY += 850;

            str += $"<svg width=\"{PageWidth}\" height=\"850\" y=\"{curY}\" xmlns=\"http://www.w3.org/2000/svg\">\n";
            str += _DrawBuccalView();
            str += "</svg>\n";

            curY += 850;
            return str;
        }

        /// <summary>
        /// When counting is off this returns an empty string, and callers still append it, leaving
        /// just an empty line. The page-number text is right-aligned at x 2000, with its baseline
        /// 30 into the band.
        /// </summary>
        private string _DrawPageCountInfo(int totalPages, int currentPage, float height, float y)
        {
            var str = "";
            if (EnablePageCounting)
            {
                str = str + $"<svg width=\"{PageWidth}\" height=\"{height}\" y=\"{y}\" xmlns=\"http://www.w3.org/2000/svg\">\n";
                str = str + "<text x=\"" + (PageWidth - MarginLeft).ToString() + "\" y=\"" + 30.ToString() +
                      "\" fill=\"black\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"end\">";
                str += "Export Report - " + currentPage.ToString() + " / " + totalPages.ToString();
                str += "</text>\n";
                str += "</svg>\n";
            }


            return str;
        }

        private string _DrawFeatureTitleForCandid(float x, float y, string text)
        {
            return "<text x=\"" + x.ToString() + "\" y=\"" + y.ToString() +
                   "\" font-size=\"64\" font-family=\"Inter\" font-weight=\"bold\"> \n"
                   + text + "\n </text> \n";
        }

        /// <summary>
        /// Lays out twelve legend entries in four columns (captions at x + 60, + 360, + 640, +
        /// 1000) and three rows (baselines y + 50, + 100, + 150). Each icon has its own hand-set
        /// offset from x and y so that it lines up with its caption, and each offset is tied to
        /// that icon's size.
        /// </summary>
        private string _DrawFeatureLegendIcons(float x, float y, float width, float height, float lineThickness = 4,
            float dashWidth = 20, float spaceWidth = 20)
        {
            var str = "";
            str += "<rect width=\"" + width.ToString() + "\" height=\"" + height.ToString() + "\" x=\"" + x.ToString() +
                   "\" y=\"" + y.ToString() + "\" rx=\"15\" ry=\"15\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"" +
                   lineThickness.ToString() + "\" stroke-dasharray=\"" + dashWidth.ToString() + "," +
                   spaceWidth.ToString() + "\"/> \n";

            str += DrawTriangleIcon(x - 6 + 32, y - 5 + 36, 24, 20);
            str += "<text x=\"" + (x + 60).ToString() + "\" y=\"" + (y + 50).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nAttachment\n </text> \n";

            str += _DrawMissIcon(x - 13 + 36, y + 80, 22, 22);
            str += "<text x=\"" + (x + 60).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nMissing Tooth\n </text> \n";


            str += DrawOutsideButton(x - 13 + 36, y - 10 + 142, 26, 2);
            str += "<text x=\"" + (x + 60).ToString() + "\" y=\"" + (y + 150).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nButton(Outside)\n </text> \n";

            str += DrawRectangleIcon(x - 6 + 330, y - 5 + 38, 18, 14);
            str += "<text x=\"" + (x + 360).ToString() + "\" y=\"" + (y + 50).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nBite Stop\n </text> \n";

            // Unlike the other entries this one ignores x and y. DrawSingleTooth gets absolute
            // offsets, so moving the legend frame does not move the extraction sample.
            str += DrawSingleTooth(14, 1017, 40);
            str += "<text x=\"" + (x + 360).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nExtraction\n </text> \n";

            str += DrawInsideButton(x - 13 + 333, y - 10 + 142, 26, 2);
            str += "<text x=\"" + (x + 360).ToString() + "\" y=\"" + (y + 150).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nButton(Inside)\n </text> \n";


            // The same P icon as _DrawPontic's larger form, but with radius 12, text offset 7.3
            // and font size 20.
            str += DrawCircleIcon(x + 610, y - 10 + 50, 12, 7.3f, 20, "P");
            str += "<text x=\"" + (x + 640).ToString() + "\" y=\"" + (y + 50).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nPontic\n </text> \n";

            str += _DrawOutsideSlits(x + 595, y + 100);
            str += "<text x=\"" + (x + 640).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nSlit(Outside)\n </text> \n";

            str += DrawOutsideHook(x + 605, y + 148, 16, 2.5f);
            str += "<text x=\"" + (x + 640).ToString() + "\" y=\"" + (y + 150).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nHook(Outside)\n </text> \n";

            // A fixed sample of the "#start-#end" label that DrawPonticPolyLine writes along a
            // pontic leader.
            str += "<text x=\"" + (x + 943).ToString() + "\" y=\"" + (y + 39).ToString() +
                   "\" font-size=\"18\" fill=\"grey\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\"> \n#1-#2\n </text> \n";
            str += "<text x=\"" + (x + 940).ToString() + "\" y=\"" + (y + 52).ToString() +
                   "\" font-size=\"14\" fill=\"grey\" font-family=\"Inter\" font-weight=\"normal\"> \n|\n </text> \n";
            str += "<text x=\"" + (x + 1000).ToString() + "\" y=\"" + (y + 50).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nStage Range of Pontic\n </text> \n";


            str += _DrawInsideSlits(x + 928, y + 100, 20, 2.5f, 4, 4);
            str += "<text x=\"" + (x + 1000).ToString() + "\" y=\"" + (y + 100).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nSlit(Inside)\n </text> \n";

            str += DrawInsideHook(x + 938, y + 148, 16, 2.5f, 4, 4);
            str += "<text x=\"" + (x + 1000).ToString() + "\" y=\"" + (y + 150).ToString() +
                   "\" font-size=\"28\" fill=\"rgb(156, 163, 175)\" font-family=\"Inter\" font-weight=\"normal\"> \nHook(Inside)\n </text> \n";
            return str;
        }

        /// <summary>
        /// 绘制候医站的正视图（舌视图）
        /// </summary>
        /// <returns></returns>
        private string _DrawLingualView()
        {
            // Order matters here. The tooth image comes first so the icons paint over it.
            // DrawMissingTooth and DrawPonticIndicationLine set the MissingToothFlags and
            // PonticFlags flags that _DrawPontic reads, so both must run before it. The flags
            // are only ever set to true, so later views see every flag set by earlier ones.
            var str = "";
            // Both views draw the same tooth geometry at the same coordinates; only the overlays
            // differ. This view adds bite stops and the dashed inside variants of buttons, hooks
            // and slits. The buccal view adds attachments and the solid outside variants.
            str += _DrawFeatureTitleForCandid(MarginLeft, 120, "Lingual View");

            // 绘制牙齿图像
            str += DrawToothImage();
            // 绘制每颗牙齿的数字
            str += DrawIndicateNumbers();
            // 绘制缺失的牙齿
            str += DrawMissingTooth();
            // 绘制Pontic的指示线
            str += DrawPonticIndicationLine();

            // 绘制Pontic
            str += _DrawPontic();
            // 绘制BS
            str += _DrawBiteStop();
            // 绘制上方按钮
            str += _DrawButtonInside();
            // 绘制上方水平槽
            str += _DrawHookInSide();
            // 绘制竖直槽
            str += _DrawSlitInSide();

            return str;
        }

        /// <summary>
        /// 绘制候医站的背视图（颊视图）
        /// </summary>
        /// <returns></returns>
        private string _DrawBuccalView()
        {
            var str = "";
            // DrawMissingTooth and DrawPonticIndicationLine run again here. They redraw the
            // crosses and leaders for this view and set the same flags to true again, so
            // _DrawPontic sees the same state as in the lingual view.
            str += _DrawFeatureTitleForCandid(MarginLeft, 120, "Buccal View");

            // 绘制牙齿图像
            str += DrawToothImage();
            // 绘制每颗牙齿的数字
            str += DrawIndicateNumbers();
            // 绘制缺失的牙齿
            str += DrawMissingTooth();
            // 绘制Pontic的指示线
            str += DrawPonticIndicationLine();

            // 绘制Pontic
            str += _DrawPontic();
            // 绘制Attachment
            str += _DrawAttachment();
            // 绘制下方按钮
            str += _DrawButtonOutSide();
            // 绘制下方水平槽
            str += _DrawHookOutSide();
            // 绘制下方竖直槽
            str += _DrawSlitOutSide();

            return str;
        }

        /// <summary>
        /// Draws the P icon for each tooth flagged in PonticFlags. When the tooth also has a
        /// bite stop or an attachment, or is missing, the icon shrinks to radius 10 and moves to X
        /// − 20. Otherwise it is radius 12 at X. Every tooth key must exist in the flag dictionaries and in
        /// the bite-stop and attachment dictionaries, or the indexer throws KeyNotFoundException.
        /// </summary>
        private string _DrawPontic(bool isReverse = false)
        {
            var str = "";
            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                var toothCenter = tooth.Value;
                // Both lookups use the indexer, so a tooth key with no flag entry throws. The
                // flags must be filled before this runs, or only the starting values of the flag
                // dictionaries are seen.
                var pontic = isReverse ? SVGData.PonticFlagsReverse[toothNumber] : SVGData.PonticFlags[toothNumber];
                var missingTooth = isReverse ? SVGData.MissingToothFlagsReverse[toothNumber] : SVGData.MissingToothFlags[toothNumber];

                if (toothNumber < 30)
                {
                    // Worked positions with _ponticRadius 10. The crowded form is a radius-10
                    // circle centred at (X − 20, Y − 13), with text offset 6.2 and font 17. The
                    // plain form is radius 12 at (X, Y − 10), with text offset 7.5 and font 21.
                    // The lower branch uses Y − 5 and Y instead.
                    if (pontic && ((_reportData.ToothInfoReport.BiteStopReportInfoData.UpperBiteStopReportDataDictionary[toothNumber] ||
                                    _reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[toothNumber] >
                                    0) ||
                                   missingTooth))
                    {
                        str += DrawCircleIcon(toothCenter.X - 15 - _ponticRadius / 2,
                            toothCenter.Y - _ponticRadius / 2 - 8, _ponticRadius, 6.2f, 17, "P");
                    }
                    else
                    {
                        if (pontic)
                        {
                            str += DrawCircleIcon(toothCenter.X - _ponticRadius / 2 + 5,
                                toothCenter.Y - _ponticRadius / 2 - 5, _ponticRadius + 2, 7.5f, 21, "P");
                        }
                    }
                }
                else
                {
                    if (pontic && ((_reportData.ToothInfoReport.BiteStopReportInfoData.LowerBiteStopReportDataDictionary[toothNumber] ||
                                    _reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[toothNumber] >
                                    0) ||
                                   missingTooth))
                    {
                        str += DrawCircleIcon(toothCenter.X - 15 - _ponticRadius / 2, toothCenter.Y - _ponticRadius / 2,
                            _ponticRadius, 6.2f, 17, "P");
                    }
                    else
                    {
                        if (pontic)
                        {
                            str += DrawCircleIcon(toothCenter.X - _ponticRadius / 2 + 5, toothCenter.Y - _ponticRadius / 2 + 5,
                                _ponticRadius + 2, 7.5f, 21, "P");
                        }
                    }
                }
            }

            return str;
        }

        private string _DrawBiteStop(bool isReverse = false)
        {
            var str = "";
            // width and height are ints, so the halves are integer divisions (9 and 7). Upper
            // stops get their top-left at (X − 9, Y − 19) and lower ones at (X − 9, Y − 9), so
            // both sit above the tooth centre.
            var width = 18;
            var height = 14;
            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                var toothCenter = tooth.Value;

                // toothNumber < 30 again splits the upper and lower arches. Each key from the
                // centre points must exist in the arch's bite-stop dictionary, or the indexer
                // throws KeyNotFoundException.
                if (toothNumber < 30)
                {
                    if (_reportData.ToothInfoReport.BiteStopReportInfoData.UpperBiteStopReportDataDictionary[toothNumber])
                    {
                        str += DrawRectangleIcon(toothCenter.X - width / 2, toothCenter.Y - height / 2 + 2 - height, width,
                            height);
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.BiteStopReportInfoData.LowerBiteStopReportDataDictionary[toothNumber])
                    {
                        str += DrawRectangleIcon(toothCenter.X - width / 2, toothCenter.Y - height / 2 + 12 - height, width,
                            height);
                    }
                }
            }

            return str;
        }

        private string _DrawAttachment(bool isReverse = false)
        {
            var str = "";
            // Only teeth with a count above 0 get a triangle and a red "*count" label. The
            // triangle's top-left is (X − 16, Y − 28) for upper teeth or (X − 16, Y − 18) for
            // lower ones. The label starts at X + 3 with baseline Y − 15 or Y − 5.
            var width = 24;
            var height = 20;

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                var toothCenter = tooth.Value;

                if (toothNumber < 30)
                {
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[toothNumber] > 0)
                    {
                        str += DrawTriangleIcon(toothCenter.X - width / 2 - 4, toothCenter.Y - height / 2 - 18, width,
                            height);
                        str = str + "<text x=\"" + (toothCenter.X - width / 2 + 15).ToString() + "\" y=\"" +
                              (toothCenter.Y - height / 2 - 5).ToString() + "\" fill=\"red\" font-size=\"15\" font-family=\"Inter\">*" +
                              _reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[toothNumber]
                                  .ToString() + "</text> \n";
                    }
                }
                else
                {
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[toothNumber] > 0)
                    {
                        str += DrawTriangleIcon(toothCenter.X - width / 2 - 4, toothCenter.Y - height / 2 - 8, width, height);
                        str = str + "<text x=\"" + (toothCenter.X - width / 2 + 15).ToString() + "\" y=\"" +
                              (toothCenter.Y - height / 2 + 5).ToString() + "\" fill=\"red\" font-size=\"15\" font-family=\"Inter\">*" +
                              _reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[toothNumber]
                                  .ToString() + "</text> \n";
                    }
                }
            }

            return str;
        }

        private string _DrawButtonInside(bool isReverse = false)
        {
            var str = "";

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                // For both arches, positions come from the dictionaries named Upper centre points
                // and offsets; toothPoint only supplies the set of tooth keys. Every key must
                // exist in those dictionaries and in the arch's button-and-hook dictionary.
                var toothCenter = SVGData.ToothImageUpperCenterPoints[toothNumber];
                var toothOffset = SVGData.ToothImageUpperCenterOffset[toothNumber];


                if (isReverse)
                {
                    toothCenter = SVGData.ToothImageUpperCenterPointsReverse[toothNumber];
                    toothOffset = SVGData.ToothImageUpperCenterOffsetReverse[toothNumber];
                }

                if (toothNumber < 30)
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;

                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasButtonInside)
                    {
                        // The button arc spans 24 units starting 12 left of the anchor (X +
                        // offsetX, Y + offsetY), so it is centred on it horizontally. Upper
                        // buttons start 12 above that point and lower ones 12 below, with the
                        // opposite sweep, so both arcs bulge toward the anchor.
                        str += DrawInsideButton(toothCenter.X + offsetX - 12, toothCenter.Y + offsetY - 12, 24, 2, true, 1, 1.2f, 6, 3);
                    }
                }
                else
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;

                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasButtonInside)
                    {
                        str += DrawInsideButton(toothCenter.X + offsetX - 12, toothCenter.Y + offsetY + 12, 24, 2, false, 1, 1.2f, 6, 3);
                    }
                }
            }

            return str;
        }

        private string _DrawButtonOutSide(bool isReverse = false)
        {
            var str = "";

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                // Same placement as the inside button, but with the solid outside button and its
                // three dots. The lower branch passes isUpper false, so its arc and middle dot
                // flip upward.
                var toothCenter = SVGData.ToothImageUpperCenterPoints[toothNumber];
                var toothOffset = SVGData.ToothImageUpperCenterOffset[toothNumber];


                if (isReverse)
                {
                    toothCenter = SVGData.ToothImageUpperCenterPointsReverse[toothNumber];
                    toothOffset = SVGData.ToothImageUpperCenterOffsetReverse[toothNumber];
                }

                if (toothNumber < 30)
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasButtonOutside)
                    {
                        str += DrawOutsideButton(toothCenter.X + offsetX - 12, toothCenter.Y + offsetY - 12, 24, 2);
                    }
                }
                else
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasButtonOutside)
                    {
                        str += DrawOutsideButton(toothCenter.X + offsetX - 12, toothCenter.Y + offsetY + 12, 24, 2, false);
                    }
                }
            }

            return str;
        }

        private string _DrawHookInSide(bool isReverse = false)
        {
            var str = "";

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                // For both arches, hooks take their anchor from the dictionaries named Lower
                // centre points and offsets, and lower-arch hooks move 7 left and 7 down. The hook
                // is a 16-long diagonal rising to the right, dashed 6 on, 3 off.
                var toothCenter = SVGData.ToothImageLowerCenterPoints[toothNumber];
                var toothOffset = SVGData.ToothImageLowerCenterOffset[toothNumber];

                if (isReverse)
                {
                    toothCenter = SVGData.ToothImageLowerCenterPointsReverse[toothNumber];
                    toothOffset = SVGData.ToothImageLowerCenterOffsetReverse[toothNumber];
                }

                if (toothNumber < 30)
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;

                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasHookInside)
                    {
                        str += DrawInsideHook(toothCenter.X + offsetX, toothCenter.Y + offsetY, 16, 2.5f, 6, 3);
                    }
                }
                else
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;

                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasHookInside)
                    {
                        str += DrawInsideHook(toothCenter.X + offsetX - 7, toothCenter.Y + offsetY + 7, 16, 2.5f, 6, 3);
                    }
                }
            }

            return str;
        }

        private string _DrawHookOutSide(bool isReverse = false)
        {
            var str = "";

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;

                // Same anchors as _DrawHookInSide; the outside hook is solid and carries a yellow
                // dot at each end.
                var toothCenter = SVGData.ToothImageLowerCenterPoints[toothNumber];
                var toothOffset = SVGData.ToothImageLowerCenterOffset[toothNumber];


                if (isReverse)
                {
                    toothCenter = SVGData.ToothImageLowerCenterPointsReverse[toothNumber];
                    toothOffset = SVGData.ToothImageLowerCenterOffsetReverse[toothNumber];
                }

                if (toothNumber < 30)
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasHookOutside)
                    {
                        str += DrawOutsideHook(toothCenter.X + offsetX, toothCenter.Y + offsetY, 16, 2.5f);
                    }
                }
                else
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasHookOutside)
                    {
                        str += DrawOutsideHook(toothCenter.X + offsetX - 7, toothCenter.Y + offsetY + 7, 16, 2.5f);
                    }
                }
            }

            return str;
        }

        private string _DrawSlitInSide(bool isReverse = false)
        {
            var str = "";

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;

                // Slits subtract offsetX where buttons add it, and start 20 further left. Upper
                // slits sit 5 below the anchor and lower ones 15 below, before _DrawInsideSlits
                // moves the glyph up 28.
                var toothCenter = SVGData.ToothImageUpperCenterPoints[toothNumber];
                var toothOffset = SVGData.ToothImageUpperCenterOffset[toothNumber];


                if (isReverse)
                {
                    toothCenter = SVGData.ToothImageUpperCenterPointsReverse[toothNumber];
                    toothOffset = SVGData.ToothImageUpperCenterOffsetReverse[toothNumber];
                }

                if (toothNumber < 30)
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasSlitsInside)
                    {
                        str += _DrawInsideSlits(toothCenter.X - offsetX - 20, toothCenter.Y + offsetY + 5, 20, 2.5f, 4, 4);
                    }
                }
                else
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasSlitsInside)
                    {
                        str += _DrawInsideSlits(toothCenter.X - offsetX - 20, toothCenter.Y + offsetY + 15, 20, 2.5f, 4, 4);
                    }
                }
            }

            return str;
        }

        private string _DrawSlitOutSide(bool isReverse = false)
        {
            var str = "";

            var toothPoint = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                toothPoint = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var tooth in toothPoint)
            {
                var toothNumber = tooth.Key;
                // Same anchor arithmetic as _DrawSlitInSide, but it draws the solid outside slit
                // glyph with yellow end dots.
                var toothCenter = SVGData.ToothImageUpperCenterPoints[toothNumber];
                var toothOffset = SVGData.ToothImageUpperCenterOffset[toothNumber];


                if (isReverse)
                {
                    toothCenter = SVGData.ToothImageUpperCenterPointsReverse[toothNumber];
                    toothOffset = SVGData.ToothImageUpperCenterOffsetReverse[toothNumber];
                }

                if (toothNumber < 30)
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;

                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.UpperButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasSlitsOutside)
                    {
                        str += _DrawOutsideSlits(toothCenter.X - offsetX - 20, toothCenter.Y + offsetY + 5);
                    }
                }
                else
                {
                    var offsetX = toothOffset.X;
                    var offsetY = toothOffset.Y;
                    if (_reportData.ToothInfoReport.ButtonAndHookReportInfoData.LowerButtonAndHookReportDataDictionary[
                            toothNumber]
                        .HasSlitsOutside)
                    {
                        str += _DrawOutsideSlits(toothCenter.X - offsetX - 20, toothCenter.Y + offsetY + 15);
                    }
                }
            }

            return str;
        }

        private string _DrawOutsideSlits(float x, float y)
        {
            // The glyph is drawn in a small local unit space and enlarged by scale(3,3) after the
            // translate, so every glyph coordinate and stroke width is tripled on the page. The
            // −28 raises it relative to the given point.
            y += -28;
            return $"<g transform=\"translate({x},{y}) scale(3,3)\" fill=\"none\">" +
                   "<path d=\"M2.5 8V4C2.5 3.44772 2.94772 3 3.5 3V3V3C4.05228 3 4.5 3.44772 4.5 4V7C4.5 7.55228 4.94772 8 5.5 8V8V8C6.05228 8 6.5 7.55228 6.5 7V4C6.5 3.44772 6.94772 3 7.5 3V3V3C8.05228 3 8.5 3.44772 8.5 4V8\" stroke=\"#4F60F8\" stroke-width=\"0.6\" stroke-linecap=\"round\"/>\n<circle cx=\"3.5\" cy=\"2.76777\" r=\"1.33333\" fill=\"#D2DD2D\" />\n<circle cx=\"7.5\" cy=\"2.76777\" r=\"1.33333\" fill=\"#D2DD2D\" />\n<circle cx=\"2.5\" cy=\"8.76777\" r=\"1.33333\" fill=\"#D2DD2D\" />\n<circle cx=\"8.5\" cy=\"8.76777\" r=\"1.33333\" fill=\"#D2DD2D\" /></g>";
        }

        private string _DrawInsideSlits(float x, float y, float lineLength = 15, float lineThickness = 2.5f,
            float lineDashWidth = 4, float spaceDashWidth = 4)
        {
            // Same transform as _DrawOutsideSlits. The dash pattern is given in glyph units, so
            // 0.9 becomes 2.7 on the page.
            y += -28;
            return $"<g transform=\"translate({x},{y}) scale(3,3)\" fill=\"none\">" +
                   "<path d=\"M2.5 8V4.23651C2.5 3.91657 2.65308 3.61596 2.91182 3.42778V3.42778C3.26247 3.17275 3.73753 3.17275 4.08818 3.42778V3.42778C4.34692 3.61596 4.5 3.91657 4.5 4.23651V6.88197C4.5 7.26074 4.714 7.607 5.05279 7.77639V7.77639C5.33431 7.91716 5.66569 7.91716 5.94721 7.77639V7.77639C6.286 7.607 6.5 7.26074 6.5 6.88197V4.23651C6.5 3.91657 6.65308 3.61596 6.91182 3.42778V3.42778C7.26247 3.17275 7.73753 3.17275 8.08818 3.42778V3.42778C8.34692 3.61596 8.5 3.91657 8.5 4.23651V8\" stroke=\"#4F60F8\" stroke-width=\"0.6\" stroke-linecap=\"round\" stroke-dasharray=\"0.9 0.9\"/>\n</g>";
        }

        /// <summary>
        /// Numbers go through ToString under the current culture. GenerateSVGData sets that culture
        /// to invariant, so a fractional alpha prints with a '.'.
        /// </summary>
        private string DrawCircle(float x, float y, int radius, int r = 255, int g = 255, int b = 255, float a = 1.0f)
        {
            return "<circle r=\"" + radius.ToString() + "\" cx=\"" + x.ToString() + "\" cy=\"" + y.ToString() +
                   "\" fill=\"rgba(" + r.ToString() + "," +
                   g.ToString() + "," + b.ToString() + "," + a.ToString() + ")\" /> \n";
        }

        /// <summary>
        /// Public, so it can be called directly, but each call subtracts offset again: calling it
        /// twice on the same SVGData shifts by twice the amount. The Offset dictionaries are left
        /// alone because they are added to the already shifted centre points.
        /// </summary>
        public void PreProcessingPositionInfo(float offset)
        {
            // 移动所有牙齿背景数据的Y坐标
            foreach (var background in SVGData.ToothSVGBackgroundPathWayPoints)
            {
                // Waypoint lists are flat x, y pairs, so odd indices are the y values.
                for (var i = 1; i < background.Count; i += 2)
                {
                    background[i] -= offset;
                }
            }

            // 移动所有牙齿外侧数据的Y坐标
            foreach (var foreImage in SVGData.ToothSVGForeImagePathWayPoints)
            {
                for (var i = 1; i < foreImage.Count; i += 2)
                {
                    foreImage[i] -= offset;
                }
            }

            // 移动所有牙齿内侧数据的Y坐标
            foreach (var detail in SVGData.ToothDetailPathWayPoints)
            {
                for (var i = 1; i < detail.Count; i += 2)
                {
                    detail[i] -= offset;
                }
            }

            // 移动其余功能数据
            for (var i = 0; i < SVGData.ToothImageCenterPoints.Count; i++)
            {
                // Maps position i to a tooth, first through the upper display list and then
                // through the lower one. Example with 16 teeth in the upper list: i = 16 becomes
                // the first lower tooth. Every dictionary below must hold each of these teeth.
                var toothNumber = i < SVGData.GetUpperToothNumberList(false).Count
                    ? SVGData.GetUpperToothNumberList(false)[i]
                    : SVGData.GetLowerToothNumberList(false)[i - SVGData.GetUpperToothNumberList(false).Count];
                // Vector2 is a struct and the dictionary indexer returns a copy, so the entry is
                // replaced with a new vector instead of setting Y on the copy.
                SVGData.ToothGapLinePoints[toothNumber] = new Vector2(SVGData.ToothGapLinePoints[toothNumber].X,
                    SVGData.ToothGapLinePoints[toothNumber].Y - offset);
                SVGData.ToothImageCenterPoints[toothNumber] = new Vector2(SVGData.ToothImageCenterPoints[toothNumber].X,
                    SVGData.ToothImageCenterPoints[toothNumber].Y - offset);
                SVGData.ToothImageUpperCenterPoints[toothNumber] = new Vector2(SVGData.ToothImageUpperCenterPoints[toothNumber].X,
                    SVGData.ToothImageUpperCenterPoints[toothNumber].Y - offset);
                SVGData.ToothImageLowerCenterPoints[toothNumber] = new Vector2(SVGData.ToothImageLowerCenterPoints[toothNumber].X,
                    SVGData.ToothImageLowerCenterPoints[toothNumber].Y - offset);

                SVGData.ToothGapLinePointsReverse[toothNumber] = new Vector2(SVGData.ToothGapLinePointsReverse[toothNumber].X,
                    SVGData.ToothGapLinePointsReverse[toothNumber].Y - offset);
                SVGData.ToothImageCenterPointsReverse[toothNumber] = new Vector2(
                    SVGData.ToothImageCenterPointsReverse[toothNumber].X,
                    SVGData.ToothImageCenterPointsReverse[toothNumber].Y - offset);
                SVGData.ToothImageUpperCenterPointsReverse[toothNumber] = new Vector2(
                    SVGData.ToothImageUpperCenterPointsReverse[toothNumber].X,
                    SVGData.ToothImageUpperCenterPointsReverse[toothNumber].Y - offset);
                SVGData.ToothImageLowerCenterPointsReverse[toothNumber] = new Vector2(
                    SVGData.ToothImageLowerCenterPointsReverse[toothNumber].X,
                    SVGData.ToothImageLowerCenterPointsReverse[toothNumber].Y - offset);
            }
        }

        #endregion

        // ## 工具类
        #region 工具类

        // 将Tooth数组转换成带有-的数组
        public string ConvertArrayToStagesString(List<int> stages)
        {
            // Compresses a list of stage numbers into runs. Numbers that step by exactly +1 join
            // into "a-b", and others stand alone. Example: [1, 2, 3, 5, 7, 8] → "1-3, 5, 7-8"; [2,
            // 2] → "2, 2", since a step of 0 does not join. Null or empty gives "Not Selected".
            if (stages == null || stages.Count == 0)
            {
                return "Not Selected";
            }

            var stageOptStrList = new List<string>();
            var stRecordingStart = 0;
            var stRecordingEnd = 0;
            // stRecordingStart marks where the current run began. When a run ends at i, the range
            // from start to i is emitted and the next run starts at i + 1.
            for (var i = 0; i < stages.Count; i++)
            {
                // 不是最后一个数据
                if (i + 1 < stages.Count && stages[i + 1] - stages[i] == 1)
                {
                    stRecordingEnd++;
                }
                else
                {
                    stRecordingEnd = i;
                    if (stRecordingStart < stRecordingEnd)
                    {
                        stageOptStrList.Add(stages[stRecordingStart] + "-" + stages[stRecordingEnd]);
                        stRecordingStart = i + 1;
                    }
                    else
                    {
                        stageOptStrList.Add(stages[stRecordingStart].ToString());
                        stRecordingStart++;
                    }
                }
            }

            var tempStr = "";
            foreach (var str in stageOptStrList)
            {
                tempStr += str + ", ";
            }

            // Drops the trailing ", ". Since stages is non-empty, at least one entry was added, so
            // this check always passes here.
            if (tempStr.Length > 2)
            {
                return tempStr.Substring(0, tempStr.Length - 2);
            }

            return tempStr;
        }

        /// <summary>
        /// 计算字符串中大写字母、小写字母和其他字符的个数
        /// </summary>
        /// <param name="input">要计算的字符串</param>
        /// <param name="capitalizedCount">大写字母的个数</param>
        /// <param name="lowercaseCount">小写字母的个数</param>
        /// <param name="others">其他字符的个数</param>
        public void CountLetterCases(string input, out int capitalizedCount, out int lowercaseCount, out int others)
        {
            // Classifies characters exactly like _GetCharLength. _DrawPatientNameAndId uses the
            // counts to estimate where the name ends.
            capitalizedCount = 0;
            lowercaseCount = 0;
            others = 0;
            foreach (var c in input)
            {
                if (char.IsUpper(c)) // 如果是大写字母
                {
                    capitalizedCount++;
                }
                else if (char.IsLower(c)) // 如果是小写字母
                {
                    lowercaseCount++;
                }
                else // 其他字符
                {
                    others++;
                }
            }
        }

        private string DrawCyvaNexLogoIcon(float x, float y, float size = 30)
        {
            // Draws a five-fold emblem: two quadratic strokes (M … Q … T) are rotated about the
            // pivot (x + size, y + size) in 72° steps, each rotation in its own colour. A bold
            // text label follows to the right.
            var str = "";

            var point1List = new List<Vector2> {
                new Vector2(x + size - 7, y + 1),
                new Vector2(x + size - 5, y + size / 2),
                new Vector2(x + size, y + size / 2),
                new Vector2(x + size + 7, y + 1)
            };

            var point2List = new List<Vector2> {
                new Vector2(x + 8, y + 9),
                new Vector2(x + size - 8, y + size - 9),
                new Vector2(x + size, y + size - 9),
                new Vector2(x + 2 * size - 8, y + 9)
            };

            var pivot = new Vector2(x + size, y + size);
            // rIndex holds each of 0–4 once, so all five rotations 0°, 72°, …, 288° are drawn, and
            // the order only decides which stroke pair paints over which. The same index picks
            // both angle and colour, e.g. rIndex 4 → 288° in rColors[4].
            var rIndex = new List<int> { 1, 4, 3, 2, 0 };
            var rColors = new List<List<int>> {
                new List<int> { 23, 175, 243 },
                new List<int> { 252, 108, 66 },
                new List<int> { 211, 64, 168 },
                new List<int> { 124, 71, 203 },
                new List<int> { 75, 108, 223 }
            };

            for (var i = 0; i < 5; i++)
            {
                var rotatedPoints1 = new List<Vector2>();
                var rotatedPoints2 = new List<Vector2>();
                for (var j = 0; j < 4; j++)
                {
                    rotatedPoints1.Add(RotatePosition(point1List[j], pivot, 72 * rIndex[i]));
                    rotatedPoints2.Add(RotatePosition(point2List[j], pivot, 72 * rIndex[i]));
                }

                str = str + "<path d=\"M " + rotatedPoints1[0].X.ToString() + " " + rotatedPoints1[0].Y.ToString() + " Q "
                    + rotatedPoints1[1].X.ToString() + " " + rotatedPoints1[1].Y.ToString() + " "
                    + rotatedPoints1[2].X.ToString() + " " + rotatedPoints1[2].Y.ToString() + " "
                    + "T " + rotatedPoints1[3].X.ToString() + " " + rotatedPoints1[3].Y.ToString()
                    + " \" stroke=\"rgb(" + rColors[rIndex[i]][0] + ", " + rColors[rIndex[i]][1] + ", " + rColors[rIndex[i]][2] + ")\" stroke-width=\"3\" fill=\"none\" /> \n"
                    + "<path d=\"M " + rotatedPoints2[0].X.ToString() + " " + rotatedPoints2[0].Y.ToString() + " Q "
                    + rotatedPoints2[1].X.ToString() + " " + rotatedPoints2[1].Y.ToString() + " "
                    + rotatedPoints2[2].X.ToString() + " " + rotatedPoints2[2].Y.ToString() + " "
                    + "T " + rotatedPoints2[3].X.ToString() + " " + rotatedPoints2[3].Y.ToString()
                    + " \" stroke=\"rgb(" + rColors[rIndex[i]][0] + ", " + rColors[rIndex[i]][1] + ", " + rColors[rIndex[i]][2] + ")\" stroke-width=\"3\" fill=\"none\" /> \n";
            }

            // The label starts at x + 2.5 × size with its baseline 1.5 × size below y; with size
            // 30 that is 75 to the right and 45 down.
            str = str + "<text x=\"" + (x + size * 2.5).ToString() + "\" y=\"" + (y + size * 1.5).ToString() +
                  "\" fill=\"black\" font-size=\"40\" font-family=\"Inter\" font-weight=\"bold\">CyvaNex</text> \n";
            return str;
        }

        /// <summary>
        /// Rotates the specified point around the center point by a given degree.
        /// </summary>
        /// <param name="point">The point to rotate.</param>
        /// <param name="center">The center point.</param>
        /// <param name="degree">The rotation degree in degrees.</param>
        /// <returns>The rotated point as a Vector2.</returns>
        public static Vector2 RotatePosition(Vector2 point, Vector2 center, float degree)
        {
            // Convert the rotation degree from degrees to radians
            var angle = degree * (float)Math.PI / 180;

            // Calculate the vector from the center to the point
            var relativePoint = point - center;

            // Calculate the rotated vector using the rotation formula
            var rotatedX = relativePoint.X * (float)Math.Cos(angle) - relativePoint.Y * (float)Math.Sin(angle);
            // Standard 2D rotation. In SVG's y-down coordinates a positive angle turns clockwise
            // on screen: rotating the offset (10, 0) by 90° gives about (0, 10), a point below the
            // centre.
            var rotatedY = relativePoint.X * (float)Math.Sin(angle) + relativePoint.Y * (float)Math.Cos(angle);

            // Calculate the final rotated point by adding the rotated vector to the center
            return new Vector2(rotatedX, rotatedY) + center;
        }

        private string DrawDate(float x, float y)
        {
            // The baseline is 45 below y. The date string from the report is XML-escaped, and
            // callers pass the right margin as x together with text-anchor end.
            return "<text x=\"" + x.ToString() + "\" y=\"" + (y + 45).ToString() +
                   "\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"end\"> " +
                   SecurityElement.Escape(_reportData.PatientReportInfoData.ExportedDate) + " </text> \n";
        }

        /// <summary>
        /// Fixed title text at font size 127; y is its baseline.
        /// </summary>
        private string DrawTitle(float x, float y)
        {
            // 标题
            return "<text x=\"" + x.ToString() + "\" y=\"" + y.ToString() +
                   "\" font-size=\"127\" font-family=\"Inter\" font-weight=\"bold\"> Export Report </text>\n";
        }


        private string _DrawPatientNameAndId(float x, float y)
        {
            var str = "";
            str = str + "<text x=\"" + x.ToString() + "\" y=\"" + y.ToString() +
                  "\" fill=\"rgb(0, 118, 255)\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\">" +
                  SecurityElement.Escape(_reportData.PatientReportInfoData.PatientName) + "</text>\n";
            CountLetterCases(_reportData.PatientReportInfoData.PatientName, out var pCapital, out var pLower,
                out var pOther);

            // The ID starts after an estimated name width of 25 per uppercase, 21 per lowercase
            // and 18 per other character. Example: "Ab 12" gives 25 + 21 + 3 × 18 = 100, so the ID
            // starts 100 to the right of x.
            str = str + "<text x=\"" + (x + pCapital * 25 + pLower * 21 + pOther * 18).ToString() + "\" y=\"" + y.ToString() +
                  "\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\" font-weight=\"bold\">" +
                  SecurityElement.Escape(_reportData.PatientReportInfoData.PatientId) + "</text>\n";
            return str;
        }

        private string DrawUserIcon(float x, float y, float size = 16)
        {
            var str = "";

            // The icon is a grey disc of radius size centred at (x + size, y + size), a white head
            // of radius size / 3 above its centre, and two white arcs forming the shoulders. The
            // user name follows at x + 2.5 × size.
            str = str + "<circle r=\"" + size.ToString() + "\" cx=\"" + (x + size).ToString() + "\" cy=\"" +
                  (y + size).ToString() + "\" fill=\"rgb(209, 213, 219)\"/> \n";
            str += "<circle r=\"" + (size / 3).ToString() + "\" cx=\"" + (x + size).ToString() + "\" cy=\"" +
                   (y + size - size / 3).ToString() + "\" fill=\"white\"/> \n";
            str += "<path d=\"M " + (x + size - 2 * size / 3).ToString() + " " + (y + size + size / 2).ToString() + " A " +
                   size.ToString() + " " + size.ToString() + " 0 0 1 " + (x + size + 2 * size / 3).ToString() + " " +
                   (y + size + size / 2).ToString() +
                   "\" fill=\"rgb(255, 255, 255)\"/> \n";
            str += "<path d=\"M " + (x + size - 2 * size / 3).ToString() + " " + (y + size + size / 2).ToString() + " A " +
                   size.ToString() + " " + size.ToString() + " 0 0 0 " + (x + size + 2 * size / 3).ToString() + " " +
                   (y + size + size / 2).ToString() +
                   "\" fill=\"rgb(255, 255, 255)\"/> \n";
            str = str + "<text x=\"" + (x + size * 2.5).ToString() + "\" y=\"" + (y + 1.8 * size).ToString() +
                  "\" fill=\"rgb(156, 163, 175)\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\">" +
                  SecurityElement.Escape(_reportData.PatientReportInfoData.UserName) +
                  "</text>\n";

            return str;
        }

        /// <summary>
        /// 绘制邮箱的图标
        /// </summary>
        /// <param name="x">图标位于页面的x坐标</param>
        /// <param name="y">图标位于页面的y坐标</param>
        /// <param name="size">图标的大小参数</param>
        /// <param name="lineThickness">线条的宽度</param>
        /// <returns></returns>
        private string DrawMailIcon(float x, float y, float size = 32, float lineThickness = 4)
        {
            var str = "";

            // Draws a grey rounded rectangle, size wide and 0.75 × size high, with two white
            // strokes meeting near its middle as an envelope flap. The account text starts at x +
            // 1.3 × size with baseline y + 0.7 × size (41.6 and 22.4 for size 32).
            str = str + "<rect width=\"" + size.ToString() + "\" height=\"" + (size * 0.75).ToString() + "\" x=\"" +
                  x.ToString() + "\" y=\"" + y.ToString() + "\" rx=\"4\" ry=\"4\" fill=\"rgb(209, 213, 219) \"/> \n";
            str = str + "<path d=\"M " + (x - 1).ToString() + " " + (y + size * 0.25 - 2).ToString() + " l "
                + (size * 0.5 + 1.5).ToString() + " " + (size * 0.25).ToString() + "\" fill=\"white\" stroke=\"white\" stroke-width=\""
                + lineThickness.ToString() + "\" stroke-linejoin=\"round\"/> \n";
            str = str + "<path d=\"M " + (x + size / 2 - 1).ToString() + " " + (y - 2 + 2 * size * 0.25).ToString() + " l "
                + (size * 0.5 + 2).ToString() + " " + (-size * 0.25).ToString() + "\" fill=\"white\" stroke=\"white\" stroke-width=\""
                + lineThickness.ToString() + "\" stroke-linejoin=\"round\"/> \n";
            str = str + "<text x=\"" + (x + size * 1.3).ToString() + "\" y=\"" + (y + size * 0.7).ToString() +
                  "\" fill=\"rgb(156, 163, 175)\" font-size=\"34\" font-family=\"Inter\" font-weight=\"bold\" >" +
                  SecurityElement.Escape(_reportData.PatientReportInfoData.UserAccount) +
                  "</text>\n";
            return str;
        }

        // ## 分割线
        private string DrawSeparateLine(float x, float y, float width, float lineThickness = 1, bool isDash = false,
            float dashLineWidth = 4, float spaceWidth = 4)
        {
            var str = "";
            var dashParam = "";
            if (isDash)
            {
                dashParam = "stroke-dasharray=\"" + dashLineWidth.ToString() + "," + spaceWidth.ToString() + "\"";
            }

            // A horizontal line from x to x + width at y; the dash attribute is emitted only when
            // isDash is true.
            str = str + "<line x1=\"" + x.ToString() + "\" y1=\"" + y.ToString() + "\" x2=\"" + (x + width).ToString() +
                  "\" y2=\"" + y.ToString() + "\"  stroke=\"rgb(229, 231, 235)\" stroke-width=\"" +
                  lineThickness.ToString() + "\" fill=\"none\" " + dashParam + "/> \n";
            return str;
        }

        private string DrawToothImage(bool isReverse = false)
        {
            // Paints each tooth in three passes: background outlines (grey), detail shapes (white)
            // and foreground shapes (white, no stroke), each pass over its own list of waypoint
            // lists. A list's position maps to an ISO number through an index list. Extracted
            // teeth get lighter shades in all three passes.
            var outlineToIndexList = SVGData.ToothPointOutlineToToothIndex;
            var inlineToIndexList = SVGData.ToothPointInlineToToothIndex;
            if (isReverse)
            {
                outlineToIndexList = SVGData.ToothPointOutlineToToothIndexReverse;
                inlineToIndexList = SVGData.ToothPointInlineToToothIndexReverse;
            }

            var str = "";

            // # 1、绘制外侧阴影部分
            foreach (var toothOutlinePath in SVGData.ToothSVGBackgroundPathWayPoints)
            {
                var currentPathColor = "rgb(156, 163, 175)";

                // # 2、从数据中读取到当前的牙齿编号
                var toothNumber = outlineToIndexList[SVGData.ToothSVGBackgroundPathWayPoints.IndexOf(toothOutlinePath)];

                // 检查是否有拔牙情况，如果有需要填充成浅色
                if (toothNumber < 30)
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.UpperExtractionReportDataDictionary[
                        toothNumber]) currentPathColor = "rgb(242, 242, 242)";
                }
                else
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.LowerExtractionReportDataDictionary[
                        toothNumber]) currentPathColor = "rgb(242, 242, 242)";
                }

                // Each waypoint list is emitted as M x0 y0 followed by a C command with the rest
                // of the numbers. A cubic Bézier C takes six numbers per segment, so the rest of
                // each list needs a multiple of six values. Path ids are the tooth number plus o,
                // d or i per pass.
                str = str + "<path id=\"" + toothNumber.ToString() + "o\" d=\"M " + toothOutlinePath[0].ToString() + " " +
                      toothOutlinePath[1].ToString() + " C ";
                for (var i = 2; i < toothOutlinePath.Count; i++)
                {
                    str += toothOutlinePath[i] + " ";
                }

                str += "\" stroke=\"" + currentPathColor + "\" fill=\"" + currentPathColor +
                       "\" stroke-width=\"1\" stroke-linejoin=\"round\" />\n";
            }

            foreach (var toothDetailPath in SVGData.ToothDetailPathWayPoints)
            {
                var currentPathColor = "white";

                // # 2、从数据中读取到当前的牙齿编号
                var toothNumber = SVGData.ToothPointDetailToothIndex[SVGData.ToothDetailPathWayPoints.IndexOf(toothDetailPath)];

                // 检查是否有拔牙情况，如果有需要填充成浅色
                if (toothNumber < 30)
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.UpperExtractionReportDataDictionary[
                        toothNumber]) currentPathColor = "rgb(250, 250, 250)";
                }
                else
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.LowerExtractionReportDataDictionary[
                        toothNumber]) currentPathColor = "rgb(250, 250, 250)";
                }

                str = str + "<path id=\"" + toothNumber.ToString() + "d\" d=\"M " + toothDetailPath[0].ToString() + " " +
                      toothDetailPath[1].ToString() + " C ";
                for (var i = 2; i < toothDetailPath.Count; i++)
                {
                    str += toothDetailPath[i] + " ";
                }

                str += "\" stroke=\"" + currentPathColor + "\" fill=\"" + currentPathColor +
                       "\" stroke-width=\"1\" stroke-linejoin=\"round\" />\n";
            }

            foreach (var toothOutlineFrontPath in SVGData.ToothSVGForeImagePathWayPoints)
            {
                var currentPathColor = "white";
                // # 2、从数据中读取到当前的牙齿编号
                var toothNumber = inlineToIndexList[SVGData.ToothSVGForeImagePathWayPoints.IndexOf(toothOutlineFrontPath)];
                // 检查是否有拔牙情况，如果有需要填充成浅色
                if (toothNumber < 30)
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.UpperExtractionReportDataDictionary[
                        toothNumber]) currentPathColor = "rgb(250, 250, 250)";
                }
                else
                {
                    if (_reportData.ToothInfoReport.ExtractionReportInfoData.LowerExtractionReportDataDictionary[
                        toothNumber]) currentPathColor = "rgb(250, 250, 250)";
                }

                str = str + "<path id=\"" + toothNumber.ToString() + "i\" d=\"M " + toothOutlineFrontPath[0].ToString()
                                                                                 + " " + toothOutlineFrontPath[1].ToString() + " C ";
                for (var i = 2; i < toothOutlineFrontPath.Count; i++)
                {
                    str += toothOutlineFrontPath[i] + " ";
                }

                str += "\" stroke=\"none\" fill=\"" + currentPathColor + "\" stroke-width=\"1\" stroke-linejoin=\"round\" />\n";
            }

            return str;
        }


        /// <summary>
        /// 绘制牙齿编号的文本
        /// </summary>
        /// <param name="isReverse"></param>
        /// <returns></returns>
        private string DrawIndicateNumbers(bool isReverse = false)
        {
            var str = "";

            var centerPoints = SVGData.ToothImageCenterPoints;

            if (isReverse)
            {
                centerPoints = SVGData.ToothImageCenterPointsReverse;
            }

            foreach (var kvp in centerPoints)
            {
                float centerX = kvp.Value.X;
                float centerY = kvp.Value.Y;

                // Numbers sit 20 left of the tooth centre, 80 above it for upper teeth and 90
                // below for lower ones, in the notation chosen by the report.
                var offsetWithUpperLower = kvp.Key < 30 ? -80 : 90;
                str += "<text x=\"" + (centerX - 20).ToString() + "\" y=\"" + (centerY + offsetWithUpperLower).ToString() +
                       "\" fill=\"rgb(156, 163, 175)\" font-size=\"30\" font-family=\"Inter\">";
                str += ISOtoUserNotation(kvp.Key);
                str += "</text>\n";
            }

            // In the normal view the left caption reads "Right" and the right one "Left"; the
            // reverse view swaps them. Captions sit at y 850 − 445 = 405, and the rule between
            // them at 395 runs from x 250 to 1850.
            var leftStr = !isReverse ? "Right" : "Left";
            var rightStr = !isReverse ? "Left" : "Right";
            // # 绘制左侧和右侧提示
            str += "<text x=\"130\" y=\"" + (PreProcessingOffset - 445).ToString() +
                   "\" fill=\"rgb(156, 163, 175)\" font-size=\"40\" font-family=\"Inter\">" + leftStr + "</text> \n";
            str += "<text x=\"1890\" y=\"" + (PreProcessingOffset - 445).ToString() +
                   "\" fill=\"rgb(156, 163, 175)\" font-size=\"40\" font-family=\"Inter\">" + rightStr + "</text> \n";
            str += "<line x1=\"250\" y1=\"" + (PreProcessingOffset - 455).ToString() + "\" x2=\"1850\" y2=\"" +
                   (PreProcessingOffset - 455).ToString() +
                   "\" style=\"stroke:rgb(156, 163, 175);stroke-width:1\" /> \n";


            return str;
        }

        // 根据设置类型映射不同的编号格式
        private static string ISOtoUserNotation(int ISO)
        {
            // Exact, case-sensitive comparison; a null or unknown notation falls back to the ISO
            // number. Example: 36 → "36" for ISO, "19" for Universal, "6" for Palmer.
            var typeString = _reportData.PatientReportInfoData.DentalNotationType;
            if ("ISO" == typeString)
            {
                return ISO.ToString();
            }

            if ("Universal" == typeString)
            {
                return UniversalMap[ISO];
            }

            if ("Palmer" == typeString)
            {
                return PalmerMap[ISO];
            }

            return ISO.ToString();
        }

        /// <summary>
        /// 绘制缺失牙部分
        /// </summary>
        /// <param name="isReverse"></param>
        /// <returns></returns>
        private string DrawMissingTooth(bool isReverse = false)
        {
            // A tooth counts as missing when no IPR item of its arch names it as Tooth1ISO or
            // Tooth2ISO. Zero-valued IPR items are skipped by the leader drawing but still count
            // here. So each present tooth must appear in at least one IPR item of its arch, even
            // with value 0, or it is crossed out. Each missing tooth gets a flag and a 35 × 35
            // cross.
            var str = "";

            // # 1、遍历上层，检查是哪颗牙齿不在导出列表中
            for (int i = 0; i < SVGData.GetUpperToothNumberList(isReverse).Count; i++)
            {
                var isIndicated = false;
                foreach (var iprInfo in _reportData.ToothInfoReport.IprReportInfoData.UpperIPRInfoItems)
                {
                    if (SVGData.GetUpperToothNumberList(isReverse)[i] == iprInfo.Tooth1ISO || SVGData.GetUpperToothNumberList(isReverse)[i] == iprInfo.Tooth2ISO)
                    {
                        // 存在与够以Ipr之中了
                        isIndicated = true;
                        break;
                    }
                }

                if (!isIndicated)
                {
                    // 不包含
                    if (isReverse)
                    {
                        SVGData.MissingToothFlagsReverse[SVGData.GetUpperToothNumberList(isReverse)[i]] = true;
                    }
                    else
                    {
                        SVGData.MissingToothFlags[SVGData.GetUpperToothNumberList(isReverse)[i]] = true;
                    }

                    // Crosses sit 22 left of the tooth centre, 35 above it for upper teeth and,
                    // further down, 15 above it for lower ones.
                    var toothCenter = SVGData.ToothImageCenterPoints[SVGData.GetUpperToothNumberList(false)[i]];
                    if (isReverse)
                    {
                        toothCenter = SVGData.ToothImageCenterPointsReverse[SVGData.GetUpperToothNumberList(isReverse)[i]];
                    }

                    // 待画缺失牙的中心
                    str += _DrawMissIcon(toothCenter.X - 22, toothCenter.Y - 35, 35, 35);
                }
            }

            for (int i = 0; i < SVGData.GetLowerToothNumberList(isReverse).Count; i++)
            {
                var isIndicated = false;
                foreach (var iprInfo in _reportData.ToothInfoReport.IprReportInfoData.LowerIPRInfoItems)
                {
                    if (SVGData.GetLowerToothNumberList(isReverse)[i] == iprInfo.Tooth1ISO || SVGData.GetLowerToothNumberList(isReverse)[i] == iprInfo.Tooth2ISO)
                    {
                        // 存在与够以Ipr之中了
                        isIndicated = true;
                        break;
                    }
                }

                if (!isIndicated)
                {
                    // 不包含
                    var toothCenter = SVGData.ToothImageCenterPoints[SVGData.GetLowerToothNumberList(false)[i]];

                    if (isReverse)
                    {
                        toothCenter = SVGData.ToothImageCenterPointsReverse[SVGData.GetLowerToothNumberList(isReverse)[i]];
                        SVGData.MissingToothFlagsReverse[SVGData.GetLowerToothNumberList(isReverse)[i]] = true;
                    }
                    else
                    {
                        SVGData.MissingToothFlags[SVGData.GetLowerToothNumberList(isReverse)[i]] = true;
                    }

                    str += _DrawMissIcon(toothCenter.X - 22, toothCenter.Y - 15, 35, 35);
                }
            }

            return str;
        }

        // 绘制三角图标
        private string DrawTriangleIcon(float x, float y, int width, int height)
        {
            // The nested svg's viewBox maps the glyph's 7 × 5 unit space onto width × height, so
            // the triangle scales to whatever size is passed.
            return
                $"<svg x=\"{x}\" y=\"{y}\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 7 5\" fill=\"rgb(202, 188, 247)\" xmlns=\"http://www.w3.org/2000/svg\">" +
                $"<path d=\"M2.65823 0.562078C3.05173 -0.0513235 3.94813 -0.0513244 4.34163 0.562076L6.04031 3.21005C6.46726 3.87561 5.98934 4.75 5.19861 4.75H1.80126C1.01052 4.75 0.532602 3.87561 0.959558 3.21005L2.65823 0.562078Z\" fill=\"rgb(202, 188, 247)\"/></svg>";
        }

        // 绘制缺失的图标
        private string _DrawMissIcon(float x, float y, int width, int height)
        {
            // Same nested-svg scaling as the triangle, with a 7 × 6 viewBox; the two red strokes
            // are clipped to a 6 × 6 square.
            return
                $"<svg x=\"{x}\" y=\"{y}\" width=\"{width}\" height=\"{height}\" viewBox=\"0 0 7 6\" fill=\"none\" xmlns=\"http://www.w3.org/2000/svg\">\n"
                + "<g clip-path=\"url(#clip0_792_5624)\">\n<line x1=\"1.06265\" y1=\"-0.218395\" x2=\"6.30412\" y2=\"7.09782\" stroke=\"#EA3323\" stroke-width=\"0.9\"/>\n<line x1=\"6.16156\" y1=\"-0.746692\" x2=\"0.331183\" y2=\"7.1875\" stroke=\"#EA3323\" stroke-width=\"0.9\"/>\n</g>\n<defs>\n<clipPath id=\"clip0_792_5624\">\n<rect width=\"6\" height=\"6\" fill=\"white\" transform=\"translate(0.5)\"/>\n</clipPath>\n</defs>\n</svg>";
        }

        // 绘制矩形图标(咬合片)
        private string DrawRectangleIcon(float x, float y, int width, int height)
        {
            // A filled blue rectangle with corner radius 2; x and y are its top-left corner.
            return
                $"<rect x=\"{x}\" y=\"{y}\" width=\"{width}\" height=\"{height}\" fill=\"rgb(0, 118, 255)\" stroke=\"rgb(0, 118, 255)\" strokeWidth=\"1\" rx=\"2\" ry=\"2\" />";
        }

        // 绘制圆形图标
        private string DrawCircleIcon(float x, float y, float radius, float vertOffset = 8, float fontSize = 20, string icon = "P")
        {
            // # 绘制背景圆柱
            var str = "<circle r=\"" + radius.ToString() + "\" cx=\"" + x.ToString() + "\" cy=\"" + y.ToString() +
                      "\" fill=\"grey\" /> \n";
            // 绘制P符号
            str = str + "<text x=\"" + x.ToString() + "\" y=\"" + (y + vertOffset).ToString() + "\" fill=\"white\" font-size=\"" +
                  fontSize.ToString() +
                  "\" font-weight=\"bold\" text-anchor=\"middle\">" + icon + "</text> \n";

            return str;
        }

        // 绘制颊侧按钮
        private string DrawOutsideButton(float x, float y, float radius, int lineThickness, bool isUpper = true, float horiRadius = 1, float vertRadius = 1.2f)
        {
            // The arc's radii (1 and 1.2) are far smaller than the chord, which is radius units
            // long. The SVG standard then scales them up until the arc is exactly half an ellipse
            // with that 1:1.2 shape. In y-down coordinates sweep flag 0 bulges downward and sweep
            // flag 1 upward.
            var sweepFlag = !isUpper ? 1 : 0;
            var str = "<path d=\"M " + x.ToString() + " " + y.ToString() + " A " + horiRadius.ToString() + " " +
                      vertRadius.ToString() + " 0 0 " + sweepFlag.ToString() + " " + (x + radius).ToString() + " " +
                      y.ToString() +
                      "\" style=\"stroke:rgb(79, 96, 248);stroke-width:" + lineThickness.ToString() +
                      ";fill:none\"/> \n";
            // W: 1, H: 1.2
            str += DrawCircle(x, y, 4, 210, 221, 45, 1.0f);

            // The middle dot sits at the arc's apex. For a chord of 24 the half ellipse reaches 12
            // × 1.2 = 14.4 past the chord, which equals radius / 2 + radius / 10 = 12 + 2.4.
            if (isUpper)
                str += DrawCircle(x + radius / 2, (y + radius / 2) + radius / 2 / 5, 4, 210, 221, 45, 1.0f);
            else
                str += DrawCircle(x + radius / 2, (y - radius / 2) - radius / 2 / 5, 4, 210, 221, 45, 1.0f);

            str += DrawCircle(x + radius, y, 4, 210, 221, 45, 1.0f);
            return str;
        }


        // 绘制舌侧按钮
        private string DrawInsideButton(float x, float y, float radius, int lineThickness, bool isUpper = true, float horiRadius = 1,
            float vertRadius = 1.2f,
            float lineDashWidth = 4, float spaceDashWidth = 4)
        {
            // Same half ellipse as DrawOutsideButton, but dashed and without the three dots.
            var sweepFlag = !isUpper ? 1 : 0;
            return "<path d=\"M " + x.ToString() + " " + y.ToString() + " A " + horiRadius.ToString() + " " +
                   vertRadius.ToString() + " 0 0 " + sweepFlag.ToString() + " " + (x + radius).ToString() + " " +
                   y.ToString() +
                   "\" style=\"stroke:rgb(79, 96, 248);stroke-width:" + lineThickness.ToString() + ";fill:none;stroke-dasharray:" +
                   lineDashWidth.ToString() + "," +
                   spaceDashWidth.ToString() + "\"" +
                   " fill=\"none\" /> \n";
        }

        // 绘制颊侧水平槽
        private string DrawOutsideHook(float x, float y, float lineLength = 15, float lineThickness = 2.5f)
        {
            // A line rising to the right by lineLength on both axes, with a yellow dot of radius 4
            // at each end. For length 16 it runs from (x, y) to (x + 16, y − 16).
            return "<path d=\"M " + x.ToString() + " " + y.ToString() + " l " + lineLength.ToString() + " " +
                   (-lineLength).ToString()
                   + "\" stroke=\"rgb(79, 96, 248)\" stroke-width=\"" + lineThickness.ToString() + "\" /> \n"
                   + DrawCircle(x, y, 4, 210, 221, 45, 1.0f)
                   + DrawCircle(x + lineLength, y - lineLength, 4, 210, 221, 45, 1.0f);
        }

        // 绘制舌侧水平槽
        private string DrawInsideHook(float x, float y, float lineLength = 15, float lineThickness = 2.5f,
            float lineDashWidth = 4, float spaceDashWidth = 4)
        {
            // Same diagonal as DrawOutsideHook, but dashed and without end dots.
            return "<path d=\"M " + x.ToString() + " " + y.ToString() + " l " + lineLength.ToString() + " " +
                   (-lineLength).ToString()
                   + "\" stroke=\"rgb(79, 96, 248)\" stroke-width=\"" + lineThickness.ToString() + "\" stroke-dasharray=\"" +
                   lineDashWidth.ToString() + "," +
                   spaceDashWidth.ToString() + "\" fill=\"none\" /> \n";
        }


        // 绘制义齿指示线
        private string DrawPonticIndicationLine(bool isReverse = false)
        {
            var str = "";

            // distance is an int, so distance / 2 is 5, and the P icon radius distance + 2 is 12.
            int distance = 10;


            // 绘制上方线条
            foreach (var upperPonticData in _reportData.ToothInfoReport.PonticReportInfoData.UpperPonticReportDataList)
            {
                var index1 = SVGData.GetUpperToothNumberList(isReverse).IndexOf(upperPonticData.Tooth1ISO);
                var index2 = SVGData.GetUpperToothNumberList(isReverse).IndexOf(upperPonticData.Tooth2ISO);
                // A pair two apart in display order, or the same tooth twice, points at the middle
                // tooth: indices 3 and 5 give midIndex 4. Any other spacing, e.g. neighbours 3 and
                // 4, points at the gap stored under the later tooth in display order and draws the
                // P icon there.
                if (Math.Abs(index1 - index2) == 2 || Math.Abs(index1 - index2) == 0)
                {
                    // 减去后差值为2，就指向中间部分
                    var midIndex = (index1 + index2) / 2;
                    var midToothISO = SVGData.GetUpperToothNumberList(isReverse)[midIndex];


                    var toothCenter = SVGData.ToothImageCenterPoints[midToothISO];
                    if (isReverse)
                    {
                        toothCenter = SVGData.ToothImageCenterPointsReverse[midToothISO];
                    }

                    // When the middle tooth also carries an attachment or a bite stop, or is missing,
                    // _DrawPontic draws the smaller P icon at X − 15 − 5. The leader is moved by the same −20
                    // (−15 − distance/2) so that it still ends on the icon. Change both offsets
                    // together.
                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.UpperAttachmentCountDictionary[midToothISO] > 0
                        || _reportData.ToothInfoReport.BiteStopReportInfoData.UpperBiteStopReportDataDictionary[midToothISO]
                        || (isReverse ? SVGData.MissingToothFlagsReverse[midToothISO] : SVGData.MissingToothFlags[midToothISO]))
                    {
                        toothCenter += new Vector2(-15 - distance / 2, 0);
                    }


                    // The leader runs straight up from the tooth point, or the shifted point, to y
                    // 1195 − 850 = 345, where DrawPonticPolyLine writes the "#start-#end" label.
                    // The stage ids travel as the X and Y of a Vector2.
                    str += DrawPonticPolyLine(toothCenter,
                        new Vector2(toothCenter.X, 1195 - PreProcessingOffset),
                        new Vector2(upperPonticData.StartStageId, upperPonticData.EndStageId));

                    // The flag tells _DrawPontic to draw the P icon on this tooth. Gap pontics
                    // draw their own icon here and set no flag.
                    if (isReverse)
                    {
                        SVGData.PonticFlagsReverse[midToothISO] = true;
                    }
                    else
                    {
                        SVGData.PonticFlags[midToothISO] = true;
                    }
                }
                else
                {
                    // 大于3，就应该指向两个牙的中间
                    var gapTooth = (index1 > index2 ? SVGData.GetUpperToothNumberList(isReverse)[index1] :
                        SVGData.GetUpperToothNumberList(isReverse)[index2]);
                    var toothCenter = SVGData.ToothGapLinePoints[gapTooth];
                    if (isReverse)
                    {
                        toothCenter = SVGData.ToothGapLinePointsReverse[gapTooth];
                    }

                    str += DrawPonticPolyLine(toothCenter,
                        new Vector2(toothCenter.X, 1195 - PreProcessingOffset),
                        new Vector2(upperPonticData.StartStageId, upperPonticData.EndStageId));

                    // Gap icon: radius 12 centred at (X, Y + 5) for upper pontics; the lower
                    // branch uses Y − 5.
                    str += DrawCircleIcon(toothCenter.X - distance / 2 + 5, toothCenter.Y - distance / 2 + 10, distance + 2,
                        7.5f, 21, "P");
                }
            }

            // ## 绘制下方线条
            foreach (var lowerPonticData in _reportData.ToothInfoReport.PonticReportInfoData.LowerPonticReportDataList)
            {
                var index1 = SVGData.GetLowerToothNumberList(isReverse).IndexOf(lowerPonticData.Tooth1ISO);
                var index2 = SVGData.GetLowerToothNumberList(isReverse).IndexOf(lowerPonticData.Tooth2ISO);
                // Unlike the upper loop, only a spacing of exactly 2 points at a middle tooth
                // here, and a spacing of 0 takes the gap branch.
                if (Math.Abs(index1 - index2) == 2)
                {
                    // 减去后差值为2，就指向中间部分
                    var midIndex = (index1 + index2) / 2;
                    var midToothISO = SVGData.GetLowerToothNumberList(isReverse)[midIndex];
                    var toothCenter = SVGData.ToothImageCenterPoints[midToothISO];
                    if (isReverse)
                    {
                        toothCenter = SVGData.ToothImageCenterPointsReverse[midToothISO];
                    }

                    if (_reportData.ToothInfoReport.AttachmentReportInfoData.LowerAttachmentCountDictionary[midToothISO] > 0
                        || _reportData.ToothInfoReport.BiteStopReportInfoData.LowerBiteStopReportDataDictionary[midToothISO]
                        || (isReverse ? SVGData.MissingToothFlagsReverse[midToothISO] : SVGData.MissingToothFlags[midToothISO]))
                    {
                        // Moves the leader start by −20, −5, matching _DrawPontic's crowded lower
                        // icon at (X − 20, Y − 5).
                        toothCenter += new Vector2(-15 - distance / 2, -5);
                    }

                    // Lower leaders run down to y 1300 − 850 = 450.
                    str += DrawPonticPolyLine(toothCenter,
                        new Vector2(toothCenter.X, 1300 - PreProcessingOffset),
                        new Vector2(lowerPonticData.StartStageId, lowerPonticData.EndStageId), false);


                    if (isReverse)
                    {
                        SVGData.PonticFlagsReverse[midToothISO] = true;
                    }
                    else
                    {
                        SVGData.PonticFlags[midToothISO] = true;
                    }
                }
                else
                {
                    var gapTooth = (index1 > index2 ? SVGData.GetLowerToothNumberList(isReverse)[index1] :
                        SVGData.GetLowerToothNumberList(isReverse)[index2]);

                    // 大于3，就应该指向两个牙的中间
                    var toothCenter = SVGData.ToothGapLinePoints[gapTooth];
                    if (isReverse)
                    {
                        toothCenter = SVGData.ToothGapLinePointsReverse[gapTooth];
                    }

                    str += DrawPonticPolyLine(toothCenter,
                        new Vector2(toothCenter.X, 1300 - PreProcessingOffset),
                        new Vector2(lowerPonticData.StartStageId, lowerPonticData.EndStageId), false);

                    str += DrawCircleIcon(toothCenter.X - distance / 2 + 5, toothCenter.Y - distance / 2, distance + 2,
                        7.5f, 21, "P");
                }
            }


            return str;
        }


        // 绘制义齿指示的折线，通过指出两个坐标点，以及义齿的起始点
        private string DrawPonticPolyLine(Vector2 point, Vector2 target, Vector2 stageInfo, bool isUpper = true)
        {
            // Draws a straight leader from point to target and a centred stage label near target.
            // The stage ids print through float ToString under the invariant culture, so whole
            // numbers print without decimals: (3, 12) → "#3-#12".
            var str = "";
            // # 绘制折线

            str = str + "<path d=\"M " + point.X.ToString() + " " + point.Y.ToString() + " L " + target.X.ToString() +
                  " " +
                  target.Y.ToString() + " \" fill=\"none\" stroke=\"grey\" stroke-width=\"1\"/> \n";


            // # 绘制辅助文本
            String stageString = "#" + stageInfo.X.ToString() + "-#" + stageInfo.Y.ToString();

            var offset = 0;

            // target is a by-value Vector2 copy, so adjusting it here changes only the label
            // position. Upper labels end up 18 below the line end (345 + 18 = 363) and lower
            // labels 8 above it (450 − 8 = 442).
            if (isUpper)
            {
                target.Y += 10;
                offset = 8;
            }
            else
            {
                offset = -8;
            }

            // text-anchor middle centres the label on the line.
            str = str + "<text x=\"" + target.X.ToString() + "\" y=\"" + (target.Y + offset).ToString() +
                  "\" fill=\"grey\" font-size=\"20\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">";
            str += stageString;
            str += "</text>\n";
            return str;
        }

        private string DrawSingleTooth(int toothIndex, float horiOffset, float vertOffset)
        {
            var str = "";
            // Scales one tooth's outline and foreground shape by 0.4 around the point (700, 150),
            // then shifts it by horiOffset and vertOffset: x' = (x − 700) × 0.4 + horiOffset.
            // Example with horiOffset 1017: x 800 becomes 1057. The stored coordinates are those
            // after PreProcessingPositionInfo. An ISO number absent from the index lists gives
            // IndexOf −1, which throws on the lookup.
            str = str + "<path d=\"M  "
                      + ((SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][0] -
                          700) * 0.4 + horiOffset).ToString() + " "
                      + ((SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][1] -
                          150) * 0.4 + vertOffset).ToString()
                      + " C ";
            for (var i = 2;
                 i < SVGData.ToothSVGBackgroundPathWayPoints[SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)].Count;
                 i++)
            {
                double pointNumber = 0;
                if (i % 2 == 0)
                {
                    // Even indices are x values and odd ones y. After the first pair, values are
                    // cast to int before the shift, which drops their fractional part.
                    pointNumber = (int)SVGData.ToothSVGBackgroundPathWayPoints
                        [SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][i] - 700;
                }
                else
                {
                    pointNumber = (int)SVGData.ToothSVGBackgroundPathWayPoints
                        [SVGData.ToothPointOutlineToToothIndex.IndexOf(toothIndex)][i] - 150;
                }

                pointNumber *= 0.4;
                if (i % 2 == 0)
                {
                    pointNumber += horiOffset;
                }
                else
                {
                    pointNumber += vertOffset;
                }

                if (i >= 2) str += pointNumber + " ";
            }

            str += "\" stroke=\"rgb(242, 242, 242)\" fill=\"rgb(242, 242, 242)\" stroke-width=\"3\" />\n";

            // 第二条强度的线条
            str = str + "<path d=\"M  "
                      + ((SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][0] -
                          700) * 0.4 + horiOffset).ToString() + " "
                      + ((SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][1] -
                          150) * 0.4 + vertOffset).ToString()
                      + " C ";
            // Same transform for the tooth's foreground shape, painted on top with a lighter fill.
            for (var i = 2; i < SVGData.ToothSVGForeImagePathWayPoints[SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)].Count; i++)
            {
                double pointNumber = 0;
                if (i % 2 == 0)
                {
                    pointNumber = (int)SVGData.ToothSVGForeImagePathWayPoints
                        [SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][i] - 700;
                }
                else
                {
                    pointNumber = (int)SVGData.ToothSVGForeImagePathWayPoints
                        [SVGData.ToothPointInlineToToothIndex.IndexOf(toothIndex)][i] - 150;
                }

                pointNumber *= 0.4;
                if (i % 2 == 0)
                {
                    pointNumber += horiOffset;
                }
                else
                {
                    pointNumber += vertOffset;
                }

                if (i >= 2) str += pointNumber + " ";
            }

            str += "\" stroke=\"rgb(250, 250, 250)\" fill=\"rgb(250, 250, 250)\" stroke-width=\"1\" />\n";
            return str;
        }

        #endregion

        #region 移动报告绘制

        private List<string> _DrawMovementReportSvg()
        {
            // # Movement的出框为2070*900
            var outputSvgCache = new List<string>();
            // Pages the movement tables. Each page starts with a 170-high title band; a table for
            // both arches takes 910 and a single-arch table 490. A page is closed when the next
            // table would pass 2900 or the data ends. Example: 170 + 3 × 910 = 2900 fits exactly,
            // and single tables fit five per page (170 + 5 × 490 = 2620; a sixth would reach
            // 3110). An empty stage list returns no pages.
            var str = "";

            // 整个过程是分页生成数据的
            var curY = 0;


            // 绘制Movement表头
            var curDataList = _GetCurrentSelectedStageMovementData();
            var movementTableMaxHeight = 2900;

            // 当当前处理的高度超出数据后，提交一次数据，从新初始化“Y坐标”为0
            for (var i = 0; i < curDataList.Count; i++)
            {
                // 如果正在导出第一个数据，需要导出表头
                if (curY == 0)
                {
                    // Movement pages never show the logo; the argument is a constant false.
                    str += _DrawToothMovementTitle(false);
                    curY += 170;
                }


                // A stage gets the dual layout only when both arches were selected for it;
                // _GetCurrentSelectedStageMovementData leaves the unselected arch null.
                if (curDataList[i].UpperData != null && curDataList[i].LowerData != null)
                {
                    str += $"<svg width=\"{PageWidth}\" height=\"910\" y=\"{curY}\" xmlns=\"http://www.w3.org/2000/svg\"> \n";
                    str += _DrawSingleTable(curDataList[i], 1900, 420, true);
                    str += "</svg> \n";
                    curY += 910;
                }
                else
                {
                    str += $"<svg width=\"{PageWidth}\" height=\"490\" y=\"{curY}\" xmlns=\"http://www.w3.org/2000/svg\"> \n";
                    str += _DrawSingleTable(curDataList[i], 1900, 420, false);
                    str += "</svg> \n";
                    curY += 490;
                }

                // 预计算，下一个大小
                int requiredHeight = 490;
                // Looks ahead at the next entry's layout so the page closes before a table that
                // would not fit. For the last entry the default 490 does not matter, because the
                // last-entry test closes the page anyway.
                if (i < curDataList.Count - 1 && curDataList[i + 1].UpperData != null && curDataList[i + 1].LowerData != null)
                {
                    requiredHeight = 910;
                }

                // 如果剩余空间不足以遍历下一个数据的宽度
                // 或者遍历到了最后一个数据
                if (curY + requiredHeight > movementTableMaxHeight || i == curDataList.Count - 1)
                {
                    // 遍历到最后一个元素
                    if (i == curDataList.Count - 1)
                    {
                        // Only the last page gets the footnote explaining the red asterisk, placed
                        // directly under the last table.
                        str += _DrawToothMovementTail(curY);
                    }

                    // The page string is stored and reset, and curY returns to 0, so the next
                    // entry starts a new page with the title band.
                    outputSvgCache.Add(str);
                    curY = 0;
                    str = "";
                }
            }

            return outputSvgCache;
        }


        private List<StageMovementReportData> _GetCurrentSelectedStageMovementData()
        {
            var ret = new List<StageMovementReportData>();


            // Result order: the setup entry (StageID −1) comes first when present, unchanged, then
            // the stages in StageDataList order, not in the order of the exported stage lists.
            var movementDataList = _reportData.MovementReportInfoData.StageDataList;

            // 如果存在Setup数据，首先进行添加

            if (movementDataList.Any(v => v.StageID == -1))
            {
                // FirstOrDefault takes the first entry with StageID −1, so at most one setup entry
                // is added here.
                var setupData = movementDataList.FirstOrDefault(v => v.StageID == -1);
                ret.Add(setupData);
            }

            var upperSelectedStages = _reportData.PatientReportInfoData.ExportedUpperStages;

            var lowerSelectedStages = _reportData.PatientReportInfoData.ExportedLowerStages;

            //              # 获取对应的Stage的ID，构造两个的坐标
            //            # 存放归一化的的数据
            foreach (var item in movementDataList)
            {
                List<ToothMovementReportData> upperMovementData = null;
                List<ToothMovementReportData> lowerMovementData = null;
                // A stage's arch data is kept only if that stage id is in the arch's exported
                // list, and id 0 never passes these two tests. A stage selected in neither arch is
                // left out.
                if (upperSelectedStages.Any(v => v == item.StageID && v != 0))
                {
                    upperMovementData = item.UpperData;
                }

                if (lowerSelectedStages.Any(v => v == item.StageID && v != 0))
                {
                    lowerMovementData = item.LowerData;
                }

                if (upperMovementData != null || lowerMovementData != null)
                {
                    // A new object is built, so the unselected arch can be null without changing
                    // the original stage data.
                    ret.Add(new StageMovementReportData() {
                        StageID = item.StageID,
                        StageTitle = item.StageTitle,
                        UpperIsGoal = item.UpperIsGoal,
                        LowerIsGoal = item.LowerIsGoal,
                        UpperData = upperMovementData,
                        LowerData = lowerMovementData
                    });
                }
            }

            return ret;
        }

        private string _DrawToothMovementTitle(bool isShowCyvanexLogo)
        {
            // # 移动期间绘制六张表，第一张表位于直立位，绘制第一张表的高度需要为TableHeigh + 50+ title
            // # 移动报告绘制之前，绘制Title，绘制的方式为
            var str = "";

            // Same 170-high header band as page 2, with the date right-aligned at 2000 and the
            // caption's baseline at 160.
            str += "<svg width=\"" + PageWidth.ToString() + "\" height=\"170\" xmlns=\"http://www.w3.org/2000/svg\"> \n";

            if (isShowCyvanexLogo)
            {
                str += DrawCyvaNexLogoIcon(MarginLeft, 30, 30);
            }

            str += DrawDate(PageWidth - MarginLeft, 30);
            str = str + "<text x=\"" + MarginLeft.ToString() + "\" y=\"" + 160.ToString() +
                  "\" fill=\"black)\" font-size=\"48\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
            str += "Tooth Movement Report";
            str += "</text> \n";
            str += "</svg> \n";


            return str;
        }


// 绘制尾部的内容
        private string _DrawToothMovementTail(float y)
        {
            var str = "";
            str += $"<svg width=\"{PageWidth}\" height=\"100\" y=\"{y}\" xmlns=\"http://www.w3.org/2000/svg\"> \n";
            str = str + "<text x=\"" + MarginLeft.ToString() + "\" y=\"" + 40.ToString() +
                  "\" fill=\"black)\" font-size=\"32\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
            str += "<tspan style=\"fill: red;\">* </tspan>";
            str += "Indicates a goal.";
            str += "</text> \n";
            str += "</svg> \n";

            return str;
        }

        // 绘制一个表格的数据
        private string _DrawSingleTable(StageMovementReportData stageData, int width = 1900, int height = 420, bool isDualTable = false)
        {
            // Draws one stage block: the stage title with an optional red asterisk, a rounded
            // outer frame 1900 wide starting at x 100, and one or two 7-row tables inside it. Each
            // table is 7 × 60 = 420 high, so a dual block is 840 high inside a 910 band.
            var table = "";

            if (isDualTable)
            {
                height *= 2;
            }

            // 绘制标题
            table = table + "<text x=\"" + MarginLeft.ToString() + "\" y=\"" + (TableMarginTop - 5).ToString()
                          + "\" fill=\"black)\" font-size=\"32\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
            table += SecurityElement.Escape(stageData.StageTitle);
            if (stageData.UpperIsGoal || stageData.LowerIsGoal)
            {
                table += "<tspan style=\"fill: red;\">*</tspan>";
            }

            table += "</text> \n";

            // 绘制外边框线条
            table = table + "<path d=\"" +
                    "M " + (MarginLeft + CornerRadius).ToString() + " " + (TableMarginTop + CornerRadius).ToString() + " " +
                    "h " + (width - 2 * CornerRadius).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " +
                    CornerRadius.ToString() + "," + CornerRadius.ToString() + " " +
                    "v " + (height - 2 * CornerRadius).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " +
                    (-CornerRadius).ToString() + "," + CornerRadius.ToString() + " " +
                    "h " + (-(width - 2 * CornerRadius)).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " +
                    (-CornerRadius).ToString() + "," + (-CornerRadius).ToString() + " " +
                    "v " + (-(height - 2 * CornerRadius)).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " +
                    CornerRadius.ToString() + "," + (-CornerRadius).ToString() + " " +
                    "z" + "\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"4\" /> \n";
            // 绘制上下颌的表格
            if (isDualTable && stageData.UpperData != null && stageData.LowerData != null)
            {
                // The lower table starts 7 rows (420) below the upper one, at y 470. It is drawn
                // as the second table, so its rounded corners fall at the bottom of the frame.
                table += DrawTableElements(stageData.UpperData, MarginLeft, TableMarginTop, stageData.UpperIsGoal, "UPPER", false, isDualTable);
                table += DrawTableElements(stageData.LowerData, MarginLeft, TableMarginTop + 7 * TableCellHeight,
                    stageData.LowerIsGoal, "LOWER", true, isDualTable);
            }
            else
            {
                // In the single layout the caller has made sure at most one arch is non-null, so
                // only one of these draws runs and it uses the top position.
                if (stageData.UpperData != null)
                {
                    table += DrawTableElements(stageData.UpperData, MarginLeft, TableMarginTop, stageData.UpperIsGoal, "UPPER", false, isDualTable);
                }

                if (stageData.LowerData != null)
                {
                    table += DrawTableElements(stageData.LowerData, MarginLeft, TableMarginTop, stageData.LowerIsGoal, "LOWER", false, isDualTable);
                }
            }

            return table;
        }

        // 绘制一个完整的表格内容
        private string DrawTableElements(List<ToothMovementReportData> reportData, float x, float y, bool isGoal, string label,
            bool isSecondTable = false, bool isDualTable = false)
        {
            // Table geometry: a 140-wide caption column plus 16 tooth columns of 110 gives 140 +
            // 16 × 110 = 1900, the frame width. Rows are 60 high starting at y + 10. Row 0 holds
            // the arch label and tooth numbers, and rows 1–6 hold the six movement values.
            // isSecondTable picks which corner cells are rounded.
            var table = "";
            if (!isSecondTable)
            {
                // 绘制左上角第一个Cell
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x + CornerRadius).ToString() + " " + (y + CornerRadius).ToString() + " " +
                    "h " + FirstColumnWidth.ToString() + " " +
                    "v " + TableCellHeight.ToString() + " " +
                    "h " + (-(FirstColumnWidth + CornerRadius)).ToString() + " " +
                    "v " + (-(TableCellHeight - CornerRadius)).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " +
                    CornerRadius.ToString() + "," + (-CornerRadius).ToString() + "  " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";

                table =
                    table +
                    "<text x=\"" + (x + 5).ToString() + "\" y=\"" + (y + CornerRadius + 2 * TableCellHeight / 3).ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
                table += label;
                if (isGoal)
                {
                    table += "<tspan style=\"fill: red;\">*</tspan>";
                }

                table += "</text> \n";

                // 绘制右上角的Cell
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x + CornerRadius + 16 * TableCellWidth).ToString() + " " + (y + CornerRadius).ToString() + " " +
                    "h " + (TableCellWidth + CornerRadius).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " +
                    CornerRadius.ToString() + "," + CornerRadius.ToString() + " " +
                    "v " + (TableCellHeight - CornerRadius).ToString() + " " +
                    "h " + (-(TableCellWidth)).ToString() + " " +
                    "v " + (-(TableCellHeight)).ToString() + " " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";


                // The 16th column header is a literal ISO number, 28 for the upper table and 38
                // for the lower one. The other 15 headers come from the display-order list.
                table =
                    table +
                    "<text x=\"" + (x + CornerRadius + 16 * TableCellWidth + TableCellWidth * 0.7).ToString() + "\" y=\"" + (y +
                            CornerRadius +
                            2 * TableCellHeight / 3)
                        .ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">" +
                    28 +
                    "</text> \n";
                // 绘制左下角的Cell
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x).ToString() + " " + (y + CornerRadius + 6 * TableCellHeight).ToString() + " " +
                    "h " + (FirstColumnWidth).ToString() + " " +
                    "v " + (TableCellHeight).ToString() + " " +
                    "h " + (-(FirstColumnWidth)).ToString() + " " +
                    "v " + (-(TableCellHeight)).ToString() + "  " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";
                table =
                    table +
                    "<text x=\"" + (x + 5).ToString() +
                    "\" y=\"" + (y + CornerRadius + 6 * TableCellHeight + 2 * TableCellHeight / 3).ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">Rotation</text> \n";
            }
            else
            {
                // 绘制左上角第一个Cell
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x).ToString() + " " + (y + CornerRadius).ToString() + " " +
                    "h " + (FirstColumnWidth + CornerRadius).ToString() + " " +
                    "v " + TableCellHeight.ToString() + " " +
                    "h " + (-(FirstColumnWidth + CornerRadius)).ToString() + " " +
                    "v " + (-(TableCellHeight)).ToString() + "  " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";

                table =
                    table +
                    "<text x=\"" + (x + 5).ToString() + "\" y=\"" + (y + CornerRadius + 2 * TableCellHeight / 3).ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">";
                table += label;
                if (isGoal)
                {
                    table += "<tspan style=\"fill: red;\">*</tspan>";
                }

                table += "</text> \n";

                // 绘制右上角的Cell
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x + 2 * CornerRadius + 16 * TableCellWidth).ToString() + " " + (y + CornerRadius).ToString() + " " +
                    "h " + (TableCellWidth + CornerRadius).ToString() + " " +
                    "v " + (TableCellHeight).ToString() + " " +
                    "h " + (-(TableCellWidth + CornerRadius)).ToString() + " " +
                    "v " + (-(TableCellHeight)).ToString() + " " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";


                table =
                    table +
                    "<text x=\"" + (x + CornerRadius + 16 * TableCellWidth + TableCellWidth * 0.7).ToString() + "\" y=\"" +
                    (y + CornerRadius + 2 * TableCellHeight / 3)
                    .ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">" +
                    38 +
                    "</text> \n";
                // 绘制左下角的Cell
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x).ToString() + " " + (y + CornerRadius + 6 * TableCellHeight).ToString() + " " +
                    "h " + (FirstColumnWidth).ToString() + " " +
                    "v " + (TableCellHeight).ToString() + " " +
                    "h " + (-(FirstColumnWidth - CornerRadius)).ToString() + " " +
                    "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " + (-CornerRadius).ToString() + "," +
                    (-CornerRadius).ToString() + " " +
                    "v " + (-(TableCellHeight - CornerRadius)).ToString() + "  " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";
                table =
                    table +
                    "<text x=\"" + (x + 5).ToString() +
                    "\" y=\"" + (y + CornerRadius + 6 * TableCellHeight + 2 * TableCellHeight / 3).ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">Rotation</text> \n";
            }

            // 绘制中间的牙齿部分
            for (var i = 0; i < 15; i++)
            {
                // Header cells for the first 15 columns. Their numbers are ISO values from the
                // display list and are not passed through ISOtoUserNotation.
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x + FirstColumnWidth + TableCellWidth * i).ToString() + " " + (y + CornerRadius).ToString() + " " +
                    "h " + (TableCellWidth).ToString() + " " +
                    "v " + (TableCellHeight).ToString() + " " +
                    "h " + (-TableCellWidth).ToString() + " " +
                    "v " + (-TableCellHeight).ToString() + " " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";


                table =
                    table +
                    "<text x=\"" + (x + FirstColumnWidth + TableCellWidth * i + TableCellWidth * 0.5).ToString() + "\" y=\"" + (y +
                            CornerRadius +
                            2 * TableCellHeight / 3)
                        .ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">";

                table += isSecondTable ? SVGData.GetLowerToothNumberList(false)[i].ToString() : SVGData.GetUpperToothNumberList(false)[i].ToString();
                table +=
                    "</text> \n";
            }


            // 绘制左侧的表头内容
            for (var i = 1; i < 6; i++)
            {
                // 绘制方框
                table =
                    table +
                    "<path d=\"" +
                    "M " + (x).ToString() + " " + (y + CornerRadius + TableCellHeight * i).ToString() + " " +
                    "h " + (FirstColumnWidth).ToString() + " " +
                    "v " + (TableCellHeight).ToString() + " " +
                    "h " + (-FirstColumnWidth).ToString() + " " +
                    "v " + (-TableCellHeight).ToString() + " " +
                    "z" + "\" fill=\"rgb(243, 244, 246)\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";
                // 绘制文本
                table =
                    table +
                    "<text x=\"" + (x + 5).ToString() +
                    "\" y=\"" + (y + CornerRadius + TableCellHeight * i + 2 * TableCellHeight / 3).ToString() +
                    "\" fill=\"rgb(153, 153, 153)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"start\">" +
                    TableLabelList[i - 1] +
                    "</text> \n";
            }

            // 绘制中间表格的参数部分
            for (var i = 0; i < 16; i++)
            {
                // Six value cells per tooth column. reportData needs at least 16 entries and each
                // GetMovementDataArray at least 6, in the same column order as the header.
                for (var j = 0; j < 6; j++)
                {
                    var isRoundedCell = false;
                    // 如果正在绘制最后一个数据
                    if (i == 15 && j == 5)
                    {
                        // Only the table that closes the frame gets the rounded bottom-right cell,
                        // i.e. the lower table of a dual block or a lone table. The upper table of
                        // a dual block keeps a square cell there.
                        if ((isSecondTable && isDualTable) || (!isDualTable && !isSecondTable))
                        {
                            table =
                                table +
                                "<path d=\"" +
                                "M " + (x + FirstColumnWidth + TableCellWidth * i).ToString() + " " +
                                (y + CornerRadius + TableCellHeight * (j + 1)).ToString() + " " +
                                "h " + (TableCellWidth).ToString() + " " +
                                "v " + (TableCellHeight - CornerRadius).ToString() + " " +
                                "a " + CornerRadius.ToString() + "," + CornerRadius.ToString() + " 0 0 1 " + (-CornerRadius).ToString() +
                                "," + CornerRadius.ToString() + " " +
                                "h " + (-(TableCellWidth - CornerRadius)).ToString() + " " +
                                "v " + (-TableCellHeight).ToString() + " " +
                                "z" + "\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";
                            isRoundedCell = true;
                        }
                    }

                    if (!isRoundedCell)
                    table =
                        table +
                        "<path d=\"" +
                        "M " + (x + FirstColumnWidth + TableCellWidth * i).ToString() + " " +
                        (y + CornerRadius + TableCellHeight * (j + 1)).ToString() + " " +
                        "h " + (TableCellWidth).ToString() + " " +
                        "v " + (TableCellHeight).ToString() + " " +
                        "h " + (-TableCellWidth).ToString() + " " +
                        "v " + (-TableCellHeight).ToString() + " " +
                        "z" + "\" fill=\"none\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"2\" /> \n";
                    table =
                        table +
                        "<text x=\"" + (x + FirstColumnWidth + TableCellWidth * i + TableCellWidth * 0.5).ToString() +
                        "\" y=\"" + (y + CornerRadius + TableCellHeight * (j + 1) + 2f * TableCellHeight / 3)
                            .ToString() + "\" fill=\"";
                    // A null value shows a grey "-". Zero prints grey and any other value black,
                    // both with two decimals.
                    if (reportData[i].GetMovementDataArray()[j] != null)
                    {
                        // Values are strings parsed with double.Parse under the invariant culture
                        // that GenerateSVGData sets, so '.' is the decimal mark expected. Example:
                        // "0.5" → "0.50" and "-1.234" → "-1.23".
                        if (double.Parse(reportData[i].GetMovementDataArray()[j]) == 0)
                        {
                            table += "rgb(153, 153, 154)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">";
                        }
                        else
                        {
                            table += "black\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">";
                        }

                        table += double.Parse(reportData[i].GetMovementDataArray()[j]).ToString("F2");
                    }
                    else
                    {
                        table += "rgb(153, 153, 154)\" font-size=\"28\" font-family=\"Inter\" font-weight=\"bold\" text-anchor=\"middle\">";
                        table += "-";
                    }

                    table += "</text> \n";
                }
            }

            // A thick divider at the absolute x 1120 = MarginLeft + FirstColumnWidth + 8 ×
            // TableCellWidth, between the eighth and ninth tooth columns, 420 high from y + 10. It
            // is computed from the constants, not from the x parameter.
            table =
                table +
                "<path d=\"M 1120 " + (y + CornerRadius).ToString() + " v " + (420).ToString() + "\" stroke=\"rgb(229, 231, 235)\" stroke-width=\"8\"/> \n";
            return table;
        }
    }

    #endregion
}
