/*
 * Turns JSON report data into one PDF file. A converter chosen by config.Type produces a list of
 * SVG documents. Each SVG is written to a temporary file beside the output, then converted to its
 * own PDF with iText. The PDFs are merged in list order into the target file, and every
 * intermediate file is deleted afterwards. If any step throws, the deletion steps do not run.
 */
using iText.Kernel.Utils;
using iText.Kernel.Pdf;
using iText.Svg.Converter;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;

namespace fennotia
{
    public class ReportGeneratorV2
    {
        /// <summary>
        /// 지정된 경로에 PDF report를 만들어주는 함수입니다.
        /// </summary>
        /// <param name="pdfFile">만들어질 PDF를 저장할 경로입니다.</param>
        /// <param name="inputJsonData">리포트를 만드는데 필요한 json 형식으로 구성된 데이터입니다.</param>
        /// <param name="config">리포트를 만드는데 필요한 프로퍼티를 담은 객체입니다.</param>
        public static void GeneratePDFReport(string pdfFile, string inputJsonData, ReportConfig config)
        {
            ISVGConverter svgConverter = null;
            // An unknown type throws ArgumentException before any file is written.
            switch (config.Type)
            {
                case ReportType.SingleView:
                    svgConverter = new SVGConverter(config);
                    break;
                case ReportType.MultiView:
                    svgConverter = new SVGConverterCandid(config);
                    break;
                default:
                    throw new ArgumentException("Unknown report type: " + config.Type, nameof(config));
            }

            List<string> svgData = svgConverter.GenerateSVGData(inputJsonData);

            // Temporary names come from the output path. For example, C:\out\report.pdf with two
            // SVGs gives report0.svg and report1.svg in C:\out.
            string temp_dir = Directory.GetParent(pdfFile).FullName;
            string temp_prefix = Path.GetFileNameWithoutExtension(pdfFile);

            List<string> svgFileNames = Enumerable.Range(0, svgData.Count)
                .Select(i => Path.Combine(temp_dir, $"{temp_prefix}{i}.svg")).ToList();

            // Only the extension is swapped, so index i pairs report{i}.svg with report{i}.pdf.
            List<string> pdfFileNames = svgFileNames
                .Select(s => Path.ChangeExtension(s, ".pdf")).ToList();

            for (int i = 0; i < svgFileNames.Count; i++)
            {
                File.WriteAllText(svgFileNames[i], svgData[i]);
                _ConvertSVGToPDF(pdfFileNames[i], svgFileNames[i]);
            }

            // The merge reads the per-page PDFs, so the deletions must come after it.
            _MergePDFFiles(pdfFileNames, pdfFile);

            _DeleteFiles(svgFileNames);
            _DeleteFiles(pdfFileNames);
        }

        private static void _ConvertSVGToPDF(string pdfFile, string svgFile)
        {
            using FileStream svgStream  = File.Open(svgFile, FileMode.Open);
            using FileStream pdfStream  = File.Create(pdfFile);

            // The using declarations close both streams when the method returns. This flushes the
            // PDF before _MergePDFFiles opens it.
            SvgConverter.CreatePdf(svgStream, pdfStream);
        }

        /// <summary>
        /// PDF 파일들을 합치는 함수입니다.
        /// </summary>
        /// <param name="pdfFiles">합쳐지는 PDF 파일들의 경로를 담은 string list 입니다.</param>
        /// <param name="mergedPdfFileName">합쳐진 PDF 파일이 저장될 경로입니다.</param>
        public static void _MergePDFFiles(List<string> pdfFiles, string mergedPdfFileName)
        {
            using PdfWriter writer = new PdfWriter(mergedPdfFileName);
            using PdfDocument finalPdfDocument = new PdfDocument(writer);

            // Pages are copied into finalPdfDocument. The merged file is only complete once the
            // using declarations dispose the document and writer at method end.
            PdfMerger merger = new PdfMerger(finalPdfDocument);

            foreach (var pdfFilePath in pdfFiles)
            {
                using PdfReader reader = new PdfReader(pdfFilePath);
                using PdfDocument srcDoc = new PdfDocument(reader);
                // Copies every page, 1 through the last, of each source in turn. Each reader is
                // disposed when its loop iteration ends.
                merger.Merge(srcDoc, 1, srcDoc.GetNumberOfPages());
            }
        }

        private static void _DeleteFiles(List<string> files)
        {
            foreach (string file in files)
            {
                // Paths that no longer exist are skipped, so no error comes from already-removed
                // files.
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
