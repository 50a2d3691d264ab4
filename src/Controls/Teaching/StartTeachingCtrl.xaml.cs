/*
 * Lets the teacher pick a course, class, chapter and, optionally, a schedule entry, then opens the
 * teaching options window with those ids. Courses for the current user arrive through an
 * asynchronous callback that binds the course box on the UI thread. Selecting a course rebinds the
 * class and chapter boxes from that course, and selecting a class rebinds the schedule box. The
 * IfConcat flag, switched by the two concat buttons, controls whether the schedule box is visible
 * and whether its value is passed on. refreshChapter appends a new chapter to the current course
 * and selects it.
 */
namespace AlroNex.Controls.Teaching
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    
    /// <summary>
    /// StartTeaching
    /// </summary>
    public partial class StartTeachingCtrl : UserControl
    {
        /// <summary>
        /// Blue marks the active toggle button; grey (color2) and white (color3) style the inactive
        /// one.
        /// </summary>
        System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(28, 118, 229);
        System.Windows.Media.Color color2 = System.Windows.Media.Color.FromRgb(136, 143, 142);
        System.Windows.Media.Color color3 = System.Windows.Media.Color.FromRgb(255, 255, 255);

        public AlroNex.Windows.Teaching.StartTeachingWindow parentWindow;
        /// <summary>
        /// False means no schedule link, which matches the schedule label and list starting hidden.
        /// </summary>
        bool IfConcat=false;
        System.Collections.Generic.List<AlroNex.Entity.Course> courselist;
        System.Collections.Generic.List<AlroNex.Entity.ClassEntity> classlist;
        System.Collections.Generic.List<AlroNex.Entity.Chapter> chapterlist;
        /// <summary>
        /// Id of the selected course, used by refreshChapter and AddChapter_Click; it stays 0 until
        /// the course list has loaded.
        /// </summary>
        int courseid=0;

        /// <summary>
        /// This constructor loads no courses and sets no parentWindow; it only hides the schedule
        /// controls.
        /// </summary>
        public StartTeachingCtrl()
        {
            InitializeComponent();
            label4.Visibility = Visibility.Hidden;
            schedulelistBox.Visibility = Visibility.Hidden;
        }

        public StartTeachingCtrl(AlroNex.Windows.Teaching.StartTeachingWindow parentWindow)
        {
            InitializeComponent();
            this.parentWindow = parentWindow;
            label4.Visibility = Visibility.Hidden;
            schedulelistBox.Visibility = Visibility.Hidden;
            
            this.InitData();
           
        }
        private void InitData() {
            try
            {
                // The success branch goes through Dispatcher.Invoke because it touches controls
                // from inside the callback.
                AlroNex.Adapter.UserAdapter.GetCourseList(Globals.ThisAddIn.userid, (result, courselist, error) => {
                    if (result)
                    {
                        this.Dispatcher.Invoke(() => {
                           
                            if (courselist.Count != 0) {
                                courseid = courselist[0].courseid;
                            }
                            this.courselist = courselist;
                            courselistBox.ItemsSource = courselist;
                            courselistBox.DisplayMemberPath = "coursename";
                            courselistBox.SelectedValuePath = "courseid";
                            // SelectedValuePath must be set before this line. Setting
                            // SelectedIndex fires courselistBox_SelectionChanged, which converts
                            // SelectedValue to an int; without the path, SelectedValue would be
                            // the Course object and the conversion would throw.
                            courselistBox.SelectedIndex = 0;
                        });
                    }
                    else
                    {
                        AlroNex.Windows.Alert.MessageWindow window = new AlroNex.Windows.Alert.MessageWindow(3, error);
                        window.Show();
                    }
                });
            }
            catch (Exception err)
            {

                AlroNex.Adapter.ErrorAdapter.saveerror("error", "StartTeachingCtrl.xaml.cs", err.Message, err.StackTrace);
            }
        }

        /// <summary>
        /// Builds a Chapter under the current courseid and adds it to that course's chapters, then
        /// rebinds the box and selects the new last item. For example, a course with 3 chapters has
        /// 4 after the add, so SelectedIndex becomes 3. Items.Refresh makes the box re-read the
        /// list after the in-place Add. If no course matches courseid, nothing changes, and
        /// courselist must already be loaded.
        /// </summary>
        internal void refreshChapter(int chapterid, string chaptername,int ranking)
        {
            AlroNex.Entity.Chapter chapter = new Entity.Chapter();
            chapter.courseid = courseid;
            chapter.chapterid = chapterid;
            chapter.chaptername = chaptername;
            chapter.ranking = ranking;
            foreach (Entity.Course temp in courselist) {
                if (temp.courseid == courseid)
                {
                    temp.chapters.Add(chapter);
                    chapterlistBox.ItemsSource = temp.chapters;
                    chapterlistBox.DisplayMemberPath = "showname";
                    chapterlistBox.SelectedValuePath = "chapterid";
                    chapterlistBox.SelectedIndex = temp.chapters.Count - 1;
                    chapterlistBox.Items.Refresh();

                }
            }
        }

        /// <summary>
        /// Acts only while IfConcat is set, so a repeat click does nothing. It swaps the button
        /// colours and hides the schedule controls.
        /// </summary>
        private void DonotConcat_Click(object sender, RoutedEventArgs e)
        {
            if (IfConcat)
            {
                DonotConcatButton.Background = new System.Windows.Media.SolidColorBrush(color);
                DonotConcatButton.Foreground = new System.Windows.Media.SolidColorBrush(color3);
                DonotConcatButton.BorderBrush = new System.Windows.Media.SolidColorBrush(color);
                ConcatButton.Background = new System.Windows.Media.SolidColorBrush(color3);
                ConcatButton.Foreground = new System.Windows.Media.SolidColorBrush(color2);
                ConcatButton.BorderBrush = new System.Windows.Media.SolidColorBrush(color2);
                label4.Visibility = Visibility.Hidden;
                schedulelistBox.Visibility = Visibility.Hidden;
                IfConcat = false;
            }

        }

        /// <summary>
        /// Mirror of DonotConcat_Click: it acts only when not yet linked, and it shows the schedule
        /// label and list.
        /// </summary>
        private void Concat_Click(object sender, RoutedEventArgs e)
        {
            if (!IfConcat)
            {
                IfConcat = true;
                ConcatButton.Background = new System.Windows.Media.SolidColorBrush(color);
                ConcatButton.Foreground = new System.Windows.Media.SolidColorBrush(color3);
                ConcatButton.BorderBrush = new System.Windows.Media.SolidColorBrush(color);
                DonotConcatButton.Background = new System.Windows.Media.SolidColorBrush(color3);
                DonotConcatButton.Foreground = new System.Windows.Media.SolidColorBrush(color2);
                DonotConcatButton.BorderBrush = new System.Windows.Media.SolidColorBrush(color2);
                label4.Visibility = Visibility.Visible;
                schedulelistBox.Visibility = Visibility.Visible;
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToInt32 on a null SelectedValue returns 0, so an empty box gives id 0
                // instead of throwing.
                int courseid = Convert.ToInt32(courselistBox.SelectedValue);
                int classid = Convert.ToInt32(classlistBox.SelectedValue);
                int chapterid = Convert.ToInt32(chapterlistBox.SelectedValue);
                // A class id of 0 skips the global update, so any earlier classname and classcode
                // stay in Globals.ThisAddIn.
                if (classid != 0)
                {
                    foreach (Entity.ClassEntity cla in classlist) {
                        if (classid == cla.classid) {
                            Globals.ThisAddIn.classname = cla.classname;
                            Globals.ThisAddIn.classcode = cla.classcode;
                        }
                    }
                }
                int scheduleid = 0;
                // Without the link, the schedule id passed on is 0 even if the hidden box has a
                // selection.
                if (IfConcat)
                {
                    scheduleid = Convert.ToInt32(schedulelistBox.SelectedValue);
                }
                AlroNex.Windows.Teaching.TeachingOptionsWindow options = new Windows.Teaching.TeachingOptionsWindow(courseid, classid, scheduleid, chapterid);
                options.Show();
                // The parent closes only after the options window is shown; an exception before
                // this point leaves it open and is only logged.
                parentWindow.Close();
            }
            catch (Exception err)
            {

                AlroNex.Adapter.ErrorAdapter.saveerror("error", "StartTeachingCtrl.xaml.cs", err.Message, err.StackTrace);
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            parentWindow.Close();
            // Only this handler clears ishaveloginwindow; StartButton_Click closes the parent
            // without touching the flag.
            Globals.ThisAddIn.ishaveloginwindow = false;
        }

        private void MinClick(object sender, RoutedEventArgs e)
        {
            // The parent's WindowState takes the Windows Forms FormWindowState enum, not the WPF
            // one.
            parentWindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }




        /// <summary>
        /// A new course resets both the class and chapter boxes to their first entries and stores
        /// the chosen id in the courseid field for refreshChapter and AddChapter_Click.
        /// </summary>
        private void courselistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int courseid = Convert.ToInt32(courselistBox.SelectedValue);
                this.courseid = courseid;
                foreach (Entity.Course temp in courselist)
                {
                    if (temp.courseid == courseid)
                    {
                        // this.classlist must be assigned before SelectedIndex is set below,
                        // because that fires classlistBox_SelectionChanged, which searches
                        // this.classlist.
                        this.classlist = temp.classlist;
                        classlistBox.ItemsSource = temp.classlist;
                        classlistBox.DisplayMemberPath = "classname";
                        classlistBox.SelectedValuePath = "classid";
                        
                        // On a course with no classes, index 0 selects nothing, so the class
                        // handler sees 0 and clears the schedule box.
                        classlistBox.SelectedIndex = 0;
                        this.chapterlist = temp.chapters;
                        chapterlistBox.ItemsSource = temp.chapters;
                        chapterlistBox.DisplayMemberPath = "showname";
                        chapterlistBox.SelectedValuePath = "chapterid";
                        chapterlistBox.SelectedIndex = 0;

                    }
                }
            }
            catch (Exception err)
            {

                AlroNex.Adapter.ErrorAdapter.saveerror("error", "StartTeachingCtrl.xaml.cs", err.Message, err.StackTrace);
            }
        }

        private void classlistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Class id 0, or no selection, empties the schedule box.
            int selectvalue = Convert.ToInt32(classlistBox.SelectedValue);
            if (selectvalue != 0)
            {
                // If no class matches the id, the schedule box keeps whatever it held before.
                foreach (AlroNex.Entity.ClassEntity cla in this.classlist)
                {
                    if (selectvalue == cla.classid)
                    {
                        schedulelistBox.DisplayMemberPath = "showname";
                        schedulelistBox.SelectedValuePath = "scheduledetailid";
                        schedulelistBox.ItemsSource = cla.schedulelist;
                        schedulelistBox.SelectedIndex = 0;
                    }
                }
            }
            else
            {
                schedulelistBox.ItemsSource = null;
            }
        }

        private void AddChapter_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the form closes; the form receives the current courseid and
            // this control.
            AlroNex.Windows.Alert.AddChapterAlertForm form = new AlroNex.Windows.Alert.AddChapterAlertForm(courseid, this);
            form.ShowDialog();

        }
    }
}
