/*
 * Stores teaching questions as Question elements inside the presentation's custom XML parts that
 * use the add-in namespace, and reads, counts and deletes them there. Each static method takes the
 * active presentation, selects those parts and runs an XPath from XmlManager against each part, so
 * a question can be found in any of them. TeachingQuestion carries a question in both directions:
 * it serializes itself and appends that XML under the root node, and it is rebuilt from a node by
 * reading that node's attributes. The static methods catch exceptions, log them through the error
 * adapter, and then return null, 0 or -1, or simply return.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;
using System.Xml.Serialization;
using Newtonsoft.Json.Linq;
using AlroNex.Util;

namespace AlroNex.Data
{
    /// <summary>
    /// xml格式的问题
    /// </summary>
    public class XmlQuestion
    {
        /// <summary>
        /// Counts the elements whose PPTSlideId attribute equals the given id, summed over all
        /// parts. Two matches in one part and one in another give 3. A failure gives -1, while the
        /// other counters here give 0.
        /// </summary>
        internal static int GetSlideQuestionCount(int pptslideid)
        {
            try
            {

                int count = 0;//问题数量
                // Each method works on the presentation that is active at the moment of the call,
                // so it reads or changes whichever presentation is in front.
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                // SelectByNamespace keeps only the parts whose root is in the add-in namespace, so
                // other custom parts in the file are never read or changed.
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNodes nodes = item?.SelectNodes(XmlManager.GetQuestionXPathBySlideId(pptslideid));
                    count += nodes.Count;//计算虚拟题的数量
                }
                return count;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return -1;
            }
        }

        /// <summary>
        /// Creates or updates one question. A root part is created first when none exists, so there
        /// is a root node to append to. The question is then looked up by id across all parts
        /// before any part is changed, which lets the second loop choose between updating and
        /// adding.
        /// </summary>
        internal static void saveQuestion(TeachingQuestion question)
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                if (customXMLParts.Count < 1)
                {
                    //判断是否有根节点，如果没有则创建
                    XmlDataRoot xmlDataRoot = new XmlDataRoot();
                    // Adds a new part whose root is a RalbeVo element with the fixed root id. The
                    // selection is then repeated so that the loops below see the new part.
                    activePresentation.CustomXMLParts.Add(xmlDataRoot.Xml);
                    customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                }
                // A question lives in one part only: it is updated where it is found, and appended
                // to the first part when no part holds it yet.
                bool exists = false;
                foreach (CustomXMLPart item in customXMLParts)
                {
                    // The whole list is scanned first, so exists is true if any part holds the id,
                    // even a part that the second loop reaches later.
                    exists = exists || item?.SelectSingleNode(XmlManager.GetQuestionXPathByQuestionId(question.AddInQuestionId)) != null;
                }
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNode node1 = item?.SelectSingleNode(XmlManager.GetQuestionXPathByQuestionId(question.AddInQuestionId));
                    if(node1 != null)
                    {
                        //修改问题属性
                        foreach (CustomXMLNode node in node1.Attributes)
                        {
                            // Attributes are matched by BaseName, the local name without a prefix,
                            // and the comparison is case-sensitive.
                            if ("QuestionContent".Equals(node.BaseName))
                            {
                                node.Text = question.QuestionContent;
                            }

                            if ("Analysis".Equals(node.BaseName))
                            {
                                node.Text = question.Analysis;
                            }
                            if ("RightAnswer".Equals(node.BaseName))
                            {
                                node.Text = question.RightAnswer;
                            }
                            if ("AnswerTimeLimit".Equals(node.BaseName))
                            {
                                // Ints are written as decimal text, which the node constructor
                                // parses back with Convert.
                                node.Text = question.AnswerTimeLimit.ToString();
                            }
                            if ("MinAnswerTime".Equals(node.BaseName))
                            {
                                node.Text = question.MinAnswerTime.ToString();
                            }
                            if ("Ranking".Equals(node.BaseName))
                            {
                                node.Text = question.Ranking.ToString();
                            }
                            if ("Score".Equals(node.BaseName))
                            {
                                node.Text = question.Score.ToString();
                            }
                            if ("Options".Equals(node.BaseName))
                            {
                                node.Text = question.Options;
                            }
                            if ("QuestionType".Equals(node.BaseName))
                            {
                                node.Text = question.QuestionType.ToString();
                            }
                            if ("DisorderFlag".Equals(node.BaseName))
                            {
                                node.Text = question.DisorderFlag.ToString();
                            }
                        }
                    }else if (!exists)
                    {
                        //添加问题
                        CustomXMLNode node = item?.SelectSingleNode(XmlDataRoot.XPath);
                        // The question is appended under this part's root node. A part without a
                        // root node gives null here, so CreateNode throws; the catch below logs
                        // this and the question is not saved.
                        question.CreateNode(node);
                        // Setting exists keeps the remaining parts from receiving a second copy of
                        // the question.
                        exists = true;
                    }
                    
                }
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// The result comes from the part that holds the question, and is null when no part holds
        /// it (or on a failure, which is logged). With no parts it is a blank question with a fresh id.
        /// </summary>
        internal static TeachingQuestion GetQuestionById(string QuestionId)
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                TeachingQuestion teachingQuestion = new TeachingQuestion();
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNode node = item.SelectSingleNode(XmlManager.GetQuestionXPathByQuestionId(QuestionId));
                    
                    //问题只保存在一个部件中，找到即返回
                    if (node != null)
                    {
                        return new TeachingQuestion(node);
                    }
                    // Cleared for every part that lacks the question, so the blank instance
                    // survives only when there are no parts to search.
                    teachingQuestion = null;
                }
                return teachingQuestion;
            }
            catch(Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return null;
            }
            
        }

        /// <summary>
        /// Builds a TeachingQuestion for each element whose PPTSlideId equals slideid, collecting
        /// them part by part. A slide with no questions gives an empty list, and a failure gives
        /// null.
        /// </summary>
        internal static List<TeachingQuestion> GetSlideQuestions(int slideid)
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                List<TeachingQuestion> teachingQuestions = new List<TeachingQuestion>();
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNodes nodes = item?.SelectNodes(XmlManager.GetQuestionXPathBySlideId(slideid));
                    foreach (CustomXMLNode node in nodes)
                    {
                        // If a node has numeric attributes that don't parse, the constructor
                        // throws; this abandons the whole list, and the method returns null.
                        TeachingQuestion question = new TeachingQuestion(node);
                        teachingQuestions.Add(question);
                    }
                    
                }

                return teachingQuestions;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 根据问题id删除问题
        /// </summary>
        /// <param name="questionId"></param>
        public static void Delete(string questionId)
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    // Every part is searched, but in each one only the first match is removed, so
                    // one call removes at most one element per part.
                    CustomXMLNode node1 = item.SelectSingleNode(XmlManager.GetQuestionXPathByQuestionId(questionId));
                    if(node1 != null)
                    {
                        node1.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
            }
        }
        
        /// <summary>
        /// 获取PPT中所有问题
        /// </summary>
        /// <returns></returns>
        internal static List<TeachingQuestion> GetPptAllQuestions()
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                List<TeachingQuestion> teachingQuestions = new List<TeachingQuestion>();
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    // Selects by element name instead of by attribute, so every Question element
                    // counts, whatever ids it carries.
                    CustomXMLNodes nodes = item?.SelectNodes("//" + XmlConstant.QuestionItemName);
                    foreach (CustomXMLNode node in nodes)
                    {
                        TeachingQuestion question = new TeachingQuestion(node);
                        teachingQuestions.Add(question);
                    }

                }

                // An empty list means there are no parts or no questions. Null means a node failed
                // to parse or some other error occurred.
                return teachingQuestions;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Counts the questions of every matching part, as GetPptAllQuestions reads them. Gives 0
        /// with no parts or on failure.
        /// </summary>
        internal static int GetPptAllQuestionsCount()
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                int count = 0;
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNodes nodes = item?.SelectNodes("//" + XmlConstant.QuestionItemName);
                    count += nodes.Count;
                }
                return count;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Removes every Question element from every matching part, but leaves the parts, their
        /// root nodes and any SystemInfo element in place.
        /// </summary>
        internal static void DeleteAllQuestion()
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNodes nodes = item?.SelectNodes("//" + XmlConstant.QuestionItemName);
                    foreach (CustomXMLNode node in nodes)
                    {
                        node.Delete();
                    }

                }

            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Counts the questions on the slide with this SlideIndex attribute that have not been
        /// sent. When SendQuestionSet is null or empty, every match counts; otherwise only matches
        /// whose id is not a key in the set count. For example, three matches with one of their ids
        /// in the set give 2.
        /// </summary>
        internal static int GetSlideNoSendQuestionCountByIndex(int slideindex)
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                int count = 0;
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNodes nodes = item?.SelectNodes(XmlManager.GetQuestionXPathBySlideIndex(slideindex));
                    foreach (CustomXMLNode node in nodes)
                    {
                        // The node is parsed only to read its id, but a malformed numeric
                        // attribute on any match still makes the method log the error and return
                        // 0.
                        TeachingQuestion question = new TeachingQuestion(node);
                        if (Globals.ThisAddIn.SendQuestionSet == null || Globals.ThisAddIn.SendQuestionSet.Count==0)
                        {
                            count++;
                        }
                        else
                        {
                            if (!Globals.ThisAddIn.SendQuestionSet.ContainsKey(question.AddInQuestionId))
                            {
                                count++;
                            }
                        }
                       
                    }

                }

                return count;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Gives the same count as the method above, but the slide is matched by its PPTSlideId
        /// attribute instead of its SlideIndex.
        /// </summary>
        internal static int GetSlideNoSendQuestionCountById(int slideid)
        {
            try
            {
                Presentation activePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                CustomXMLParts customXMLParts = activePresentation.CustomXMLParts.SelectByNamespace(XmlConstant.RootNameSpace);
                int count = 0;
                foreach (CustomXMLPart item in customXMLParts)
                {
                    CustomXMLNodes nodes = item?.SelectNodes(XmlManager.GetQuestionXPathBySlideId(slideid));
                    foreach (CustomXMLNode node in nodes)
                    {
                        TeachingQuestion question = new TeachingQuestion(node);
                        if (Globals.ThisAddIn.SendQuestionSet == null || Globals.ThisAddIn.SendQuestionSet.Count == 0)
                        {
                            count++;
                        }
                        else
                        {
                            if (!Globals.ThisAddIn.SendQuestionSet.ContainsKey(question.AddInQuestionId))
                            {
                                count++;
                            }
                        }
                    }

                }

                return count;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "XmlQuestion.cs", e.Message, e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Represents one question as stored in a part. XmlSerializer writes each tagged property
        /// as an attribute of a Question element, and Value becomes the element's text. The
        /// attribute names here must match the strings that the node constructor and saveQuestion
        /// compare against BaseName.
        /// </summary>
        [XmlType(XmlConstant.QuestionItemName)]
        public class TeachingQuestion : IComparable<TeachingQuestion>
        {
            [XmlAttribute("QuestionType")]
            public int QuestionType { get; set; }
            [XmlAttribute("QuestionContent")]
            public string QuestionContent { get; set; }
            [XmlAttribute("Options")]
            public string Options { get; set; }
            [XmlAttribute("RightAnswer")]
            public string RightAnswer { get; set; }
            [XmlAttribute("Analysis")]
            public string Analysis { get; set; }
            [XmlAttribute("Score")]
            public int Score { get; set; }
            [XmlAttribute(XmlConstant.SlideIndex)]
            public int SlideIndex { get; set; }
            [XmlAttribute("TeachingId")]
            public int TeachingId { get; set; }
            [XmlAttribute("SendFlag")]
            public int SendFlag { get; set; }
            [XmlAttribute("CourseId")]
            public int CourseId { get; set; }
            [XmlAttribute(XmlConstant.PPTSlideId)]
            public int PPTSlideId { get; set; }
            /// <summary>
            /// Serialized under the QuestionId attribute name, which is the name every lookup by
            /// question id matches.
            /// </summary>
            [XmlAttribute(XmlConstant.QuestionId)]
            public string AddInQuestionId { get; set; }
            [XmlAttribute("SendAnswerFlag")]
            public int SendAnswerFlag { get; set; }
            [XmlAttribute("AnswerTimeLimit")]
            public int AnswerTimeLimit { get; set; }
            [XmlAttribute("MinAnswerTime")]
            public int MinAnswerTime { get; set; }
            [XmlAttribute("Ranking")]
            public int Ranking { get; set; }
            [XmlAttribute("DisorderFlag")]
            public int DisorderFlag { get; set; }

            /// <summary>
            /// These two flags have no XmlAttribute, and the node constructor never sets them, so
            /// they are not restored from a part.
            /// </summary>
            public bool IfSendQuestion { get; set; }
            public bool IfSendAnswer { get; set; }
            
            /// <summary>
            /// The default id is a millisecond timestamp, such as 20240101093015123.
            /// </summary>
            public TeachingQuestion()
            {
                this.AddInQuestionId = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                Score = 5;
                MinAnswerTime = 0;
                AnswerTimeLimit = 0;
                DisorderFlag = 1;
            }
            /// <summary>
            /// Assigns every field as given and sets no defaults, unlike the parameterless
            /// constructor, so AddInQuestionId is whatever the caller passes.
            /// </summary>
            public TeachingQuestion(int QuestionType, string QuestionContent,
                string Options, string RightAnswer, string Analysis,int Score, int SlideIndex,
                int TeachingId, int SendFlag, int CourseId,int Ranking,int PPTSlideId, string AddInQuestionId,int SendAnswerFlag, int AnswerTimeLimit,int MinAnswerTime,
                int DisorderFlag)
            {
                this.QuestionType = QuestionType;
                this.QuestionContent = QuestionContent;
                this.Options = Options;
                this.RightAnswer = RightAnswer;
                this.Analysis = Analysis;
                this.Score = Score;
                this.SlideIndex = SlideIndex;
                this.TeachingId = TeachingId;
                this.SendFlag = SendFlag;
                this.CourseId = CourseId;
                this.PPTSlideId = PPTSlideId;
                this.AddInQuestionId = AddInQuestionId;
                this.SendAnswerFlag = SendAnswerFlag;
   
                this.AnswerTimeLimit = AnswerTimeLimit;
                this.MinAnswerTime = MinAnswerTime;
                this.DisorderFlag = DisorderFlag;
                this.Ranking = Ranking;
            }

            /// <summary>
            /// Rebuilds a question from a stored node by matching each attribute's BaseName, and
            /// ignores attributes it does not recognize. It does not chain to the parameterless
            /// constructor, so a missing attribute leaves its property at the type default (for
            /// example Score 0 and AddInQuestionId null). TeachingId, SendFlag, CourseId and
            /// SendAnswerFlag are never read, so they stay 0.
            /// </summary>
            public TeachingQuestion(CustomXMLNode node)
            {

                foreach (CustomXMLNode item in node.Attributes)
                {
                    if (XmlConstant.PPTSlideId.Equals(item.BaseName))
                    {
                        this.PPTSlideId = Convert.ToInt32(item.Text);
                    }
                    if ("QuestionContent".Equals(item.BaseName))
                    {
                        this.QuestionContent = item.Text;
                    }

                    if ("Analysis".Equals(item.BaseName))
                    {
                        this.Analysis = item.Text;
                    }
                    if ("Ranking".Equals(item.BaseName))
                    {
                        // Ranking, QuestionType and DisorderFlag are converted with
                        // Convert.ToInt16, so text above 32767 throws OverflowException even
                        // though the properties are int. Non-numeric text throws FormatException.
                        this.Ranking = Convert.ToInt16(item.Text);
                    }
                    if ("QuestionType".Equals(item.BaseName))
                    {
                        this.QuestionType = Convert.ToInt16(item.Text);
                    }
                    if (XmlConstant.QuestionId.Equals(item.BaseName))
                    {
                        this.AddInQuestionId = item.Text;
                    }
                    if ("Options".Equals(item.BaseName))
                    {
                        this.Options = item.Text;
                    }
                    if ("AnswerTimeLimit".Equals(item.BaseName))
                    {
                        this.AnswerTimeLimit = Convert.ToInt32(item.Text);
                    }
                    if ("MinAnswerTime".Equals(item.BaseName))
                    {
                        this.MinAnswerTime = Convert.ToInt32(item.Text);
                    }
                    if ("Score".Equals(item.BaseName))
                    {
                        this.Score = Convert.ToInt32(item.Text);
                    }
                    if (XmlConstant.SlideIndex.Equals(item.BaseName))
                    {
                        this.SlideIndex = Convert.ToInt32(item.Text);
                    }
                    if ("RightAnswer".Equals(item.BaseName))
                    {
                        this.RightAnswer = item.Text;
                    }
                    if ("DisorderFlag".Equals(item.BaseName))
                    {
                        this.DisorderFlag = Convert.ToInt16(item.Text);
                    }


                }
                // The element's text becomes Value, which the Xml property writes back as text
                // content.
                this.Value = node.Text;
            }

            /// <summary>
            /// Serializes the public properties with Json.NET; JObject.ToString produces indented
            /// JSON.
            /// </summary>
            public string ToJson()
            {
                JObject jo = JObject.FromObject(this);
                return jo.ToString();
            }

            [XmlIgnore]
            public string XPath
            {
                // Finds this question by its id anywhere in a part, as the static lookups do.
                get { return XmlManager.GetQuestionXPathByQuestionId(AddInQuestionId); }
            }
            [XmlIgnore]
            public string Xml
            {
                get
                {
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    //为了使xml序列化的进行不来命名空间，即xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" 
                    //和xmlns:xsd="http://www.w3.org/2001/XMLSchema"
                    ns.Add(string.Empty, string.Empty);
                    return XmlManager.GetXmlString(this, ns);
                }
            }

            [XmlText]
            public string Value { get; set; }

            /// <summary>
            /// Appends this question's serialized XML as the last child of rootNode. The caller in
            /// this file passes the part's root node, found with XmlDataRoot.XPath.
            /// </summary>
            public void CreateNode(CustomXMLNode rootNode)
            {
                if (rootNode == null)
                {
                    throw new Exception("创建子节点时,父节点itemsNode为null或不存在子节点");
                }
                rootNode.AppendChildSubtree(Xml);
            }

            /// <summary>
            /// 问题排序
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public int CompareTo(TeachingQuestion other)
            {
                // Orders by Ranking only, so List.Sort puts lower rankings first and leaves
                // questions with equal Ranking in no fixed order. A null other throws.
                return this.Ranking.CompareTo(other.Ranking);
            }
        }

        /// <summary>
        /// Holds one answer option: its label, its text and whether it is correct. The
        /// parameterless constructor leaves these as null, null and false.
        /// </summary>
        public class QuestionOption
        {

            public string optionindex { get; set; }
            public string optioncontent { get; set; }
            public bool isright { get; set; }

            public QuestionOption(string OptionIndex, string OptionContent,bool IsRight)
            {
                this.optioncontent = OptionContent;
                this.optionindex = OptionIndex;
                this.isright = IsRight;
            }

            public QuestionOption()
            {

            }

        }
       
    }
}
