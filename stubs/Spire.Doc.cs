// Stand-in for Spire.Doc, which no registry here serves: only the members that WordPs calls,
// handing the .docx work on to DocumentFormat.OpenXml.
using System;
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
        public string Text => string.Concat(Units().Select(e => e is W.Text ? e.InnerText : e is W.Break ? "\r" : "\t"));

        private List<OpenXmlElement> Units() => element.Elements<W.Run>().SelectMany(r => r.ChildElements)
            .Where(e => e is W.Text || e is W.Break || e is W.TabChar).ToList();

        private static int Length(OpenXmlElement unit) => unit is W.Text t ? t.Text.Length : 1;

        // Each match is rewritten in place, so every other run, field and image of the paragraph stays.
        public int Replace(string given, string replace, bool caseSensitive, bool wholeWord)
        {
            if (wholeWord)
                throw new NotSupportedException("This stand-in replaces parts of words only.");
            StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int count = 0;
            for (int at = Text.IndexOf(given, comparison); at >= 0; at = Text.IndexOf(given, at + replace.Length, comparison), count++)
            {
                List<OpenXmlElement> units = Units();
                int i = 0, start = 0;
                while (start + Length(units[i]) <= at)
                    start += Length(units[i++]);
                // A text that the match begins inside is split there.
                if (at > start)
                {
                    W.Text head = (W.Text)units[i];
                    units[i] = head.InsertAfterSelf(new W.Text(head.Text.Substring(at - start)) { Space = SpaceProcessingModeValues.Preserve });
                    head.Text = head.Text.Substring(0, at - start);
                    head.Space = SpaceProcessingModeValues.Preserve;
                }
                // The new text goes in front of the match, in the run and formatting where the match begins.
                string[] lines = replace.Split('\r');
                for (int j = 0; j < lines.Length; j++)
                {
                    if (j > 0)
                        units[i].InsertBeforeSelf(new W.Break());
                    units[i].InsertBeforeSelf(new W.Text(lines[j]) { Space = SpaceProcessingModeValues.Preserve });
                }
                // The matched characters go, from the units at and after the match's start.
                for (int left = given.Length; left > 0; i++)
                {
                    int length = Length(units[i]);
                    if (length > left)
                    {
                        W.Text tail = (W.Text)units[i];
                        tail.Text = tail.Text.Substring(left);
                        tail.Space = SpaceProcessingModeValues.Preserve;
                    }
                    else
                        units[i].Remove();
                    left -= length;
                }
            }
            return count;
        }
    }
}

namespace Spire.Doc.Fields
{
    public class Run
    {
    }
}
