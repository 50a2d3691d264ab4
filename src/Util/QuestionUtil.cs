/*
 * Converts question text between three forms. The stored form is a string in which
 * IMAGE_STRING_SPLIT markers wrap base64 image data and RIGHT_ANSWER_STRING_SPLIT_BLANK markers
 * wrap correct answers. The display form is WPF rich-text or TextBlock content, and the editing
 * form holds local image file paths. Both markers are used as regular-expression patterns in
 * Regex.Split, so the text between a pair of markers lands at the odd indices.
 * SetRichTextBoxContent and GetContentImage decode images into cache files under basefilepath;
 * GetRichTextBoxContent reads an edited box back into path form, and GetRealContent turns those
 * paths into base64 again. Most methods catch every exception, log it through ErrorAdapter and
 * return null, an empty string or nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using AlroNex.Adapter;
using AlroNex.Constant;
using AlroNex.Controls.Prepare;
using static AlroNex.Data.XmlQuestion;
using AlroNex.Windows.Alert;
using AlroNex.Windows.Prepare;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace AlroNex.Util
{
    class QuestionUtil
    {
        /// <summary>
        /// Extracts the text between answer markers and returns it as a JSON array string. With
        /// marker M, "A M x M B M y M" splits into 5 parts and gives ["x","y"]. It shows a message
        /// and returns null when no marker exists, when the markers are unpaired, or when an answer
        /// contains an image marker. It returns "" when every answer is blank.
        /// </summary>
        public static String GetRightAnswer(String questionContent)
        {
            try
            {
                List<String> rightList = new List<string>();
                if(questionContent.IndexOf(ApiConstant.RIGHT_ANSWER_STRING_SPLIT_BLANK)==-1)
                {
                    MessageWindow message = new MessageWindow(3, "题干不合法，请以###将正确答案标记出来!");
                    message.Show();
                    return null;
                }
                string[] parts = Regex.Split(questionContent, ApiConstant.RIGHT_ANSWER_STRING_SPLIT_BLANK, RegexOptions.IgnoreCase);
                // An odd number of markers leaves an even number of parts: "A M x" gives 2 parts,
                // because the answer has no closing marker.
                if (parts.Count() % 2 == 0)
                {
                    MessageWindow message = new MessageWindow(3, "题干不合法，请以###将正确答案标记出来!"); message.Show();  return null;
                }
                for (int i = 0; i < parts.Count(); i++)
                {
                    if(i%2!=0)
                    {
                        if (parts[i].IndexOf(ApiConstant.IMAGE_STRING_SPLIT) != -1)
                        {
                            MessageWindow message = new MessageWindow(3, "正确答案不能有图片"); message.Show();
                            return null;
                        }
                        // Blank answers are dropped, so "A M M B" passes every check but adds
                        // nothing to the list.
                        if(!StringUtil.IsBlank(parts[i]))
                        {
                            rightList.Add(parts[i]);
                        }
                    }
                }
                if(rightList.Count==0)
                {
                    return "";
                }
                else
                {
                    return JArray.FromObject(rightList).ToString();
                }
            }
            catch(Exception e)
            {
                // Any other exception, such as IndexOf on a null questionContent, is logged and
                // returns null, the same result as an invalid stem.
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", e.Message, e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Flattens the editor into storage form: each image becomes its local file path wrapped in
        /// IMAGE_STRING_SPLIT, and each text run is followed by a newline. Blocks other than
        /// Paragraph are skipped, and so are inlines other than image containers, runs and spans.
        /// </summary>
        public static string GetRichTextBoxContent(RichTextBox richTextBox)
        {
            try
            {
                string totalText = "";
                FlowDocument flow = richTextBox.Document;
                for (int i = 0; i < flow.Blocks.Count; i++)
                {
                    // GetType().Equals matches the exact type only, so a class derived from
                    // Paragraph, Run or Span is skipped as well.
                    if (flow.Blocks.ElementAt(i).GetType().Equals(typeof(Paragraph)))
                    {
                        Paragraph paragraph = flow.Blocks.ElementAt(i) as Paragraph;
                        for (int j = 0; j < paragraph.Inlines.Count; j++)
                        {
                            if (paragraph.Inlines.ElementAt(j).GetType().Equals(typeof(InlineUIContainer)))
                            {
                                InlineUIContainer container = paragraph.Inlines.ElementAt(j) as InlineUIContainer;
                                // The casts expect the container to hold an Image whose Source is
                                // a BitmapImage with a UriSource, which is what
                                // SetRichTextBoxContent inserts. Anything else throws, and the
                                // whole call then returns "".
                                Image image = (Image)container.Child;
                                totalText += ApiConstant.IMAGE_STRING_SPLIT+((BitmapImage)image.Source).UriSource.LocalPath + ApiConstant.IMAGE_STRING_SPLIT + "\n";
                            }
                            else if (paragraph.Inlines.ElementAt(j).GetType().Equals(typeof(Run)))
                            {
                                Run run = paragraph.Inlines.ElementAt(j) as Run;
                                totalText +=run.Text+ "\n";
                            }
                            else if (paragraph.Inlines.ElementAt(j).GetType().Equals(typeof(Span)))
                            {
                                Span span = paragraph.Inlines.ElementAt(j) as Span;
                                // Only Runs placed directly inside the Span are kept. The as-cast
                                // yields null for nested spans, images or line breaks, and those
                                // are ignored.
                                for (int l= 0; l < span.Inlines.Count; l++)
                                {
                                    Run run = span.Inlines.ElementAt(l) as Run;
                                    if (run != null)
                                    {
                                        totalText +=  run.Text + "\n";
                                    }
                                }
                            }
                        }
                    }
                }
                return totalText;
            }
            catch (Exception ex)
            {
                // A failure discards all the text gathered so far and returns an empty string.
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", ex.Message, ex.StackTrace);
                return "";
            }
           
        }
        /// <summary>
        /// Appends stored question text to the first block of the box and does not clear what is
        /// already there. Even-indexed parts become Runs; odd-indexed parts are base64 images that
        /// are written to a cache file and shown inline. The first block must be a Paragraph;
        /// otherwise the null paragraph throws on the first Add and the error is only logged.
        /// </summary>
        public static void SetRichTextBoxContent(RichTextBox richTextBox,string text,string questionid,int type)
        {
            try
            {
                string[] splitStrings = Regex.Split(text, ApiConstant.IMAGE_STRING_SPLIT, RegexOptions.IgnoreCase);
                FlowDocument flow = richTextBox.Document;
                Paragraph paragraph = flow.Blocks.ElementAt(0) as Paragraph;
                for (int i = 0; i < splitStrings.Count(); i++)
                {
                    if (i % 2 == 0)
                    {
                        paragraph.Inlines.Add(new Run(splitStrings[i]));
                    }else
                    {
                        // The cache file name joins questionid, type and the part index. For
                        // example, question "12", type 0 and index 1 give "12_0_1.png". An existing
                        // file is reused and not overwritten.
                        string filepath = Globals.ThisAddIn.basefilepath + questionid + "_" + type + "_" + i + ".png";
                        if(!System.IO.File.Exists(filepath))
                        {
                            System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.OpenOrCreate);
                            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);
                            string base64string = splitStrings[i];
                            var imageBytes = Convert.FromBase64String(base64string);
                            bw.Write(imageBytes);
                            bw.Close();
                            fs.Close();
                        }
                        Image image = new Image();
                        BitmapImage bitmap = new BitmapImage(); 
                        image.IsEnabled = true;
                        // UriSource is set between BeginInit and EndInit, the initialization
                        // pattern that BitmapImage requires.
                        bitmap.BeginInit(); bitmap.UriSource = new Uri(filepath, UriKind.Absolute);
                        bitmap.EndInit();  image.Source = bitmap;
                        // An image larger than 100 in either dimension is shown at a fifth of its
                        // size, so 600 by 300 becomes 120 by 60. Smaller images keep their natural
                        // size.
                        if (bitmap.Height > 100 || bitmap.Width > 100)
                        {
                            image.Height = bitmap.Height * 0.2;
                            image.Width = bitmap.Width * 0.2;
                            image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        }
                        else
                        {
                            image.Stretch = System.Windows.Media.Stretch.None;
                        }
                        paragraph.Inlines.Add(new InlineUIContainer(image));
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", ex.Message, ex.StackTrace);
            }
           
        }
        /// <summary>
        /// Reverses the path form that GetRichTextBoxContent produces. Odd-indexed parts are local
        /// file paths; each file's bytes are read, base64-encoded and wrapped in markers again.
        /// Even-indexed parts, newlines included, are copied unchanged. For "a M C:\x.png M b" the
        /// result is "a M &lt;base64 of the file&gt; M b". A missing or unreadable file is logged,
        /// and the whole result becomes "".
        /// </summary>
        public static string GetRealContent(string questionContent)
        {
            try
            {
                string[] splitStrings = Regex.Split(questionContent, ApiConstant.IMAGE_STRING_SPLIT, RegexOptions.IgnoreCase);
                String partContent = "";
                for (int i = 0; i < splitStrings.Count(); i++)
                {
                    if (i % 2 != 0)
                    {
                        string src = splitStrings[i];
                        byte[] bt;
                        using (System.IO.Stream stream = System.IO.File.OpenRead(src))
                        {
                            bt = new byte[stream.Length];
                            stream.Read(bt, 0, bt.Length);
                            stream.Seek(0, System.IO.SeekOrigin.Begin);
                        }
                        string base64String = Convert.ToBase64String(bt);
                        partContent += ApiConstant.IMAGE_STRING_SPLIT + base64String + ApiConstant.IMAGE_STRING_SPLIT;
                    }
                    else
                    {
                        partContent += splitStrings[i];
                    }
                }
                return partContent;
            }
            catch(Exception ex)
            {
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", ex.Message, ex.StackTrace);
                return "";
            }
           
        }

        /// <summary>
        /// Parses a JSON array of QuestionOption and builds one QuestionOptionCtrl per option.
        /// Every control receives the optionindex of the last option in the array. The controls are
        /// appended to listBox in array order without replacing existing items, and the same list
        /// is then assigned to parentctrl.options. An empty array adds nothing and sets options to
        /// an empty list; invalid JSON is only logged.
        /// </summary>
        internal static void SetOptions(ListBox listBox, string options, SelectQuestionCtrl parentctrl)
        {
            try
            {
                var array = JArray.Parse(options);
                List<QuestionOption> optionList =array.ToObject<List<QuestionOption>>();
                List<QuestionOptionCtrl> questionOptions = new List<QuestionOptionCtrl>();
                foreach (var option in optionList)
                {
                    QuestionOptionCtrl optionCtrl = new QuestionOptionCtrl(option, parentctrl, optionList.Last().optionindex);
                    questionOptions.Add(optionCtrl);
                }
                // All controls are built before any is added, so a constructor failure leaves both
                // the list box and parentctrl.options untouched.
                foreach (var optionCtrl in questionOptions)
                {
                    listBox.Items.Add(optionCtrl);
                }
                parentctrl.options = questionOptions;
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// Follows the same steps as the SelectQuestionCtrl overload, for an MSelectQuestionCtrl
        /// parent.
        /// </summary>
        internal static void SetOptions(ListBox listBox, string options, MSelectQuestionCtrl parentctrl)
        {
            try
            {
                var array = JArray.Parse(options);
                List<QuestionOption> optionList = array.ToObject<List<QuestionOption>>();
                List<QuestionOptionCtrl> questionOptions = new List<QuestionOptionCtrl>();
                foreach (var option in optionList)
                {
                    QuestionOptionCtrl optionCtrl = new QuestionOptionCtrl(option, parentctrl, optionList.Last().optionindex);
                    questionOptions.Add(optionCtrl);
                }
                foreach (var optionCtrl in questionOptions)
                {
                    listBox.Items.Add(optionCtrl);
                }
                parentctrl.options = questionOptions;
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps type codes 1 to 4 and 6 to their display labels. Code 5 and any other code give an
        /// empty string.
        /// </summary>
        public static string GetQuestionType(int questiontype)
        {
            switch(questiontype)
            {
                case 1:return "选择题";
                case 2:return "多选题";
                case 3:return "填空题";
                case 4:return "简答题";
                case 6:return "列举题";
                default:return "";
            }
        }
        /// <summary>
        /// Unlike most helpers here, this method catches nothing: malformed JSON throws to the
        /// caller.
        /// </summary>
        internal static List<QuestionOption> StringToOptions(string options)
        {
            return JArray.Parse(options).ToObject<List<QuestionOption>>();
        }

        /// <summary>
        /// Fills a TextBlock for read-only display and appends to any inlines it already has. When
        /// type is 1, each answer segment is first replaced, so "A M x M B" shows as "A____B" and
        /// the answer stays hidden. Images are then decoded into the same questionid_type_index.png
        /// cache naming that SetRichTextBoxContent uses, and they are scaled the same way.
        /// </summary>
        public static void GetContentImage(System.Windows.Controls.TextBlock block, string text, int type,string questionid)
        {
            try
            {
                if(type==1)
                {
                    // Unpaired markers are not rejected here as they are in GetRightAnswer; "A M
                    // x" simply becomes "A____".
                    string[] blankSplits = Regex.Split(text, ApiConstant.RIGHT_ANSWER_STRING_SPLIT_BLANK, RegexOptions.IgnoreCase);
                    string replaceStr = "";
                    for (int i = 0; i < blankSplits.Count(); i++)
                    {
                        if (i % 2 == 0)
                        {
                            replaceStr += blankSplits[i];
                        }
                        else
                        {
                            replaceStr += "____";
                        }
                    }
                     text = replaceStr;
                }
                string[] splitStrings = Regex.Split(text, ApiConstant.IMAGE_STRING_SPLIT, RegexOptions.IgnoreCase);
                for (int i = 0; i < splitStrings.Count(); i ++)
                {
                   
                    if (i % 2 == 0)
                    {
                        block.Inlines.Add(new Run(splitStrings[i]
                            ));
                    }
                    else
                    {
                        // The type value is part of the file name, so calls with different type
                        // values never share a cached file. An existing file is reused as it is.
                        string filepath = Globals.ThisAddIn.basefilepath  + questionid + "_" + type + "_" + i + ".png";
                        if (!System.IO.File.Exists(filepath))
                        {
                            System.IO.FileStream fs = new System.IO.FileStream(filepath, System.IO.FileMode.OpenOrCreate);
                            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);
                            string base64string = splitStrings[i];
                            var imageBytes = Convert.FromBase64String(base64string);
                            bw.Write(imageBytes);
                            bw.Close();
                            fs.Close();
                        }
                        var image = new System.Windows.Controls.Image();
                        var bitMap = new BitmapImage();
                        image.IsEnabled = true;
                        bitMap.BeginInit();  bitMap.UriSource = new Uri(filepath, UriKind.Absolute);
                        bitMap.EndInit();  image.Source = bitMap;
                        if (bitMap.Height > 100 || bitMap.Width > 100)
                        {
                            image.Height = bitMap.Height * 0.2;
                            image.Width = bitMap.Width * 0.2;
                            image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                        }
                        else
                        {
                            image.Stretch = System.Windows.Media.Stretch.None;
                        }
                        block.Inlines.Add(image);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; inlines added before the failure stay in the block.
                ErrorAdapter.saveerror("error", "QuestionUtil.cs", ex.Message, ex.StackTrace);
            }
        }
    }
}
