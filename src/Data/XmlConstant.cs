namespace AlroNex.Data
{
    /// <summary>
    /// Names shared by the serializer attributes and the XPath builders. Renaming one changes what
    /// existing decks match.
    /// </summary>
    class XmlConstant
    {
        /// <summary>
        /// 根结点 XML命名空间
        /// </summary>
        internal const string RootNameSpace = "http://courseware.example/vsto/addin";
        /// <summary>
        /// 根结点 唯一Id属性值
        /// </summary>
        internal const string RootIdValue = "RalbeVo2018";
        /// <summary>
        /// 根结点 元素名称
        /// </summary>
        internal const string RootName = "RalbeVo";
        /// <summary>
        /// 问题 元素名称
        /// </summary>
        public const string QuestionItemName = "Question";
        /// <summary>
        /// Attribute name used by the by-id XPath. It must equal the XmlAttribute name on
        /// TeachingQuestion.AddInQuestionId.
        /// </summary>
        public const string QuestionId = "QuestionId";
        /// <summary>
        /// 唯一Id属性名称
        /// </summary>
        public const string IdName = "RalbeVoId";
        /// <summary>
        /// 参数 系统Id
        /// </summary>
        public const string SystemId = "RalbeVoSystemId";
        /// <summary>
        /// 系统 唯一Id属性值
        /// </summary>
        public const string SystemIdValue = "RalbeVoSystem2018";
        /// <summary>
        /// SYSTEM 元素名称
        /// </summary>
        public const string SystemItemName = "SystemInfo";
        /// <summary>
        /// 幻灯片ID
        /// </summary>
        public const string PPTSlideId = "PPTSlideId";
        /// <summary>
        /// 幻灯片编号
        /// </summary>
        public const string SlideIndex = "SlideIndex";
    }


}
