/*
 * Loads source.docx from the working directory, scans each paragraph of its first section for
 * 【...】 markers, and saves the result beside it with a _new suffix. Process drives the loop and
 * ProcessParagraphs edits one paragraph in place on the shared Document, so edits happen between
 * LoadFromFile and SaveToFile. A marker with non-blank content is rewritten as itself twice, then
 * the text of the nearest earlier style-"2" paragraph, separated by carriage returns.
 */
using Spire.Doc;
using Spire.Doc.Fields;
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;

namespace WordPs
{
    class Program
    {
        static void Main(string[] args)
        {
            // The input path is fixed; a working directory of D:\w gives D:\w\source.docx.
            string docFileName = Path.Combine(Directory.GetCurrentDirectory(), "source.docx");
            Process(docFileName);
            Console.WriteLine("请按任意键退出...");
            Console.Read();
        }

        static void Test(string docFileName)
        {
            Document doc = new Document();
            doc.LoadFromFile(docFileName);
            for (int i = 0; i < doc.Sections[0].Paragraphs.Count; i++)
            {
                // Prints each paragraph index with its child object count.
                Console.WriteLine(i + "," + doc.Sections[0].Paragraphs[i].ChildObjects.Count);
            }
            // ChangeExtension with null drops ".docx", so source.docx becomes source_new.docx.
            doc.SaveToFile(Path.ChangeExtension(docFileName, null) + "_new.docx", FileFormat.Docx);
            doc.Close();
        }

        /// <summary>
        ///  处理word文档
        /// </summary>
        /// <param name="docFileName"></param>
        public static void Process(string docFileName)
        {
            //加载文档
            Document doc = new Document();
            doc.LoadFromFile(docFileName);
            //word共分成以下3大块，第1块是标题、摘要、关键词的项目编号为【】，第2块标题、摘要、关健词的内容，第3块为段落作者信息。
            //替换东西就是从第2块复制一份放到第3块去。
            //由于标题、摘要、关键词是固定的，因此先读第1部分，从第2块复制到第3块
            for (int i = 0; i < doc.Sections[0].Paragraphs.Count; i++)
            {
                // Count is re-evaluated on each pass, so the loop follows any change in paragraph
                // count made by an edit.
                ProcessParagraphs(ref doc, i);
            }
            //另存文档
            doc.SaveToFile(Path.ChangeExtension(docFileName, null) + "_new.docx", FileFormat.Docx);
            //结束
            doc.Close();
        }


        public static bool ProcessParagraphs(ref Document doc, int iPara)
        {
            Spire.Doc.Documents.Paragraph oPrgh = doc.Sections[0].Paragraphs[iPara];
            if (doc.Sections[0].Paragraphs[iPara].Document.Sections.Count > 0)
            {
                Console.WriteLine(oPrgh.Text + "," + oPrgh.ChildObjects.Count);
                Console.WriteLine(oPrgh.StyleName);
                Console.WriteLine();
            }
            string tmp = oPrgh.Text;
            int iNum = 0;
            // Text shorter than two characters cannot hold a 【】 pair, so false is returned with no
            // edit.
            if (tmp.Length < 2)
                return false;
            //防止文档中有【】出现，先找到摘要段落
            string strAbstractText = string.Empty;
            // Paragraphs 0 to 2 get no abstract text; later ones scan back from iPara itself down
            // to index 1 for the first style "2" paragraph. If none is found, the inserted text
            // stays empty.
            if (iPara > 2)
            {
                int iAbstract = iPara;
                while (iAbstract >= 1)
                {
                    string sty = doc.Sections[0].Paragraphs[iAbstract].StyleName;
                    if (sty.Equals("2"))
                    {
                        strAbstractText = doc.Sections[0].Paragraphs[iAbstract].Text;
                        break;
                    }
                    iAbstract--;
                }
            }
            // The table is keyed on the whole marker, so a repeated marker is expanded only once.
            // The paragraph's Replace below still rewrites every occurrence of it.
            Hashtable markers = new Hashtable();
            //1、分析【】出现的次数
            Regex r = new Regex(@"【(.*?)】", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // Non-greedy matching keeps markers apart: "【A】x【B】" yields 【A】 and 【B】, not one span.
            MatchCollection mc = r.Matches(tmp);
            if (mc != null && mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    string marker = mc[i].Groups[0].ToString();
                    string content = mc[i].Groups[1].ToString();
                    if (markers.ContainsKey(marker))
                        continue;
                    else
                        markers.Add(marker, content);
                }
            }
            // 2、遍历文档中的【】，括号内有内容的，复制一份并附上摘要文本
            if (markers.Count > 0)
            {
                IDictionaryEnumerator ide = markers.GetEnumerator();
                while (ide.MoveNext())
                {
                    string k = ide.Key.ToString();
                    string v = ide.Value.ToString();
                    // Whitespace-only content, as in "【 】", becomes empty here and is skipped.
                    v = Regex.Replace(v, @"\s", "", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    if (!string.IsNullOrEmpty(v))
                    {
                        // Case-sensitive replace; 【A】 becomes "【A】\r【A】\r" plus the abstract text
                        // and "\r". Hashtable order is unspecified, so markers expand in no fixed
                        // order.
                        oPrgh.Replace(k, k + "\r" + k + "\r" + strAbstractText + "\r", true, false);
                        iNum++;
                    }
                }
            }
            // True only when at least one marker was expanded.
            if (iNum > 0)
                return true;
            else
                return false;
        }
    }
}
