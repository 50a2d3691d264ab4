// Stand-in for PowerPoint's interop types (Microsoft.Office.Interop.PowerPoint): an application with
// one open presentation, its slides, the slide selection and the slide show. The host sets
// ActivePresentation and selects slides; events are raised as PowerPoint raises them, and an
// exception thrown by a handler is printed and ignored, as Office does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_SlideSelectionChangedEventHandler(SlideRange SldRange);

    public delegate void EApplication_SlideShowBeginEventHandler(SlideShowWindow Wn);

    public enum PpSlideShowRangeType { ppShowAll = 1, ppShowSlideRange = 2 }

    public class Application
    {
        private Presentation activePresentation;

        public event EApplication_SlideSelectionChangedEventHandler SlideSelectionChanged;

        public event EApplication_SlideShowBeginEventHandler SlideShowBegin;

        public DocumentWindow ActiveWindow { get; private set; }

        public Presentation ActivePresentation
        {
            get { return activePresentation; }
            set
            {
                activePresentation = value;
                value.Application = this;
                ActiveWindow = new DocumentWindow();
                ActiveWindow.Selection.SlideRange = new SlideRange(value.Slides[1]);
            }
        }

        /// <summary>The user selects a slide in the normal view.</summary>
        public void SelectSlide(int index)
        {
            ActiveWindow.Selection.SlideRange = new SlideRange(activePresentation.Slides[index]);
            Raise(() => SlideSelectionChanged?.Invoke(ActiveWindow.Selection.SlideRange));
        }

        internal void OnSlideShowBegin(SlideShowWindow window)
        {
            Raise(() => SlideShowBegin?.Invoke(window));
        }

        private static void Raise(Action handlers)
        {
            try
            {
                handlers();
            }
            catch (Exception e)
            {
                Console.WriteLine("add-in event handler failed: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    public class Presentation
    {
        public Presentation(string fullName, int slideCount)
        {
            FullName = fullName;
            Slides = new Slides(slideCount);
            CustomXMLParts = new CustomXMLParts();
            SlideShowSettings = new SlideShowSettings(this);
        }

        public Application Application { get; internal set; }

        public string FullName { get; private set; }

        public Slides Slides { get; private set; }

        public CustomXMLParts CustomXMLParts { get; private set; }

        public SlideShowSettings SlideShowSettings { get; private set; }

        /// <summary>Null until a slide show runs, as when PowerPoint has none.</summary>
        public SlideShowWindow SlideShowWindow { get; internal set; }
    }

    public class Slides
    {
        private readonly List<Slide> slides = new List<Slide>();

        internal Slides(int count)
        {
            for (int i = 1; i <= count; i++)
            {
                slides.Add(new Slide(255 + i, i));
            }
        }

        public int Count { get { return slides.Count; } }

        /// <summary>1-based, as in PowerPoint.</summary>
        public Slide this[int index] { get { return slides[index - 1]; } }
    }

    public class Slide
    {
        internal Slide(int slideId, int slideIndex)
        {
            SlideID = slideId;
            SlideIndex = slideIndex;
        }

        public int SlideID { get; private set; }

        public int SlideIndex { get; private set; }

        /// <summary>Writes a blank image of the slide (nothing is rendered here).</summary>
        public void Export(string FileName, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0)
        {
            // This stub always writes a blank JPEG, 320 by 180 unless a size is given, and ignores
            // FilterName. PowerPoint renders the slide and uses the named filter format.
            using (Bitmap image = new Bitmap(ScaleWidth > 0 ? ScaleWidth : 320, ScaleHeight > 0 ? ScaleHeight : 180))
            {
                image.Save(FileName, ImageFormat.Jpeg);
            }
        }
    }

    public class SlideRange
    {
        /// <summary>
        /// Holds exactly one slide in this stub, whereas a PowerPoint slide range can hold several
        /// slides.
        /// </summary>
        internal SlideRange(Slide slide)
        {
            SlideID = slide.SlideID;
            SlideIndex = slide.SlideIndex;
        }

        public int SlideID { get; private set; }

        public int SlideIndex { get; private set; }
    }

    public class Selection
    {
        public SlideRange SlideRange { get; internal set; }
    }

    public class DocumentWindow
    {
        public Selection Selection { get; } = new Selection();
    }

    public class SlideShowSettings
    {
        private readonly Presentation presentation;

        internal SlideShowSettings(Presentation presentation)
        {
            this.presentation = presentation;
            RangeType = PpSlideShowRangeType.ppShowAll;
            StartingSlide = 1;
            EndingSlide = presentation.Slides.Count;
        }

        public PpSlideShowRangeType RangeType { get; set; }

        public int StartingSlide { get; set; }

        public int EndingSlide { get; set; }

        /// <summary>Opens the show on its first slide and raises SlideShowBegin.</summary>
        public SlideShowWindow Run()
        {
            // EndingSlide is ignored in this stub; PowerPoint ends a ppShowSlideRange show after
            // that slide.
            int first = RangeType == PpSlideShowRangeType.ppShowSlideRange ? StartingSlide : 1;
            presentation.SlideShowWindow = new SlideShowWindow(presentation.Slides[first]);
            presentation.Application?.OnSlideShowBegin(presentation.SlideShowWindow);
            return presentation.SlideShowWindow;
        }
    }

    public class SlideShowWindow
    {
        internal SlideShowWindow(Slide slide)
        {
            View = new SlideShowView { Slide = slide };
        }

        public SlideShowView View { get; private set; }
    }

    public class SlideShowView
    {
        public Slide Slide { get; internal set; }
    }
}
