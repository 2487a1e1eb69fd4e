/*
 * Turns an IDX XML file into NowPlaying records, one for each /BODY/RECOGNITION/UTT element, each
 * holding its WRD words with their start and end times. Word text comes first from the
 * /BODY/RENDERING section, which ParseRenderingLines flattens into a list keyed by word ID with
 * spacing and non-speech text folded in. FindWordText looks each ID up in that list and falls back
 * to the word's SRT attribute. TruncateText then cuts the text at its first backslash unless it
 * carries a paragraph or line marker. A missing file throws FileNotFoundException, and missing
 * attributes or non-numeric values make the parse calls throw.
 */
namespace Meltavex.Common.Multimedia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// A class for processing IDX files for audio dictations.
    /// </summary>
    public class IDXConverter
    {
        public IDXConverter()
        {
        }

        public static NowPlaying[] ParseIDXFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(string.Format(Strings.R_IDXConverter0001, fileName), fileName);
            }

            List<NowPlaying> results = new List<NowPlaying>();

            // Load the document
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            xmldoc.XmlResolver = null;
            xmldoc.Load(fileName);

            //Parse the IDX file.
            XmlElement root = xmldoc.DocumentElement;

            //Get any of the rendering transformations
            XmlNodeList rendList = root.SelectNodes("/BODY/RENDERING");
            List<Word> rendWords = null;
            // Only the first RENDERING element is used. Without one, rendWords stays null and
            // every word takes its SRT text.
            if (rendList.Count > 0)
            {
                rendWords = ParseRenderingLines(rendList[0]);
            }
            XmlNodeList utterances = root.SelectNodes("/BODY/RECOGNITION/UTT");

            foreach (XmlNode utterance in utterances)
            {
                // Results keep the utterances in document order.
                results.Add(ParseUtterance(utterance, rendWords));
            }

            return results.ToArray();
        }

        /// <summary>
        /// Reads the Rendering section at the end of the document, and assembles appendString
        /// pairs used to map text back to audio.
        /// </summary>
        /// <param name="rendNode"></param>
        /// <returns></returns>
        private static List<Word> ParseRenderingLines(XmlNode rendNode)
        {
            // Builds Word entries in document order. SPC and NOSPEECH children add to a pending
            // prefix, which is attached to the next entry produced and then cleared.
            List<Word> renders = new List<Word>();
            string prepend = null;
            foreach (XmlNode childline in rendNode.ChildNodes)
            {
                Word wordinfo = new Word();
                if (childline.Name.Equals("TRN"))
                {
                    // IC and NUM transformations map one or more input words to a single output.
                    // The first referenced ID gets the OUT text and each further ID gets an empty
                    // entry, so refs 7, 8 and 9 with OUT '25' give 7 as '25' and 8 and 9 as ''.
                    if (childline.Attributes["Type"].Value.Equals("IC") || childline.Attributes["Type"].Value.Equals("NUM"))
                    {
                        XmlNodeList inputRef = childline.SelectNodes("INP/REF");

                        int.Parse(inputRef[0].Attributes["WRD_Id"].Value);
                        XmlNode output = childline.SelectSingleNode("OUT");
                        wordinfo.ID = int.Parse(inputRef[0].Attributes["WRD_Id"].Value);
                        wordinfo.text = output.InnerText;
                        if (prepend != null)
                        {
                            wordinfo.text = prepend + wordinfo.text;
                            prepend = null;
                        }
                        renders.Add(wordinfo);
                        //add blanks for outputs that actually take multiple words
                        for (int i = 1; i < inputRef.Count; i++)
                        {
                            wordinfo = new Word();
                            wordinfo.ID = int.Parse(inputRef[i].Attributes["WRD_Id"].Value);
                            wordinfo.text = "";
                            renders.Add(wordinfo);
                        }
                        // A TRN of any other type falls through to the UNK test, and if it is not
                        // UNK either, it adds nothing.
                        continue;
                    }
                }

                if (childline.Name.Equals("TRN") && childline.Attributes["Type"].Value.Equals("UNK"))
                {
                    XmlNode InputRef = childline.SelectSingleNode("INP/REF");
                    wordinfo.ID = int.Parse(InputRef.Attributes["WRD_Id"].Value);
                    // UNK keeps paragraph and line markers and plain text as they are, and blanks
                    // any other text that contains a backslash.
                    if (InputRef.InnerText.Equals("\\New-Paragraph"))
                        wordinfo.text = "\\New-Paragraph";
                    else if (InputRef.InnerText.Equals("\\New-Line"))
                        wordinfo.text = "\\New-Line";
                    else if (InputRef.InnerText.IndexOf("\\") == -1)
                        wordinfo.text = InputRef.InnerText;
                    else
                        wordinfo.text = "";
                    if (prepend != null)
                    {
                        wordinfo.text = prepend + wordinfo.text;
                        prepend = null;
                    }
                    renders.Add(wordinfo);
                }
                else if (childline.Name.Equals("SPC"))
                {
                    // Concatenating onto a null prefix yields just the space, because C# string
                    // concatenation treats null as empty.
                    prepend += " ";
                }
                else if (childline.Name.Equals("NOSPEECH"))
                {
                    prepend += childline.InnerText;
                }
                else if (childline.Name.Equals("REF"))
                {
                    // A bare REF maps one word ID to its own text.
                    wordinfo.ID = int.Parse(childline.Attributes["WRD_Id"].Value);
                    wordinfo.text = childline.InnerText;
                    if (prepend != null)
                    {
                        wordinfo.text = prepend + wordinfo.text;
                        prepend = null;
                    }
                    renders.Add(wordinfo);
                }

            }
            return renders;
        }

        private static NowPlaying ParseUtterance(XmlNode utterance, List<Word> renderWords)
        {
            NowPlaying line = new NowPlaying();
            // Times and IDs are parsed with the current culture's number format.
            line.startTime = double.Parse(utterance.Attributes["Start"].Value);
            line.endTime = double.Parse(utterance.Attributes["End"].Value);
            line.ID = int.Parse(utterance.Attributes["Id"].Value);

            XmlNodeList wordinfo = utterance.SelectNodes("WRD");
            List<Word> words = new List<Word>();
            foreach (XmlNode word in wordinfo)
            {
                Word wordpos = new Word();
                wordpos.ID = int.Parse(word.Attributes["Id"].Value);
                wordpos.startTime = double.Parse(word.Attributes["Start"].Value);
                wordpos.endTime = double.Parse(word.Attributes["End"].Value);
                // Rendered text wins over SRT. An empty rendered string is not null, so it is kept
                // and not replaced.
                wordpos.text = FindWordText(wordpos.ID, renderWords);
                if (wordpos.text == null)
                    wordpos.text = word.Attributes["SRT"].Value;
                wordpos.text = TruncateText(wordpos.text);//filter out any appended characters
                words.Add(wordpos);
            }

            line.words = words.ToArray();

            return line;
        }

        /// <summary>
        /// Does a linear search that returns the first entry with the ID, so if an ID repeats, the
        /// earlier text wins. Null means no match or no rendering list.
        /// </summary>
        private static string FindWordText(int ID, List<Word> renderWords)
        {
            if (renderWords != null)
                foreach (Word w in renderWords)
                {
                    if (ID == w.ID)
                        return w.text;
                }
            return null;
        }

        /// <summary>
        /// Returns text containing a paragraph or line marker whole. Other text is cut at its first
        /// backslash, so 'ok\abc' gives 'ok', while text without a backslash comes back unchanged.
        /// </summary>
        private static string TruncateText(string textin)
        {
            if (textin.IndexOf("\\New-Paragraph") > -1 || textin.IndexOf("\\New-Line") > -1)
            {
                return textin;
            }
            return textin.Substring(0, (textin.IndexOf("\\") != -1) ? textin.IndexOf("\\") : textin.Length);
        }
    }
}
