/*
 * Plain data holders for answer statistics and chat entries, with public get/set properties that
 * Json.NET can fill and emit. AnswerInfo nests a list of OptionData and a list of ChartSeries, and
 * each ChartSeries in turn holds a list of SeriesData. Only AnswerInfo has a serialization method,
 * toJson.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlroNex.Entity
{
    public class AnswerInfo
    {
        public Double scorerate { get; set; }
        public List<OptionData> optiondata { get; set; }
        //选择题柱状图数据
        public List<ChartSeries> series { get; set; }
        public AnswerInfo()
        {

        }
        /// <summary>
        /// Serializes every public property into indented JSON text through JObject, including the
        /// nested option and series lists; a list left null is written as a JSON null.
        /// </summary>
        public String toJson()
        {
            JObject jobject = JObject.FromObject(this);
            return jobject.ToString();
        }
    }

    public class OptionData
    {
        public Double optionrate { get; set; }
        public String username { get; set; }
        public int studentcount { get; set; }
        public String answercontent { get; set; }
        public String datashow { get; set; }
        public OptionData()
        {

        }
    }

    public class ChartSeries
    {
        public List<string> xAxis { get; set; }
        public List<string> yAxis { get; set; }

        public List<SeriesData> datas { get; set; }

        public ChartSeries()
        {

        }
    }
    public class SeriesData
    {
        public List<string> yData { get; set; }
        public List<string> datashow { get; set; }

        public string seriesName { get; set; }

        public String color { get; set; }
        public SeriesData()
        {

        }
    }
    public class ChatList
    {
        public int userid { get; set; }
        public String chatcontent { get; set; }
        public String createtime { get; set; }
        public String username { get; set; }
        public String studentno { get; set; }
        public String avatar { get; set; }
        public ChatList()
        {

        }
    }
}
