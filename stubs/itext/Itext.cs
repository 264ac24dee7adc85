// Stand-in for iText 7: only the members ReportGeneratorV2 calls. SVG rendering is handed on to
// Svg.Skia and SkiaSharp's PDF backend, page merging to PdfPig. No registry here serves iText.
using SkiaSharp;
using Svg.Skia;
using UglyToad.PdfPig.Writer;

namespace iText.Svg.Converter
{
    public static class SvgConverter
    {
        /// <summary>
        /// Renders the SVG into a one-page PDF the size of the SVG.
        /// </summary>
        public static void CreatePdf(Stream svgStream, Stream pdfStream)
        {
            using var svg = new SKSvg();
            var picture = svg.Load(svgStream) ?? throw new InvalidDataException("SVG could not be read");
            var bounds = picture.CullRect;
            using var document = SKDocument.CreatePdf(pdfStream);
            using (var canvas = document.BeginPage(bounds.Width, bounds.Height))
            {
                canvas.DrawPicture(picture);
            }
            document.EndPage();
            document.Close();
        }
    }
}

namespace iText.Kernel.Pdf
{
    public class PdfWriter : IDisposable
    {
        internal readonly string Path;

        public PdfWriter(string path)
        {
            Path = path;
        }

        public void Dispose() { }
    }

    public class PdfReader : IDisposable
    {
        internal readonly string Path;

        public PdfReader(string path)
        {
            Path = path;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// A document opened from a reader, or one being written: pages added to a written document
    /// are saved to the writer's path when it is disposed.
    /// </summary>
    public class PdfDocument : IDisposable
    {
        internal readonly UglyToad.PdfPig.PdfDocument Source;
        internal readonly PdfDocumentBuilder Builder;
        private readonly PdfWriter _writer;

        public PdfDocument(PdfReader reader)
        {
            Source = UglyToad.PdfPig.PdfDocument.Open(reader.Path);
        }

        public PdfDocument(PdfWriter writer)
        {
            _writer = writer;
            Builder = new PdfDocumentBuilder();
        }

        public int GetNumberOfPages() => Source?.NumberOfPages ?? Builder.Pages.Count;

        public void Dispose()
        {
            if (Builder != null)
            {
                File.WriteAllBytes(_writer.Path, Builder.Build());
                Builder.Dispose();
            }
            Source?.Dispose();
        }
    }
}

namespace iText.Kernel.Utils
{
    public class PdfMerger
    {
        private readonly iText.Kernel.Pdf.PdfDocument _target;

        public PdfMerger(iText.Kernel.Pdf.PdfDocument target)
        {
            _target = target;
        }

        /// <summary>
        /// Copies pages fromPage..toPage (1-based, inclusive) of source to the end of the target.
        /// </summary>
        public PdfMerger Merge(iText.Kernel.Pdf.PdfDocument source, int fromPage, int toPage)
        {
            for (int p = fromPage; p <= toPage; p++)
                _target.Builder.AddPage(source.Source, p);
            return this;
        }
    }
}
