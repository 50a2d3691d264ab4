/*
 * Lets the user pick a course, one of its classes and, optionally, a teaching-plan entry, then
 * opens TestOptionsWindow with their ids and closes the host window. The courses come from one
 * call to UserAdapter.GetCourseList. Setting index 0 in each list sets off a chain: the course
 * list fills the class list, which in turn fills the schedule list. The IfConcat flag, toggled by
 * two styled buttons, decides whether the schedule picker is shown and whether its value is passed
 * on. The chosen class's name and code are stored on Globals.ThisAddIn before the next window
 * opens.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using AlroNex.Adapter;
using AlroNex.Entity;
using AlroNex.Windows.Teaching;

namespace AlroNex.Controls.Teaching
{
    /// <summary>
    /// StartTestCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class StartTestCtrl : UserControl
    {
        /// <summary>
        /// Host window that the Start and Close buttons close and MinClick minimizes; only the
        /// one-argument constructor sets it.
        /// </summary>
        public StartTestWindow parentWindow;

        /// <summary>
        /// Courses loaded by InitData, searched by id whenever the course selection changes.
        /// </summary>
        List<Course> courselist;
        /// <summary>
        /// Classes of the currently selected course, searched by id by StartButton_Click and the
        /// class selection handler.
        /// </summary>
        List<ClassEntity> classlist;

        /// <summary>
        /// Blue, used for the active button's background and border.
        /// </summary>
        private System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(28, 118, 229);
        /// <summary>
        /// Grey, used for the inactive button's text and border.
        /// </summary>
        private System.Windows.Media.Color color2 = System.Windows.Media.Color.FromRgb(136, 143, 142);

        /// <summary>
        /// White, used for the active button's text and the inactive button's background.
        /// </summary>
        private System.Windows.Media.Color color3 = System.Windows.Media.Color.FromRgb(255, 255, 255);
        /// <summary>
        /// True while the schedule picker is shown and its value is sent with the test; starts
        /// false to match the hidden picker.
        /// </summary>
        bool IfConcat = false;
        public StartTestCtrl()
        {
            InitializeComponent();
            label4.Visibility = System.Windows.Visibility.Hidden;
            schedulelistBox.Visibility = System.Windows.Visibility.Hidden;
        }

        public StartTestCtrl(StartTestWindow parentWindow)
        {
            InitializeComponent();
            this.parentWindow = parentWindow;
            // Start in the not-linked state so the UI agrees with IfConcat being false.
            label4.Visibility = System.Windows.Visibility.Hidden;
            schedulelistBox.Visibility = System.Windows.Visibility.Hidden;
            InitData();
        }

        /// <summary>
        /// Loads the user's courses. The success path runs through the dispatcher because the
        /// callback may arrive on another thread. Setting SelectedIndex to 0 raises
        /// courselistBox_SelectionChanged, which fills the class list and, through that list's own
        /// selection, the schedule list.
        /// </summary>
        private void InitData()
        {
            try
            {
                UserAdapter.GetCourseList(Globals.ThisAddIn.userid, (result, courselist, error) =>
                {
                    if (result)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.courselist = courselist;
                            courselistBox.ItemsSource = courselist;
                            courselistBox.DisplayMemberPath = "coursename";
                            courselistBox.SelectedValuePath = "courseid";
                            courselistBox.SelectedIndex = 0;
                        }); 
                    }
                    else
                    {
                        new AlroNex.Windows.Alert.MessageWindow(3, error).Show();
                    }
                });
            }
            catch (Exception ex)
            {
                ErrorAdapter.saveerror("error", "StartTestCtrl.xaml.cs", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Switches to the not-linked state and does nothing when already in it, so repeated clicks
        /// are harmless. This button gets a blue background with white text; the other gets a white
        /// background with grey text and border.
        /// </summary>
        private void DonotConcat_Click(object sender, RoutedEventArgs e)
        {
            if (IfConcat==true)
            {
                DonotConcatButton.Background = new SolidColorBrush(color);
                DonotConcatButton.Foreground = new SolidColorBrush(color3);
                DonotConcatButton.BorderBrush = new SolidColorBrush(color);
                ConcatButton.Background = new SolidColorBrush(color3);
                ConcatButton.Foreground = new SolidColorBrush(color2);
                ConcatButton.BorderBrush = new SolidColorBrush(color2);
                label4.Visibility = System.Windows.Visibility.Hidden;
                schedulelistBox.Visibility = System.Windows.Visibility.Hidden;
                IfConcat = false;
            }
        }

        /// <summary>
        /// Mirror of DonotConcat_Click: it acts only when leaving the not-linked state, swaps the
        /// two button styles the other way and shows the schedule picker.
        /// </summary>
        private void Concat_Click(object sender, RoutedEventArgs e)
        {
            if (IfConcat == false)
            {
                IfConcat = true;
                ConcatButton.Background = new SolidColorBrush(color);
                ConcatButton.Foreground = new SolidColorBrush(color3);
                ConcatButton.BorderBrush = new SolidColorBrush(color);
                DonotConcatButton.Background = new SolidColorBrush(color3);
                DonotConcatButton.Foreground = new SolidColorBrush(color2);
                DonotConcatButton.BorderBrush = new SolidColorBrush(color2);
                label4.Visibility = System.Windows.Visibility.Visible;
                schedulelistBox.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToInt32 turns a null SelectedValue, which is what an empty selection
                // gives, into 0.
                int courseId = Convert.ToInt32(courselistBox.SelectedValue); //课程id
                int classid = Convert.ToInt32(classlistBox.SelectedValue);//班级
                // A class id of 0 means no class is selected; classname and classcode then keep
                // whatever values they already had.
                if (classid != 0)
                {
                    // The loop has no break, so if two classes share an id the last match is the
                    // one stored.
                    foreach (ClassEntity item in classlist)
                    {
                        if (classid == item.classid)
                        {
                            Globals.ThisAddIn.classname = item.classname;
                            Globals.ThisAddIn.classcode = item.classcode;
                        }
                    }
                }
                int scheduleid = 0;//教学计划
                // The schedule id stays 0 unless in linked mode; with the picker hidden, any entry
                // still selected in it is ignored.
                if (IfConcat != false)
                {
                    scheduleid = Convert.ToInt32(schedulelistBox.SelectedValue);
                }

                TestOptionsWindow window = new TestOptionsWindow(courseId, classid, scheduleid);
                window.Show();
                parentWindow.Close();
            }
            catch (Exception ex)
            {
				ErrorAdapter.saveerror("error", "StartTestCtrl.xaml.cs", ex.Message, ex.StackTrace);
			}
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
			parentWindow.Close();
            Globals.ThisAddIn.ishaveloginwindow = false;
		}

		private void MinClick(object sender, RoutedEventArgs e)
		{
			// WindowState is set with the Windows Forms enum, which the host window's type
			// requires.
			parentWindow.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        /// <summary>
        /// Finds the selected course by id and binds its classes. Setting SelectedIndex to 0 raises
        /// classlistBox_SelectionChanged, so the schedule list follows the new course.
        /// </summary>
        private void courselistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int courseid= Convert.ToInt32(courselistBox.SelectedValue);
            foreach (Course item in courselist)
            {
                if (item.courseid == courseid)
                {
                    classlist = item.classlist;
                    classlistBox.ItemsSource = item.classlist;
                    classlistBox.DisplayMemberPath = "classname";
                    classlistBox.SelectedValuePath = "classid";
                    classlistBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Refills the schedule picker for the selected class, or empties it when no class is
        /// selected. DisplayMemberPath and SelectedValuePath are set before ItemsSource so the new
        /// items use those paths.
        /// </summary>
        private void classlistBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared class selection gives a null SelectedValue, which converts to 0 and takes
            // the else branch.
            int classid = Convert.ToInt32(classlistBox.SelectedValue);
            if (classid != 0)
            {
                foreach (ClassEntity item in classlist)
                {
                    if (classid == item.classid)
                    {
                        schedulelistBox.DisplayMemberPath = "showname";
                        schedulelistBox.SelectedValuePath = "scheduledetailid";
                        schedulelistBox.ItemsSource = item.schedulelist;
                       
                        schedulelistBox.SelectedIndex = 0;

                    }
                }
            }
            else
            {
                schedulelistBox.ItemsSource = null;
            }
        }
    }
}
