/*
 * Holds one teaching session's ids and settings and turns them into JSON with Json.NET, with the
 * property names as the JSON keys.
 */
using Newtonsoft.Json.Linq;
using AlroNex.Data;
using System.Xml.Serialization;
using Microsoft.Office.Interop.PowerPoint;
using AlroNex.Util;
using Microsoft.Office.Core;

namespace AlroNex.Entity
{
    internal class TeachingInfo
    {
        public int teachingid { get; set; }
        public string teachingname { get; set; }
        public int FollowFlag { get; set; }
        public int CaseFlag { get; set; }
        public int ScoreFlag { get; set; }
        public int PasteFlag { get; set; }
        public int AnswerFlag { get; set; }
        public int courseid { get; set; }
        public int classid { get; set; }
        public int scheduleid { get; set; }
        public int chapterid { get; set; }
        
        /// <summary>
        /// A new instance starts with all five flags set to 1 and every id at 0.
        /// </summary>
        public TeachingInfo()
        {
            this.FollowFlag = 1;
            this.CaseFlag = 1;
            this.ScoreFlag = 1;
            this.PasteFlag = 1;
            this.AnswerFlag = 1;
        }

        public string ToJson()
        {
            JObject jo = JObject.FromObject(this);
            return jo.ToString();
        }

    }
}
