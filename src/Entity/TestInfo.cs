/*
 * Settings record for one test, linking it to a course, class and schedule entry through integer
 * flags and ids. ToJson serializes all of it as indented JSON.
 */
using Newtonsoft.Json.Linq;
using System;

namespace AlroNex.Entity
{
    class TestInfo
    {
        public int testid { get; set; }
        public string testname { get; set; }
        public int FollowFlag { get; set; }//关注
        public int CaseFlag { get; set; }  //举手
        public int ScoreFlag { get; set; }//评分
        public int PasteFlag { get; set; }//粘贴
        public int AnswerFlag { get; set; }//抄答案
        public int TimeLimit { get; set; }//时间限制
        public int TimeFlag { get; set; }//限时答题
        public int RandomFlag { get; set; }//随机点名
        public int ResultFlag { get; set; }//结果收集
        public int courseid { get; set; }
        public int classid { get; set; }
        public int scheduleid { get; set; }
        /// <summary>
        /// A new instance starts with TimeLimit 20, RandomFlag 2 and every other flag at 1.
        /// courseid, classid and scheduleid stay 0 until they are set.
        /// </summary>
        public TestInfo()
        {
            this.FollowFlag = 1;
            this.CaseFlag = 1;
            this.ScoreFlag = 1;
            this.PasteFlag = 1;
            this.AnswerFlag = 1;
            this.TimeFlag = 1;
            this.RandomFlag = 2;
            this.ResultFlag = 1;
            this.TimeLimit = 20;
        }
        public String ToJson()
        {
            JObject jobject = JObject.FromObject(this);
            return jobject.ToString();
        }
    }
}
