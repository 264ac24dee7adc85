namespace fennotia
{
    public class ReportConfig
    {
        /// <summary>
        /// Picks the SVG converter in GeneratePDFReport: SingleView uses SVGConverter, MultiView
        /// uses SVGConverterCandid.
        /// </summary>
        public ReportType Type { get; set; }

        /// <summary>
        /// 치아 별 이동량과 각도에 대해서 리포트를 생성할 지 여부
        /// </summary>
        public bool ExportToothMovementInfo { get; set; }

        /// <summary>
        /// 의사 이름을 출력할 지 여부
        /// </summary>
        public bool ShowUserName { get; set; }
        /// <summary>
        /// 의사 계정 이름을 출력할 지 여부
        /// </summary>
        public bool ShowUserAccount { get; set; }
        /// <summary>
        /// 버젼 정보를 출력할 지 여부
        /// </summary>
        public bool ShowVersion { get; set; }

        /// <summary>
        /// 환자 리포트 페이지에 로고 아이콘을 출력할 지 여부
        /// </summary>
        public bool ShowCyvaNexLogo { get; set; }
    }
}
