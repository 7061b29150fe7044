using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Spire.Doc;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace WordPs.Tests
{
    public class ProgramTests
    {
        // Writes source.docx into a new folder whose name holds ".docx"; each paragraph is "style|text",
        // and each further "|text" adds a bold run.
        static string WriteSource(params string[] paragraphs)
        {
            // Each call gets a new folder, so one test's source_new.docx never lands beside
            // another's source.
            string dir = Directory.CreateTempSubdirectory("in.docx").FullName;
            string fileName = Path.Combine(dir, "source.docx");
            // A paragraph given as "|text" still gets a ParagraphStyleId, with an empty value.
            using (WordprocessingDocument package = WordprocessingDocument.Create(fileName, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                package.AddMainDocumentPart().Document = new W.Document(new W.Body(paragraphs.Select(p => p.Split('|')).Select(p =>
                    new W.Paragraph(p.Skip(1).Select((t, i) => new W.Run(new W.RunProperties { Bold = i > 0 ? new W.Bold() : null }, new W.Text(t)))
                        .Prepend<DocumentFormat.OpenXml.OpenXmlElement>(new W.ParagraphProperties(new W.ParagraphStyleId { Val = p[0] }))))));
            }
            return fileName;
        }

        static Document Load(string fileName)
        {
            Document doc = new Document();
            doc.LoadFromFile(fileName);
            return doc;
        }

        [Fact]
        public void ProgramWritesMarkersTwiceWithTheAbstract()
        {
            string source = WriteSource("1|Title", "2|The abstract", "|Keywords", "|【A】 and 【|B】, 【A】 again");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(Program).Assembly.Location)
            {
                WorkingDirectory = Path.GetDirectoryName(source),
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using (System.Diagnostics.Process program = System.Diagnostics.Process.Start(start))
            {
                // Closing standard input means no key ever arrives for the exit prompt. Reading
                // all output before WaitForExit keeps a full pipe from stalling the child process.
                program.StandardInput.Close();
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                Assert.Equal(0, program.ExitCode);
                Assert.Contains("Keywords,1\n\n\n", output);
                Assert.Contains("请按任意键退出...", output);
            }
            Document result = Load(Path.Combine(Path.GetDirectoryName(source), "source_new.docx"));
            // Each marker becomes the marker, the marker again and the abstract, each ended by a
            // break. "The abstract" fills all three markers here. 【B】 still matches, although its
            // "【" sits in the plain run and "B】" in the bold run.
            Assert.Equal(new[] { "Title", "The abstract", "Keywords",
                "【A】\r【A】\rThe abstract\r and 【B】\r【B】\rThe abstract\r, 【A】\r【A】\rThe abstract\r again" },
                result.Sections[0].Paragraphs.Select(p => p.Text));
            // The 【B】 replacement went into the plain run, where that match began. So the bold run
            // holds only its remaining text and the 【A】 replacement; breaks add nothing to
            // InnerText.
            using (WordprocessingDocument package = WordprocessingDocument.Open(Path.Combine(Path.GetDirectoryName(source), "source_new.docx"), false))
                Assert.Equal(", 【A】【A】The abstract again", package.MainDocumentPart.Document.Body.Descendants<W.Run>().Single(r => r.RunProperties?.Bold != null).InnerText);
        }

        [Fact]
        public void BlankMarkerOrShortTextLeavesParagraphUnchanged()
        {
            Document doc = Load(WriteSource("2|Abstract", "|a", "|b", "|Blank 【 】 marker", "|【"));
            Assert.False(Program.ProcessParagraphs(ref doc, 3));
            Assert.False(Program.ProcessParagraphs(ref doc, 4));
            Assert.Equal("Blank 【 】 marker", doc.Sections[0].Paragraphs[3].Text);
            Assert.Equal("【", doc.Sections[0].Paragraphs[4].Text);
        }

        [Fact]
        public void AbstractIsNearestEarlierStyle2AndEmptyInFirstThreeParagraphs()
        {
            Document doc = Load(WriteSource("2|First", "2|Second", "|【m】", "2|Third", "|x", "|【m】"));
            // Paragraph 2 gets an empty abstract even though paragraphs 0 and 1 have style 2.
            // Paragraph 5 takes "Third", the nearest earlier style-2 paragraph, not "First".
            Assert.True(Program.ProcessParagraphs(ref doc, 2));
            Assert.True(Program.ProcessParagraphs(ref doc, 5));
            Assert.Equal("【m】\r【m】\r\r", doc.Sections[0].Paragraphs[2].Text);
            Assert.Equal("【m】\r【m】\rThird\r", doc.Sections[0].Paragraphs[5].Text);
        }
    }
}
