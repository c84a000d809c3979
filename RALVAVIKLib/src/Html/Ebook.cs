/*
 * Turns a saved HTML page into a text file. ExtractText reads line by line through three stages:
 * it skips lines until one contains "<pre>" or the marker text, converts exactly the next line,
 * and ignores the rest. That line has its paragraph ends and breaks turned into CRLF and site text
 * removed, then goes through RemoveTags, which drops tags and indents each line with four spaces.
 * ExtractFolder does nothing and returns null.
 */
using RALVAVIK.Lib.Tools;
using System;
using System.Text;
using System.IO;


namespace RALVAVIK.Lib.Html
{
    public class Ebook
    {
        enum Stages { stage_1 = 0, stage_2, stage_3 };

        public static string RemoveTags(string line)
        {
            // True until the first printed character, which gets the same four-space indent that
            // each new line gets.
            bool space_counter = true;
            StringBuilder sb = new StringBuilder();
            int i = 0;
            try
            {
                while (i < line.Length)
                {
                    if (line[i] == '<')
                    {
                        // Skips from '<' through the matching '>'. An unclosed tag runs off the
                        // end, and the empty catch then returns the text built so far. E.g.
                        // "<p>abc</p>" gives "    abc".
                        while ((line[i] != '>'))
                            i++;
                        i++;
                    }
                    else if (line[i] == '\r')
                        i++;
                    else if (line[i] == '\n')
                    {
                        sb.Append("\r\n");
                        i++;
                        // A newline at the very end of the string also runs past the end here, so
                        // the output simply stops at that point.
                        while (line[i] == ' ')
                            i++;
                        // After a newline, leading spaces are dropped and four spaces are added,
                        // unless the next character is '第'.
                        if (!(line[i] == '第'))
                            sb.Append("    ");
                    }
                    else if (space_counter)
                    {
                        while (line[i] == ' ')
                            i++;

                        // If spaces come before a tag, the loop starts again with the flag still
                        // set, so the indent goes on the first text after the tag.
                        if (line[i] == '<')
                            continue;
                        if (!(line[i] == '第'))
                        {
                            sb.Append("    ");
                        }

                        sb.Append(line[i]);
                        space_counter = false;
                        i++;
                    }
                    else
                    {
                        sb.Append(line[i]);
                        i++;
                    }
                }
            }
            catch { }

            return sb.ToString();
        }



        public static ClsReply ExtractText(string htmlFile, string txtFile)
        {
            // </p>換成 new line
            // remove tag

            ClsReply st = new ClsReply();
            Stages stage = Stages.stage_1;


            try
            {
                // The text file is created, or emptied, before the HTML file is opened, so a
                // missing HTML file still leaves an empty text file and Status -1.
                using (StreamWriter sw = new StreamWriter(txtFile))
                {
                    // 讀取 HTML file
                    using (StreamReader sr = new StreamReader(htmlFile))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            switch (stage)
                            {
                                case Stages.stage_1:
                                    // Stage 1 writes nothing; the marker line itself is not
                                    // converted.
                                    if (line.IndexOf("<pre>") != -1 || line.IndexOf("正文部分") != -1)
                                        stage = Stages.stage_2;
                                    break;
                                case Stages.stage_2:
                                    // Moves on at once, so only this one line after the marker is
                                    // ever written.
                                    stage = Stages.stage_3;
                                    string line2 = line.Replace("</p>", "\r\n")
                                      .Replace("<br />", "\r\n")
                                      .Replace("middot;", " . ")
                                      .Replace(" cool18.com", "")
                                      .Replace("cool18.com", "");
                                    sw.WriteLine(RemoveTags(line2));
                                    break;
                                case Stages.stage_3: break;
                            }
                        }
                    }
                }
                // Set only after both streams have closed without an exception.
                st.Status = 0;
            }
            catch (Exception ex)
            {
                st.Status = -1;
                st.Msg = ex.Message;
            }

            return st;
        }
        public static ClsReply ExtractFolder()
        {
            return null;
        }
    }
}
