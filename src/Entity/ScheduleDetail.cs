/*
 * Data holder for one timetable slot of a class in a course, with a derived display label and
 * ToJson serialization to indented JSON.
 */
using Newtonsoft.Json.Linq;
using System;

namespace AlroNex.Entity
{
    class ScheduleDetail
    {
        public int scheduledetailid { get; set; }
        public int courseid { get; set; }
        public int classid { get; set; }
        public int startsection { get; set; }
        public int endsection { get; set; }
        public String classroom { get; set; }
        public String showname { get { return this.startsection + "~" + this.endsection + "节 @" + this.classroom; } set { } }
        public ScheduleDetail()
        {

        }

        public String ToJson()
        {
            JObject jobject = JObject.FromObject(this);
            return jobject.ToString();
        }
    }
}
