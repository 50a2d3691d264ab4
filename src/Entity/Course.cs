/*
 * Data holders for a course and its chapters and class groups. Course nests Chapter and
 * ClassEntity lists, and each type serializes itself to indented JSON with ToJson.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlroNex.Entity
{
    class Chapter
    {
        public int chapterid { get; set; }
        public string chaptername { get; set; }
        public int ranking { get; set; }
        public int courseid { get; set; }
        /// <summary>
        /// Computed display label: for ranking 3 and chaptername "Intro" it returns "第3章Intro". The
        /// empty setter accepts and discards any assigned value, so the label always follows
        /// ranking and chaptername.
        /// </summary>
        public String showname
        {
            get { return "第" + ranking + "章" + chaptername; }
            set { }
        }

        public Chapter()
        {

        }

        public String ToJson()
        {
            JObject jobject = JObject.FromObject(this);
            return jobject.ToString();
        }
    }
    class Course
    {
        public int courseid { get; set; }
        public string coursename { get; set; }
        public List<ClassEntity> classlist { get; set; }
        public List<Chapter> chapters { get; set; }
        public Course()
        {

        }
        public String ToJson()
        {
            JObject jobject = JObject.FromObject(this);
            return jobject.ToString();
        }
    }
}
