/*
 * Edits one lettered option of a single-choice or multiple-choice question. Each constructor fills
 * the letter and text and colours the letter button by whether the option is correct. It enables
 * delete, up and down from the option's letter and the question's last letter. Clicks pass the
 * letter to whichever parent the constructor stored, and that parent is expected to call refresh
 * afterwards. Text typed into the box is written straight back into the shared option object.
 */
using AlroNex.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlroNex.Controls.Prepare
{
    /// <summary>
    /// QuestionOptionCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionOptionCtrl : UserControl,IComparable<QuestionOptionCtrl>
    {
        /// <summary>
        /// This is the same option object the parent holds, so changes made here through the text
        /// box are seen by the parent.
        /// </summary>
        public XmlQuestion.QuestionOption option;
        //自定义以下颜色的功能用于美化
        private Color color = Color.FromRgb(28, 118, 229);
        /// <summary>
        /// This colour borders the letter button of an option that is not correct.
        /// </summary>
        private Color color2 = Color.FromRgb(136, 143, 142);
        /// <summary>
        /// Used as the text colour on a correct option and as the background of the other options.
        /// </summary>
        private Color color3 = Color.FromRgb(255, 255, 255);
        private Color color4 = Color.FromRgb(0,0,0);
        /// <summary>
        /// The position of a letter in this array becomes the tab order of its text box; "C" gives
        /// 2, and a letter not listed gives -1.
        /// </summary>
        private string[] optionindexarr = new string[]{"A","B","C","D","E","F","G"};
        private SelectQuestionCtrl parentctrl;
        private MSelectQuestionCtrl mparentctrl;
        /// <summary>
        /// Set only by the multiple-choice constructor; it decides which of the two parent fields
        /// the click handlers use, since only one of them is ever assigned.
        /// </summary>
        private bool isMSelectquestion = false;
        /// <summary>
        /// Setting OptionContent.Text in a constructor raises TextChanged before option is
        /// assigned; this flag stays false until setup ends, so that event does not dereference a
        /// null option.
        /// </summary>
        private bool isInit = false;
        public QuestionOptionCtrl()
        {
            this.InitializeComponent();
            this.isInit = true;
        }
        //单选题使用
        public QuestionOptionCtrl(XmlQuestion.QuestionOption option,SelectQuestionCtrl parentctrl,string lastoptionindex)
        {
            try
            {
                //A、B选项以及非最后一个选项无法点击删除
                this.InitializeComponent();
                this.OptionIndexButton.Content = option.optionindex;
                this.OptionContent.Text = option.optioncontent;
                this.OptionContent.TabIndex = Array.IndexOf(optionindexarr, option.optionindex);
                this.OptionContent.WaterMark="请您输入"+option.optionindex+"选项";
                this.option = option;
                if (option.isright==true)
                {
                    this.OptionIndexButton.Foreground = new SolidColorBrush(this.color3);
                    this.OptionIndexButton.Background = new SolidColorBrush(this.color);
                    this.OptionIndexButton.BorderBrush = new SolidColorBrush(this.color);
                    this.OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Hollow;               
                }
                else
                {
                    this.OptionIndexButton.Foreground = new SolidColorBrush(this.color4);
                    this.OptionIndexButton.Background = new SolidColorBrush(this.color3);
                    this.OptionIndexButton.BorderBrush = new SolidColorBrush(this.color2);
                    this.OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Outline;  
                }
                // Only the last option can be deleted, and only when it is C or later, so a
                // question keeps at least A and B. With options A to D and last "D", only D gets
                // an enabled delete button.
                if ((option.optionindex == "A" || option.optionindex =="B") || option.optionindex != lastoptionindex)
                {
                    this.DeleteButton.IsEnabled = false;
                }
                else
                {
                    this.DeleteButton.IsEnabled = true;
                }
                if (option.optionindex == "A")
                {
                    this.UpOrderButton.IsEnabled = false;
                }
                //最后一个选项无法下移
                if (option.optionindex == lastoptionindex)
                {
                    this.DownOrderButton.IsEnabled = false;
                }
                // If the constructor throws before this point, the error is logged, no parent is
                // stored and isInit stays false, so text edits are not written back.
                this.parentctrl = parentctrl;		
			    isInit= true;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "QuestionOptionCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }
        //选项初始化
        public QuestionOptionCtrl(XmlQuestion.QuestionOption option, MSelectQuestionCtrl parentctrl, string lastoptionindex)
        {
            try
            {
                this.InitializeComponent();
                this.OptionIndexButton.Content = option.optionindex;
                this.OptionContent.Text = option.optioncontent;
                this.OptionContent.TabIndex = Array.IndexOf(optionindexarr, option.optionindex);
                this.OptionContent.WaterMark = "请您输入" + option.optionindex + "选项";
                this.option = option;
                if (option.isright == true)
                {
                    this.OptionIndexButton.Foreground = new SolidColorBrush(this.color3);
                    this.OptionIndexButton.Background = new SolidColorBrush(this.color);
                    this.OptionIndexButton.BorderBrush = new SolidColorBrush(this.color);
                    this.OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Hollow;
                }
                else
                {
                    this.OptionIndexButton.Foreground = new SolidColorBrush(this.color4);
                    this.OptionIndexButton.Background = new SolidColorBrush(this.color3);
                    this.OptionIndexButton.BorderBrush = new SolidColorBrush(this.color2);
                    this.OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Outline;
                }
                if ((option.optionindex == "A" || option.optionindex == "B") || option.optionindex != lastoptionindex)
                {
                    this.DeleteButton.IsEnabled = false;
                }
                else
                {
                    this.DeleteButton.IsEnabled = true;
                }
                if (option.optionindex == "A")
                {
                    this.UpOrderButton.IsEnabled = false;
                }
                //最后一个选项无法下移
                if (option.optionindex == lastoptionindex)
                {
                    this.DownOrderButton.IsEnabled = false;
                }
                this.mparentctrl = parentctrl;
                this.isMSelectquestion = true;
                this.isInit = true;
            }
            catch (Exception e)
            {
                Adapter.ErrorAdapter.saveerror("error", "QuestionOptionCtrl.xaml.cs", e.Message, e.StackTrace);
            }
        }

        //上调按钮功能，如果控件类型不同，则需要选择不同的父控件功能进行调用
        private void UpClick(object sender, RoutedEventArgs e)
        {
            if (isMSelectquestion)
            {
                // Only the letter is passed, so the parent must find the option by its letter
                // rather than by its position.
                this.mparentctrl.UpOption(this.option.optionindex);
            }
            else
            {
                this.parentctrl.UpOption(this.option.optionindex);
            }

        }
        //下调按钮功能
        private void DownClick(object sender, RoutedEventArgs e)
        {
            if (isMSelectquestion)
            {
                this.mparentctrl.DownOption(this.option.optionindex);
            }
            else
            {
                this.parentctrl.DownOption(this.option.optionindex);
            }
        }
        //删除按钮功能
        private void DeleteClick(object sender, RoutedEventArgs e)
        {
            if (isMSelectquestion)
            {
                this.mparentctrl.DeleteOption(this.option.optionindex);
            }
            else
            {
                this.parentctrl.DeleteOption(this.option.optionindex);
            }
        }
        //设置正确选项功能
        private void SetRightOptionClick(object sender, RoutedEventArgs e)
        {
            if (isMSelectquestion)
            {
                this.mparentctrl.SetRightOption(this.option.optionindex);
            }
            else
            {
                this.parentctrl.SetRightOption(this.option.optionindex);
            }
        }
        //执行操作之后的刷新，更新按钮状态
        internal void refresh(string lastoptionindex)
        {
           try{
               if (option.optionindex == "A")
               {
                   this.UpOrderButton.IsEnabled = false;
                   this.DeleteButton.IsEnabled = false;
                   this.DownOrderButton.IsEnabled = true;
               }
               if (option.optionindex == "B" && option.optionindex != lastoptionindex)
               {
                   this.UpOrderButton.IsEnabled = true;
                   this.DeleteButton.IsEnabled = false;
                   this.DownOrderButton.IsEnabled = true;
               }
               if (option.optionindex == "B" && option.optionindex == lastoptionindex)
               {
                   this.UpOrderButton.IsEnabled = true;
                   this.DeleteButton.IsEnabled = false;
                   this.DownOrderButton.IsEnabled = false;
               }
               if (option.optionindex == lastoptionindex && option.optionindex != "A" && option.optionindex != "B")
               {
                   this.UpOrderButton.IsEnabled = true;
                   this.DeleteButton.IsEnabled = true;
                   this.DownOrderButton.IsEnabled = false;
               }
               if (option.optionindex != lastoptionindex && option.optionindex != "A" && option.optionindex != "B")
               {
                   this.UpOrderButton.IsEnabled = true;
                   this.DeleteButton.IsEnabled = false;
                   this.DownOrderButton.IsEnabled = true;
               }
               if (option.isright == true)
               {
                   this.OptionIndexButton.Foreground = new SolidColorBrush(this.color3);
                   this.OptionIndexButton.Background = new SolidColorBrush(this.color);
                   this.OptionIndexButton.BorderBrush = new SolidColorBrush(this.color);
                   this.OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Hollow;
               }
               else
               {
                   this.OptionIndexButton.Foreground = new SolidColorBrush(this.color4);
                   this.OptionIndexButton.Background = new SolidColorBrush(this.color3);
                   this.OptionIndexButton.BorderBrush = new SolidColorBrush(this.color2);
                   this.OptionIndexButton.ButtonStyle = Panuon.UI.PUButton.ButtonStyles.Outline;
               }

           }catch(Exception e){
               Adapter.ErrorAdapter.saveerror("error", "QuestionOptionCtrl.xaml.cs", e.Message, e.StackTrace);
           }
        }

        //进行比较
        public int CompareTo(QuestionOptionCtrl other)
        {
            // Orders option controls by their letter string, so sorting puts them in A, B, C order
            // for the letters in optionindexarr.
            return this.option.optionindex.CompareTo(other.option.optionindex);
        }

        //更改文字及时通知内存
        private void OptionContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke updates the in-memory option; nothing here saves it elsewhere.
            if (this.isInit == true)
            {
                this.option.optioncontent = OptionContent.Text;
            }
            
        }


    }
}
