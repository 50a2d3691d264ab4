/*
 * Shows one answer option's result row: the option label, how many students picked it, the
 * percentage, and a bar whose width scales with that option's rate. One constructor takes a single
 * OptionData directly. The other finds, in a list, the OptionData whose answercontent equals the
 * option's optionindex, and shows zeros when none matches. In both, the tooltip shows username for
 * question type 1 and datashow otherwise. The matched data is kept in currentdata, and the list
 * constructor can also highlight the correct option's label.
 */
namespace AlroNex.Controls.Teaching
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    
    /// <summary>
    /// SelectAnswerDataDetail
    /// </summary>
    public partial class SelectAnswerDataDetail : UserControl
    {
        /// <summary>
        /// Blue fills and borders the highlighted correct-option label; color2 (grey), color3
        /// (white) and color4 (black) make up the plain style.
        /// </summary>
        System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(28, 118, 229);
        System.Windows.Media.Color color2 = System.Windows.Media.Color.FromRgb(136, 143, 142);

        System.Windows.Media.Color color3 = System.Windows.Media.Color.FromRgb(255, 255, 255);

        System.Windows.Media.Color color4 = System.Windows.Media.Color.FromRgb(0, 0, 0);
        /// <summary>
        /// Starts as an empty OptionData, so it is non-null even when the list constructor finds no
        /// match and never replaces it.
        /// </summary>
        public AlroNex.Entity.OptionData currentdata = new Entity.OptionData();
        public SelectAnswerDataDetail()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 选择题数据详情
        /// </summary>
        /// <param name="data">选项数据</param>
        /// <param name="questiontype">题目类型1=抢答 2=作答分析</param>
        public SelectAnswerDataDetail(AlroNex.Entity.OptionData data,int questiontype)
        {
            InitializeComponent();
            // This constructor gets no option text, so the content label always shows the fixed
            // not-answered caption.
            this.OptionContent.Content = "对此题未做答";
            this.OptionIndexButton.Content = data.answercontent;
            this.studentcountlabel.Content = data.studentcount + "人";
            // optionrate is a fraction, so a rate of 0.25 is shown as 25%.
            this.percentlabel.Content = data.optionrate * 100 + "%";
            if (questiontype == 1)
            {
               
                this.ToolTip = data.username;
            }
            else {
              
                this.ToolTip = data.datashow;
            }
            // The bar is 700 wide to match progressbutton behind it, so a rate of 0.25 fills 175
            // units. A rate above 1 would overrun the track.
            this.percentbutton.Width = data.optionrate * 700;
            currentdata = data;
        }
        /// <summary>
        /// If datas holds several entries with the same answercontent, the first one wins because
        /// the loop breaks on the first match.
        /// </summary>
        public SelectAnswerDataDetail(System.Collections.Generic.List<AlroNex.Entity.OptionData> datas, AlroNex.Data.XmlQuestion.QuestionOption currentoption,int questiontype,bool showright)
        {
            try
            {
                InitializeComponent();
                // With an empty list, nothing past InitializeComponent runs, so the labels, option
                // text and button style keep their XAML defaults.
                if (datas.Count != 0) {
                    AlroNex.Entity.OptionData data = null;
                    foreach (Entity.OptionData data2 in datas)
                    {
                        if (data2.answercontent == currentoption.optionindex)
                        {
                            data = data2;
                            currentdata = data2;
                            if (questiontype == 1)
                            {
                                
                                this.ToolTip = data2.username;
                            }
                            else
                            {
                               
                                this.ToolTip = data2.datashow;
                            }
                            break;
                        }
                    }
                    // No matching entry means nobody chose this option: the count and percent read
                    // zero and the bar collapses to width 0.
                    if (data == null)
                    {
                        this.studentcountlabel.Content = "0人";
                        this.percentlabel.Content = "0%";
                        this.percentbutton.Width = 0;
                    }
                    else {
                        this.studentcountlabel.Content = data.studentcount + "人";
                        this.percentlabel.Content = data.optionrate * 100 + "%";
                        this.percentbutton.Width = data.optionrate * 700;
                    }
                    // Label and text come from currentoption rather than from data, so they appear
                    // even when nobody chose the option.
                    this.OptionIndexButton.Content = currentoption.optionindex;
                    this.OptionContent.Content = currentoption.optioncontent;
                    // The highlight needs both the option to be right and the caller to allow
                    // revealing it; in every other case the label gets the plain outline style.
                    if (currentoption.isright && showright)
                    {
                        OptionIndexButton.Foreground = new System.Windows.Media.SolidColorBrush(color3);
                        OptionIndexButton.Background = new System.Windows.Media.SolidColorBrush(color);
                        OptionIndexButton.BorderBrush = new System.Windows.Media.SolidColorBrush(color);
                        OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Hollow;
                    }
                    else
                    {
                        OptionIndexButton.Foreground = new System.Windows.Media.SolidColorBrush(color4);
                        OptionIndexButton.Background = new System.Windows.Media.SolidColorBrush(color3);
                        OptionIndexButton.BorderBrush = new System.Windows.Media.SolidColorBrush(color2);
                        OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Outline;
                    }
    
                }

            }
            catch (Exception err)
            {

                // The exception is logged, not rethrown, so the control can be left partly filled
                // in.
                AlroNex.Adapter.ErrorAdapter.saveerror("error", "SelectAnswerDataDetail.xaml.cs", err.Message, err.StackTrace);
            }
        }
    }
}
