// Stand-in for Spire.Doc, which no registry here serves: only the members that WordPs calls,
// handing the .docx work on to DocumentFormat.OpenXml.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Spire.Doc
{
    public enum FileFormat { Docx }

    public class Document
    {
        private readonly MemoryStream stream = new MemoryStream();
        private WordprocessingDocument package;

        public List<Section> Sections { get; } = new List<Section>();

        public void LoadFromFile(string fileName)
        {
            stream.Write(File.ReadAllBytes(fileName));
            package = WordprocessingDocument.Open(stream, true);
            // A paragraph that carries section properties ends its section.
            Section section = new Section();
            foreach (W.Paragraph p in package.MainDocumentPart.Document.Body.Elements<W.Paragraph>())
            {
                section.Paragraphs.Add(new Documents.Paragraph(p, this));
                if (p.ParagraphProperties?.SectionProperties != null)
                {
                    Sections.Add(section);
                    section = new Section();
                }
            }
            Sections.Add(section);
        }

        public void SaveToFile(string fileName, FileFormat fileFormat)
        {
            package.Save();
            File.WriteAllBytes(fileName, stream.ToArray());
        }

        public void Close()
        {
            package.Dispose();
        }
    }

    public class Section
    {
        public List<Documents.Paragraph> Paragraphs { get; } = new List<Documents.Paragraph>();
    }
}

namespace Spire.Doc.Documents
{
    public class Paragraph
    {
        private readonly W.Paragraph element;

        internal Paragraph(W.Paragraph element, Document document)
        {
            this.element = element;
            Document = document;
        }

        public Document Document { get; }

        public List<Fields.Run> ChildObjects => element.Elements<W.Run>().Select(r => new Fields.Run()).ToList();

        public string StyleName => element.ParagraphProperties?.ParagraphStyleId?.Val?.Value ?? "";

        // A line break inside the paragraph reads as "\r", and each "\r" is written back as one.
        public string Text
        {
            get => string.Concat(element.Elements<W.Run>().SelectMany(r => r.ChildElements)
                .Select(e => e is W.Text ? e.InnerText : e is W.Break ? "\r" : e is W.TabChar ? "\t" : ""));
            set
            {
                foreach (W.Run run in element.Elements<W.Run>().ToList())
                    run.Remove();
                W.Run newRun = element.AppendChild(new W.Run());
                string[] lines = value.Split('\r');
                for (int i = 0; i < lines.Length; i++)
                {
                    if (i > 0)
                        newRun.AppendChild(new W.Break());
                    newRun.AppendChild(new W.Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
                }
            }
        }
    }
}

namespace Spire.Doc.Fields
{
    public class Run
    {
    }
}
